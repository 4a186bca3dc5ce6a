/*
 * EF Core migration that adds a required boolean Loopback column to both the output and input
 * audio device tables on Up, and drops both columns again on Down.
 */
using ValbeLia.Data;


using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261125203039_AddAudioDeviceLoopback")]
    public partial class AddAudioDeviceLoopback : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // SQLite has no boolean type, so the flag is stored as INTEGER; the false default
            // fills existing rows so they satisfy the non-null constraint.
            migrationBuilder.AddColumn<bool>(
                name: "Loopback",
                table: "AtherInstanceOutputAudioDevice",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "Loopback",
                table: "AtherInstanceInputAudioDevice",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);
        }

        /// <summary>
        /// Undoes Up by dropping the same two columns, which discards any stored Loopback values.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "Loopback",
                table: "AtherInstanceOutputAudioDevice");

            migrationBuilder.DropColumn(
                name: "Loopback",
                table: "AtherInstanceInputAudioDevice");
        }
    }
}
