/*
 * Adds a non-nullable int TextMessaging column to the WebPanelRoleKey table in Up, and Down
 * removes it.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    public partial class AddKeyTextMessaging : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The default of 0 fills the new non-nullable column for rows already in the table.
            migrationBuilder.AddColumn<int>("TextMessaging", "WebPanelRoleKey", "int", null, null, false, null, false, 0, null, null, null, null, null, null, null, null);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column also discards any values stored in it.
            migrationBuilder.DropColumn("TextMessaging", "WebPanelRoleKey");
        }
    }
}
