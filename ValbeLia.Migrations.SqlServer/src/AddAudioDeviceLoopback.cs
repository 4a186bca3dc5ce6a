/*
 * Adds a non-nullable boolean Loopback column to both audio device tables on upgrade, and drops
 * both again on rollback.
 */
#nullable disable

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    public partial class AddAudioDeviceLoopback : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The false default gives rows that already exist a value, so the NOT NULL column can
            // be added to a populated table.
            migrationBuilder.AddColumn<bool>("Loopback", "AtherInstanceOutputAudioDevice", type: "bit", nullable: false, defaultValue: false);

            migrationBuilder.AddColumn<bool>("Loopback", "AtherInstanceInputAudioDevice", type: "bit", nullable: false, defaultValue: false);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the columns discards any Loopback values stored since the upgrade.
            migrationBuilder.DropColumn("Loopback", "AtherInstanceOutputAudioDevice");

            migrationBuilder.DropColumn("Loopback", "AtherInstanceInputAudioDevice");

        }
    }
}
