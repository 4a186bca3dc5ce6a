/*
 * Entity Framework Core migration that adds a required integer PanelEncryption column to the
 * WebPanelRole table when applied, and drops it again when rolled back.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    /// <inheritdoc />
    public partial class AddPanelEncryption : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The default of 0 fills existing rows. Because the column is non-nullable, adding it
            // to a populated table would fail without a default.
            migrationBuilder.AddColumn<int>(
                name: "PanelEncryption",
                table: "WebPanelRole",
                type: "int",
                nullable: false,
                defaultValue: 0);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards every stored PanelEncryption value, so they are lost on
            // rollback.
            migrationBuilder.DropColumn(
                name: "PanelEncryption",
                table: "WebPanelRole");
        }
    }
}
