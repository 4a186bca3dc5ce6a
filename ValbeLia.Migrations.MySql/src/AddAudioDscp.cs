/*
 * Schema migration that adds a non-nullable integer AudioDscp column to two tables and removes it
 * again on rollback.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

namespace ValbeLia.Migrations.MySql.Migrations
{
    public partial class AddAudioDscp : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is non-nullable, the default of 46 fills every existing row when
            // the column is added.
            migrationBuilder.AddColumn<int>(name: "AudioDscp", table: "CoreInstanceDefaults", type: "int", nullable: false, defaultValue: 46);
            migrationBuilder.AddColumn<int>(name: "AudioDscp", table: "AtherInstance", type: "int", nullable: false, defaultValue: 46);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down drops the same two columns that Up added, discarding any values stored in them.
            migrationBuilder.DropColumn(name: "AudioDscp", table: "CoreInstanceDefaults");
            migrationBuilder.DropColumn(name: "AudioDscp", table: "AtherInstance");
        }
    }
}
