using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261125031435_AddAudioDeviceUid")]
    public partial class AddAudioDeviceUid : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable, so rows that predate it read NULL.
            migrationBuilder.AddColumn<string>(
                name: "DeviceUid",
                table: "AtherInstanceInputAudioDevice",
                type: "nvarchar(1000)",
                maxLength: 1000,
                nullable: true);

            // Unlike the other DeviceUid columns, this one is NOT NULL. Existing output device
            // rows are therefore filled with the empty default instead of NULL.
            migrationBuilder.AddColumn<string>(
                name: "DeviceUid",
                table: "AtherInstanceOutputAudioDevice",
                type: "nvarchar(1000)",
                maxLength: 1000,
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<string>(
                name: "DeviceUid",
                table: "InputDeviceAudioStream",
                type: "nvarchar(1000)",
                maxLength: 1000,
                nullable: true);

            // Names are capped at 500 characters, while identifiers may take 1000.
            migrationBuilder.AddColumn<string>(
                name: "DeviceName",
                table: "InputDeviceAudioStream",
                type: "nvarchar(500)",
                maxLength: 500,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "DeviceUid",
                table: "OutputDeviceAudio",
                type: "nvarchar(1000)",
                maxLength: 1000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "DeviceName",
                table: "OutputDeviceAudio",
                type: "nvarchar(500)",
                maxLength: 500,
                nullable: true);
        }

        // The same steps as the SQLite migration of this name.
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Columns are dropped in the reverse of the order Up added them, and their stored
            // identifiers and names are lost.
            migrationBuilder.DropColumn(
                name: "DeviceName",
                table: "OutputDeviceAudio");

            migrationBuilder.DropColumn(
                name: "DeviceUid",
                table: "OutputDeviceAudio");

            migrationBuilder.DropColumn(
                name: "DeviceName",
                table: "InputDeviceAudioStream");

            migrationBuilder.DropColumn(
                name: "DeviceUid",
                table: "InputDeviceAudioStream");

            migrationBuilder.DropColumn(
                name: "DeviceUid",
                table: "AtherInstanceOutputAudioDevice");

            migrationBuilder.DropColumn(
                name: "DeviceUid",
                table: "AtherInstanceInputAudioDevice");
        }
    }
}
