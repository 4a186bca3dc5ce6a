/*
 * Adds a required int column EarlyWindowMs, defaulting to 40, to the AtherInstance table, and
 * drops it on rollback.
 */
using ValbeLia.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    public partial class AddEarlyWindowMs : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing rows receive 40, since a non-nullable column needs a value for them.
            migrationBuilder.AddColumn<int>(
                name: "EarlyWindowMs",
                table: "AtherInstance",
                type: "int",
                nullable: false,
                defaultValue: 40);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Stored values are lost; reapplying Up resets every row to 40.
            migrationBuilder.DropColumn(
                name: "EarlyWindowMs",
                table: "AtherInstance");
        }
    }
}
