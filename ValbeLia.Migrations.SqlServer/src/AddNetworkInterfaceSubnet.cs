using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261128081413_AddNetworkInterfaceSubnet")]
    public partial class AddNetworkInterfaceSubnet : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Both columns are nullable with no default, so interface rows that already exist are
            // left with NULL for prefix length and gateway rather than a made-up value.
            migrationBuilder.AddColumn<int>(
                name: "PrefixLength",
                table: "AtherInstanceNetworkInterface",
                type: "int",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "Gateway",
                table: "AtherInstanceNetworkInterface",
                type: "nvarchar(100)",
                maxLength: 100,
                nullable: true);
        }

        // The same steps as the SQLite migration of this name.
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Columns are dropped in the reverse of the order Up added them.
            migrationBuilder.DropColumn(
                name: "Gateway",
                table: "AtherInstanceNetworkInterface");

            migrationBuilder.DropColumn(
                name: "PrefixLength",
                table: "AtherInstanceNetworkInterface");
        }
    }
}
