/*
 * Adds a nullable ArcherAnalogSettings text column, capped at 4000 characters, to the
 * AtherInstance table when applied, and drops it when rolled back.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261202010000_AddArcherAnalogSettings")]
    public partial class AddArcherAnalogSettings : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Being nullable, the column needs no default, so existing rows simply hold null after
            // the upgrade.
            migrationBuilder.AddColumn<string>(
                name: "ArcherAnalogSettings",
                table: "AtherInstance",
                type: "TEXT",
                maxLength: 4000,
                nullable: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back deletes any settings already stored in this column.
            migrationBuilder.DropColumn(
                name: "ArcherAnalogSettings",
                table: "AtherInstance");
        }
    }
}
