using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261119081225_AddWebPanelRoleKeysAndPush")]
    public partial class AddWebPanelRoleKeysAndPush : Migration
    {
    }
}
