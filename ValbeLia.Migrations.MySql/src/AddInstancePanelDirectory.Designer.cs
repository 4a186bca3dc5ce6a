#nullable disable

using Microsoft.EntityFrameworkCore.Migrations;

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <inheritdoc />
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(AppDbContext))]
    [Microsoft.EntityFrameworkCore.Migrations.Migration("20261123210647_AddInstancePanelDirectory")]
    public partial class AddInstancePanelDirectory : Migration
    {
    }
}
