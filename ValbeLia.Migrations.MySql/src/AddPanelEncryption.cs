/*
 * Adds a required integer PanelEncryption column to the WebPanelRole table when applied, and drops
 * it when rolled back.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Microsoft.AspNetCore.Identity;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261127142924_AddPanelEncryption")]
    public partial class AddPanelEncryption : Migration
    {
        public AddPanelEncryption()
        {
        }

        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is NOT NULL, rows that already exist need a value, so each
            // existing role gets 0 when the column is added.
            migrationBuilder.AddColumn<int>(
                name: "PanelEncryption",
                table: "WebPanelRole",
                type: "int",
                nullable: false,
                defaultValue: 0);
        }

        // The same steps as the SQL Server migration of this name.
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards every stored value; if Up runs again, every row starts
            // back at 0.
            migrationBuilder.DropColumn(
                name: "PanelEncryption",
                table: "WebPanelRole");
        }
    }
}
