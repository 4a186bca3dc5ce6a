using ValbeLia.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261126154825_AddWebPanelRoleVideo")]
    public partial class AddWebPanelRoleVideo : Migration
    {
    }
}
