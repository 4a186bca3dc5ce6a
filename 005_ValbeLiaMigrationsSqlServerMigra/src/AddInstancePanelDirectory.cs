using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional
#pragma warning disable CS1591

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261123210640_AddInstancePanelDirectory")]
    public partial class AddInstancePanelDirectory : Migration
    {
    }
}
#pragma warning restore CS1591
