/*
 * Adds a required integer column EarlyWindowMs to the AtherInstance table when applied, and drops
 * it when rolled back.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Migrations.SqlServer;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    public partial class AddEarlyWindowMs : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The default of 40 fills rows that already exist, since a non-nullable column needs a
            // value for them.
            migrationBuilder.AddColumn<int>(
                name: "EarlyWindowMs",
                table: "AtherInstance",
                type: "int",
                nullable: false,
                defaultValue: 40);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards every stored value, so reapplying Up resets all rows to 40.
            migrationBuilder.DropColumn(
                name: "EarlyWindowMs",
                table: "AtherInstance");
        }
    }
}
