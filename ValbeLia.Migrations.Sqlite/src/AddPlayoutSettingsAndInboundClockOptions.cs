/*
 * Extends the SQLite schema with clock and multicast-sender options on the two stream tables, plus
 * playout and forwarding timing settings on AtherInstance. Up adds the columns and then seeds two
 * of them from existing jitter columns. Down drops all eight added columns.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    public partial class AddPlayoutSettingsAndInboundClockOptions : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // A non-null column added here gives each existing row the default of 0, so no row is
            // left without a value.
            migrationBuilder.AddColumn<int>(
                name: "ClockReference",
                table: "PacketForwardingStream",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            // Nullable, so existing rows get NULL and no default is needed.
            migrationBuilder.AddColumn<string>(
                name: "MulticastSenderIp",
                table: "PacketForwardingStream",
                type: "TEXT",
                maxLength: 45,
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "ClockReference",
                table: "InboundStream",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<string>(
                name: "MulticastSenderIp",
                table: "InboundStream",
                type: "TEXT",
                maxLength: 45,
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "ForwardingLeadMs",
                table: "AtherInstance",
                type: "INTEGER",
                nullable: false,
                defaultValue: 18);

            // SQLite has no boolean type, so the flag is stored as INTEGER and false becomes 0.
            migrationBuilder.AddColumn<bool>(
                name: "PlayoutDelayAuto",
                table: "AtherInstance",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // The default of 18 applies only until the UPDATE below overwrites it.
            migrationBuilder.AddColumn<int>(
                name: "PlayoutDelayMs",
                table: "AtherInstance",
                type: "INTEGER",
                nullable: false,
                defaultValue: 18);

            migrationBuilder.AddColumn<int>(
                name: "ResyncThresholdMs",
                table: "AtherInstance",
                type: "INTEGER",
                nullable: false,
                defaultValue: 20);

            // This must run after the AddColumn calls, because it writes to the new columns. With
            // no WHERE clause it changes every row: a row whose InboundJitterMs is 40 ends with
            // PlayoutDelayMs 40 rather than 18.
            migrationBuilder.Sql("UPDATE AtherInstance SET PlayoutDelayMs = InboundJitterMs, ForwardingLeadMs = OutboundJitterMs;");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Up only reads the jitter columns and Down leaves them alone, so they keep their
            // values. The copied settings are lost when these columns are dropped.
            migrationBuilder.DropColumn(
                name: "ClockReference",
                table: "PacketForwardingStream");

            migrationBuilder.DropColumn(
                name: "MulticastSenderIp",
                table: "PacketForwardingStream");

            migrationBuilder.DropColumn(
                name: "ClockReference",
                table: "InboundStream");

            migrationBuilder.DropColumn(
                name: "MulticastSenderIp",
                table: "InboundStream");

            migrationBuilder.DropColumn(
                name: "ForwardingLeadMs",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "PlayoutDelayAuto",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "PlayoutDelayMs",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "ResyncThresholdMs",
                table: "AtherInstance");
        }
    }
}
