using Microsoft.EntityFrameworkCore.Infrastructure;

using Microsoft.EntityFrameworkCore.Migrations;

using ValbeLia.Data;


#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261120164917_AddWebPanelUserTags")]
    public partial class AddWebPanelUserTags : Migration
    {
    }
}
