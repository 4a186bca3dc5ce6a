/*
 * Adds five direct-out columns to the InputDeviceAudioStream table when the migration is applied,
 * and removes exactly those columns when it is rolled back. Up and Down mirror each other column
 * for column, so any change to one must be made in the other.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    public partial class AddInputDeviceDirectOut : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The codec and destinations columns are nullable, so rows that already exist hold
            // NULL in them and need no default.
            migrationBuilder.AddColumn<string>(
                name: "DirectOutCodec",
                table: "InputDeviceAudioStream",
                type: "nvarchar(100)",
                maxLength: 100,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "DirectOutDestinationsJson",
                table: "InputDeviceAudioStream",
                type: "nvarchar(max)",
                maxLength: 8000,
                nullable: true);

            // A non-nullable column added to a table that may already hold rows needs a default.
            // Existing rows get false here, so direct out starts disabled for them.
            migrationBuilder.AddColumn<bool>(
                name: "DirectOutEnabled",
                table: "InputDeviceAudioStream",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // Existing rows get 0 for the packet time and, in the next column, 0L for the session
            // id.
            migrationBuilder.AddColumn<int>(
                name: "DirectOutPacketTimeMicroseconds",
                table: "InputDeviceAudioStream",
                type: "int",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<long>(
                name: "DirectOutSessionId",
                table: "InputDeviceAudioStream",
                type: "bigint",
                nullable: false,
                defaultValue: 0L);
        }

        /// <summary>
        /// Rolling back discards whatever values these columns hold. The drops do not depend on
        /// each other, so their order does not matter.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "DirectOutCodec",
                table: "InputDeviceAudioStream");

            migrationBuilder.DropColumn(
                name: "DirectOutDestinationsJson",
                table: "InputDeviceAudioStream");

            migrationBuilder.DropColumn(
                name: "DirectOutEnabled",
                table: "InputDeviceAudioStream");

            migrationBuilder.DropColumn(
                name: "DirectOutPacketTimeMicroseconds",
                table: "InputDeviceAudioStream");

            migrationBuilder.DropColumn(
                name: "DirectOutSessionId",
                table: "InputDeviceAudioStream");
        }
    }
}
