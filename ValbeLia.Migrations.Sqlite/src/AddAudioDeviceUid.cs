/*
 * Adds nullable text columns for a device name and a device UID to two audio device tables, and a
 * device UID alone to two more, so four tables gain six columns in all. Down removes exactly the
 * columns Up adds, so the two methods must be changed together.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261125031423_AddAudioDeviceUid")]
    /// <inheritdoc />
    public partial class AddAudioDeviceUid : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            
            // The arguments are positional: after the column and table come store type TEXT, max
            // length 500, then nullable true. With no default, rows that already exist get NULL.
            migrationBuilder.AddColumn<string>("DeviceName", "OutputDeviceAudio", "TEXT", null, 500, false, null, true, null, null, null, null, null, null, null, null, null);            
            migrationBuilder.AddColumn<string>("DeviceUid", "OutputDeviceAudio", "TEXT", null, 1000, false, null, true, null, null, null, null, null, null, null, null, null);            
            // Same pair as above: names are limited to 500 characters, UIDs to 1000.
            migrationBuilder.AddColumn<string>("DeviceName", "InputDeviceAudioStream", "TEXT", null, 500, false, null, true, null, null, null, null, null, null, null, null, null);
            migrationBuilder.AddColumn<string>("DeviceUid", "InputDeviceAudioStream", "TEXT", null, 1000, false, null, true, null, null, null, null, null, null, null, null, null);
            // These two tables gain only a UID column, not a name column.
            migrationBuilder.AddColumn<string>("DeviceUid", "AtherInstanceOutputAudioDevice", "TEXT", null, 1000, false, null, true, null, null, null, null, null, null, null, null, null);
            migrationBuilder.AddColumn<string>("DeviceUid", "AtherInstanceInputAudioDevice", "TEXT", null, 1000, false, null, true, null, null, null, null, null, null, null, null, null);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Each drop matches one AddColumn in Up by column and table name.
            migrationBuilder.DropColumn("DeviceName", "OutputDeviceAudio");
            migrationBuilder.DropColumn("DeviceUid", "OutputDeviceAudio");
            migrationBuilder.DropColumn("DeviceName", "InputDeviceAudioStream");
            migrationBuilder.DropColumn("DeviceUid", "InputDeviceAudioStream");
            migrationBuilder.DropColumn("DeviceUid", "AtherInstanceOutputAudioDevice");
            migrationBuilder.DropColumn("DeviceUid", "AtherInstanceInputAudioDevice");
        }
    }
}
