#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    public partial class AddSchedulerFeedShowInPanel : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
    }
}
