/*
 * Entity Framework Core migration that adds a required integer TextMessaging column to
 * WebPanelRoleKey, and drops it when rolled back.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261126230109_AddKeyTextMessaging")]
    public partial class AddKeyTextMessaging : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing rows receive 0, since SQLite can only add a NOT NULL column that has a
            // default.
            migrationBuilder.AddColumn<int>(
                name: "TextMessaging",
                table: "WebPanelRoleKey",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards every stored TextMessaging value.
            migrationBuilder.DropColumn(
                name: "TextMessaging",
                table: "WebPanelRoleKey");
        }
    }
}
