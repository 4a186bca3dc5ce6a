#nullable disable

namespace ValbeLia.Migrations
{
    partial class AddStreamSecurity
    {
    }
}
