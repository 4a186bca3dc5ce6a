#pragma warning disable 219, 612, 618
#nullable disable

namespace ValbeLia.Migrations
{
    public partial class AddSchedulerResourcePairing : global::Microsoft.EntityFrameworkCore.Migrations.Migration
    {
    }
}
