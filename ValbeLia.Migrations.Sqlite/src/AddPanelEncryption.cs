/*
 * EF Core migration that adds a required integer PanelEncryption column to the WebPanelRole table
 * in Up and removes it again in Down.
 */
#pragma warning disable CS8981 // The type name only contains lower-cased ascii characters. Such names may become reserved for the language.
namespace ValbeLia.Migrations
{
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;

    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261127142904_AddPanelEncryption")]
    public partial class AddPanelEncryption : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Every existing row gets 0, because SQLite can only add a NOT NULL column to a table
            // that has rows if the column has a non-null default.
            migrationBuilder.AddColumn<int>(
                name: "PanelEncryption",
                table: "WebPanelRole",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards every stored PanelEncryption value, so reapplying Up resets
            // all rows to 0.
            migrationBuilder.DropColumn(
                name: "PanelEncryption",
                table: "WebPanelRole");
        }
    }
}
