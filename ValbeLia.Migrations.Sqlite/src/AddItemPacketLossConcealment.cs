/*
 * Adds six packet-loss-concealment settings to each of three tables (OutputDeviceAudio,
 * OutboundStream and AudioRecording), and Down removes the same eighteen columns again. Every
 * column is added as a NOT NULL INTEGER with a default value, and SQLite only accepts a NOT NULL
 * added column when it has a non-null default. That default fills rows that already exist. The
 * matching model snapshot sets no default for these properties, so EF sends the entity's own value
 * on later inserts instead. The three tables get identical defaults, so a row migrated from any of
 * them starts with the same settings.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Migrations;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    public partial class AddItemPacketLossConcealment : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Booleans are stored as INTEGER 0 or 1, so existing OutputDeviceAudio rows get 0
            // here. Concealment therefore starts disabled for them until a later save sets it.
            migrationBuilder.AddColumn<bool>(
                name: "PlcEnabled",
                table: "OutputDeviceAudio",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // Existing rows get 4. This default is half the PlcRestoreAfterPackets default of 8
            // added below, so keep the two in step if either default changes.
            migrationBuilder.AddColumn<int>(
                name: "PlcFadeAfterLostPackets",
                table: "OutputDeviceAudio",
                type: "INTEGER",
                nullable: false,
                defaultValue: 4);

            // Existing rows get 20 in this column.
            migrationBuilder.AddColumn<int>(
                name: "PlcFadeMilliseconds",
                table: "OutputDeviceAudio",
                type: "INTEGER",
                nullable: false,
                defaultValue: 20);

            // Existing rows get channel 0. This column comes paired with PlcLtcEnabled, which
            // defaults to false, so channel 0 has no effect until that flag is set.
            migrationBuilder.AddColumn<int>(
                name: "PlcLtcChannel",
                table: "OutputDeviceAudio",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<bool>(
                name: "PlcLtcEnabled",
                table: "OutputDeviceAudio",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // Existing rows get 8. A migrated OutputDeviceAudio row therefore ends up with the
            // values false, 4, 20, 0, false, 8.
            migrationBuilder.AddColumn<int>(
                name: "PlcRestoreAfterPackets",
                table: "OutputDeviceAudio",
                type: "INTEGER",
                nullable: false,
                defaultValue: 8);

            // These are the same six columns with the same defaults, now for OutboundStream. A
            // change to one default should be made in all three table blocks, and in Down if
            // columns are renamed.
            migrationBuilder.AddColumn<bool>(
                name: "PlcEnabled",
                table: "OutboundStream",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<int>(
                name: "PlcFadeAfterLostPackets",
                table: "OutboundStream",
                type: "INTEGER",
                nullable: false,
                defaultValue: 4);

            migrationBuilder.AddColumn<int>(
                name: "PlcFadeMilliseconds",
                table: "OutboundStream",
                type: "INTEGER",
                nullable: false,
                defaultValue: 20);

            migrationBuilder.AddColumn<int>(
                name: "PlcLtcChannel",
                table: "OutboundStream",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<bool>(
                name: "PlcLtcEnabled",
                table: "OutboundStream",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<int>(
                name: "PlcRestoreAfterPackets",
                table: "OutboundStream",
                type: "INTEGER",
                nullable: false,
                defaultValue: 8);

            // This is the third and last table, with the same six columns and defaults. Unlike the
            // other two tables, AudioRecording has no foreign keys in the snapshot.
            migrationBuilder.AddColumn<bool>(
                name: "PlcEnabled",
                table: "AudioRecording",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<int>(
                name: "PlcFadeAfterLostPackets",
                table: "AudioRecording",
                type: "INTEGER",
                nullable: false,
                defaultValue: 4);

            migrationBuilder.AddColumn<int>(
                name: "PlcFadeMilliseconds",
                table: "AudioRecording",
                type: "INTEGER",
                nullable: false,
                defaultValue: 20);

            migrationBuilder.AddColumn<int>(
                name: "PlcLtcChannel",
                table: "AudioRecording",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<bool>(
                name: "PlcLtcEnabled",
                table: "AudioRecording",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<int>(
                name: "PlcRestoreAfterPackets",
                table: "AudioRecording",
                type: "INTEGER",
                nullable: false,
                defaultValue: 8);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Each DropColumn in Down undoes one AddColumn from Up. The names and tables must
            // match exactly, or the down-migration fails on a missing column. Dropping the columns
            // discards any stored settings. Applying Up again later restores only the defaults,
            // not the earlier values.
            migrationBuilder.DropColumn(
                name: "PlcEnabled",
                table: "OutputDeviceAudio");

            migrationBuilder.DropColumn(
                name: "PlcFadeAfterLostPackets",
                table: "OutputDeviceAudio");

            migrationBuilder.DropColumn(
                name: "PlcFadeMilliseconds",
                table: "OutputDeviceAudio");

            migrationBuilder.DropColumn(
                name: "PlcLtcChannel",
                table: "OutputDeviceAudio");

            migrationBuilder.DropColumn(
                name: "PlcLtcEnabled",
                table: "OutputDeviceAudio");

            migrationBuilder.DropColumn(
                name: "PlcRestoreAfterPackets",
                table: "OutputDeviceAudio");

            // These drop the OutboundStream columns, in the same order Up added them.
            migrationBuilder.DropColumn(
                name: "PlcEnabled",
                table: "OutboundStream");

            migrationBuilder.DropColumn(
                name: "PlcFadeAfterLostPackets",
                table: "OutboundStream");

            migrationBuilder.DropColumn(
                name: "PlcFadeMilliseconds",
                table: "OutboundStream");

            migrationBuilder.DropColumn(
                name: "PlcLtcChannel",
                table: "OutboundStream");

            migrationBuilder.DropColumn(
                name: "PlcLtcEnabled",
                table: "OutboundStream");

            migrationBuilder.DropColumn(
                name: "PlcRestoreAfterPackets",
                table: "OutboundStream");

            // These drop the AudioRecording columns. After this step the tables match the schema
            // from before this migration.
            migrationBuilder.DropColumn(
                name: "PlcEnabled",
                table: "AudioRecording");

            migrationBuilder.DropColumn(
                name: "PlcFadeAfterLostPackets",
                table: "AudioRecording");

            migrationBuilder.DropColumn(
                name: "PlcFadeMilliseconds",
                table: "AudioRecording");

            migrationBuilder.DropColumn(
                name: "PlcLtcChannel",
                table: "AudioRecording");

            migrationBuilder.DropColumn(
                name: "PlcLtcEnabled",
                table: "AudioRecording");

            migrationBuilder.DropColumn(
                name: "PlcRestoreAfterPackets",
                table: "AudioRecording");
        }
    }
}
