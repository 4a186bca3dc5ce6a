/*
 * Adds eight packet-loss-concealment settings as columns on the PacketForwardingStream table, and
 * removes them again on rollback. Up adds each column with a default, so rows already in the table
 * get a value and the NOT NULL columns can be added. Down drops the same eight columns by name.
 * Names, types and lengths match the PacketForwardingStream entry in the model snapshot, so any
 * change here must be made there too.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    public partial class AddPacketLossConcealment : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // This is the only nullable column, so existing rows keep NULL. The 20-character limit
            // matches the snapshot's HasMaxLength(20).
            migrationBuilder.AddColumn<string>(
                name: "PlcCodec",
                table: "PacketForwardingStream",
                type: "TEXT",
                maxLength: 20,
                nullable: true);

            // Booleans map to SQLite INTEGER, so existing rows store 0 here and in PlcLtcEnabled.
            migrationBuilder.AddColumn<bool>(
                name: "PlcEnabled",
                table: "PacketForwardingStream",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // Existing streams start with 4 here, 20 for PlcFadeMilliseconds and 8 for
            // PlcRestoreAfterPackets. The snapshot declares no database default for these
            // properties, so new rows take whatever value the entity carries.
            migrationBuilder.AddColumn<int>(
                name: "PlcFadeAfterLostPackets",
                table: "PacketForwardingStream",
                type: "INTEGER",
                nullable: false,
                defaultValue: 4);

            migrationBuilder.AddColumn<int>(
                name: "PlcFadeMilliseconds",
                table: "PacketForwardingStream",
                type: "INTEGER",
                nullable: false,
                defaultValue: 20);

            migrationBuilder.AddColumn<int>(
                name: "PlcLtcChannel",
                table: "PacketForwardingStream",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<bool>(
                name: "PlcLtcEnabled",
                table: "PacketForwardingStream",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<int>(
                name: "PlcNumberOfChannels",
                table: "PacketForwardingStream",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "PlcRestoreAfterPackets",
                table: "PacketForwardingStream",
                type: "INTEGER",
                nullable: false,
                defaultValue: 8);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Drops the columns in the order Up added them, and any values stored in them are
            // lost.
            migrationBuilder.DropColumn(
                name: "PlcCodec",
                table: "PacketForwardingStream");

            migrationBuilder.DropColumn(
                name: "PlcEnabled",
                table: "PacketForwardingStream");

            migrationBuilder.DropColumn(
                name: "PlcFadeAfterLostPackets",
                table: "PacketForwardingStream");

            migrationBuilder.DropColumn(
                name: "PlcFadeMilliseconds",
                table: "PacketForwardingStream");

            migrationBuilder.DropColumn(
                name: "PlcLtcChannel",
                table: "PacketForwardingStream");

            migrationBuilder.DropColumn(
                name: "PlcLtcEnabled",
                table: "PacketForwardingStream");

            migrationBuilder.DropColumn(
                name: "PlcNumberOfChannels",
                table: "PacketForwardingStream");

            migrationBuilder.DropColumn(
                name: "PlcRestoreAfterPackets",
                table: "PacketForwardingStream");
        }
    }
}
