/*
 * Entity Framework Core migration that adds a required boolean ShowInPanel column to
 * SchedulerEventPartyLine and removes it on rollback.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
#nullable disable

namespace ValbeLia.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261119223640_AddSchedulerFeedShowInPanel")]
    public partial class AddSchedulerFeedShowInPanel : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is stored as a SQLite INTEGER, and the default of false gives existing
            // rows a value so the NOT NULL rule holds.
            migrationBuilder.AddColumn<bool>(
                name: "ShowInPanel",
                table: "SchedulerEventPartyLine",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards its stored values, so applying Up again resets every
            // row to false.
            migrationBuilder.DropColumn(
                name: "ShowInPanel",
                table: "SchedulerEventPartyLine");
        }
    }
}
