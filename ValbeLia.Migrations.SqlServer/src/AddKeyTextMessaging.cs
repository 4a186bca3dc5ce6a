/*
 * Entity Framework Core migration that adds a required int column TextMessaging to the
 * WebPanelRoleKey table in Up and removes it in Down, so the two methods must stay mirror images.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261126230126_AddKeyTextMessaging")]
    public partial class AddKeyTextMessaging : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // defaultValue 0 fills the column for existing rows, which a NOT NULL column would
            // otherwise reject.
            migrationBuilder.AddColumn<int>(
                name: "TextMessaging",
                table: "WebPanelRoleKey",
                type: "int",
                nullable: false,
                defaultValue: 0);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards every value stored in it since Up ran.
            migrationBuilder.DropColumn(
                name: "TextMessaging",
                table: "WebPanelRoleKey");
        }
    }
}
