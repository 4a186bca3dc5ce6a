/*
 * Adds two nullable columns in Up and drops the same two in Down, so reverting restores the
 * earlier schema. The attributes bind it to AppDbContext and place it in migration order by its
 * id.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261206201309_AddInterfaceMulticastCapability")]
    public partial class AddInterfaceMulticastCapability : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // A bool stored as a SQLite INTEGER. Because it is nullable, existing rows get NULL
            // and need no default value.
            migrationBuilder.AddColumn<bool>(
                name: "MulticastCapable",
                table: "AtherInstanceNetworkInterface",
                type: "INTEGER",
                nullable: true);

            // The 20-character limit is recorded here, but SQLite does not enforce declared
            // lengths on TEXT.
            migrationBuilder.AddColumn<string>(
                name: "CloudPlatform",
                table: "AtherInstance",
                type: "TEXT",
                maxLength: 20,
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Any values stored in this column are lost when the migration is reverted.
            migrationBuilder.DropColumn(
                name: "MulticastCapable",
                table: "AtherInstanceNetworkInterface");

            // The two columns are independent, so the order of the drops does not matter.
            migrationBuilder.DropColumn(
                name: "CloudPlatform",
                table: "AtherInstance");
        }
    }
}
