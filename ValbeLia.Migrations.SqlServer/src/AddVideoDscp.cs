/*
 * Entity Framework Core migration that adds a required integer VideoDscp column to the
 * CoreInstanceDefaults and AtherInstance tables, and drops both columns when it is rolled back.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    public partial class AddVideoDscp : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so rows that already exist receive the default of 34.
            migrationBuilder.AddColumn<int>(
                name: "VideoDscp",
                table: "CoreInstanceDefaults",
                type: "int",
                nullable: false,
                defaultValue: 34);

            // AtherInstance gets the same column and default, so both tables start with matching
            // values.
            migrationBuilder.AddColumn<int>(
                name: "VideoDscp",
                table: "AtherInstance",
                type: "int",
                nullable: false,
                defaultValue: 34);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the columns discards any values stored in them.
            migrationBuilder.DropColumn(
                name: "VideoDscp",
                table: "CoreInstanceDefaults");

            migrationBuilder.DropColumn(
                name: "VideoDscp",
                table: "AtherInstance");
        }
    }
}
