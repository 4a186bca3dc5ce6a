using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261125203058_AddAudioDeviceLoopback")]
    public partial class AddAudioDeviceLoopback : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // NOT NULL with a default of false, so existing input device rows get false instead of
            // making the column add fail.
            migrationBuilder.AddColumn<bool>(
                name: "Loopback",
                table: "AtherInstanceInputAudioDevice",
                type: "tinyint(1)",
                nullable: false,
                defaultValue: false);

            // The output device table gets the same column with the same default.
            migrationBuilder.AddColumn<bool>(
                name: "Loopback",
                table: "AtherInstanceOutputAudioDevice",
                type: "tinyint(1)",
                nullable: false,
                defaultValue: false);
        }

        // The same steps as the SQL Server migration of this name.
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down undoes Up in reverse order, and the stored loopback flags are lost.
            migrationBuilder.DropColumn(
                name: "Loopback",
                table: "AtherInstanceOutputAudioDevice");

            migrationBuilder.DropColumn(
                name: "Loopback",
                table: "AtherInstanceInputAudioDevice");
        }
    }
}
