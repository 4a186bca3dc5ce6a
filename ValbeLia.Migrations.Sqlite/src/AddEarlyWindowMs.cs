/*
 * Adds a required integer EarlyWindowMs column to the AtherInstance table when applied, and drops
 * it again when the migration is reverted.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261117105609_AddEarlyWindowMs")]
    public partial class AddEarlyWindowMs : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing rows receive 40 because the column is non-nullable, and SQLite needs a
            // default to add a NOT NULL column to a table that already has rows.
            migrationBuilder.AddColumn<int>(
                name: "EarlyWindowMs",
                table: "AtherInstance",
                type: "INTEGER",
                nullable: false,
                defaultValue: 40);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Any stored values are lost, so reapplying Up resets every row to 40.
            migrationBuilder.DropColumn(
                name: "EarlyWindowMs",
                table: "AtherInstance");
        }
    }
}
