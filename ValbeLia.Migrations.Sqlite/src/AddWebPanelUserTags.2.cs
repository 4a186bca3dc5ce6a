using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261120164909_AddWebPanelUserTags")]
    public partial class AddWebPanelUserTags : Migration
    {
    }
}
