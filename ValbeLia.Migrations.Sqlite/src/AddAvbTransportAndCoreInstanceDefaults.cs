/*
 * Moves a SQLite schema forward by adding transport and settings columns to six existing tables
 * and creating a new CoreInstanceDefaults table, and moves it back by removing them again. Up adds
 * all sixteen columns before it creates the table, while Down drops the table first and then each
 * added column, so both methods cover the same set of changes. Each column added to an existing
 * table is either nullable or has a default, because rows already present need a value the moment
 * the column appears. The new table starts empty, so its columns need no defaults.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261126034937_AddAvbTransportAndCoreInstanceDefaults")]
    public partial class AddAvbTransportAndCoreInstanceDefaults : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so rows already in the table simply hold NULL here after Up. SQLite does
            // not enforce the declared length on a TEXT column, so the limit of 1000 is recorded
            // in the EF model rather than checked by the table.
            migrationBuilder.AddColumn<string>(
                name: "AvbSettingsJson",
                table: "PacketForwardingStream",
                type: "TEXT",
                maxLength: 1000,
                nullable: true);

            // Same pattern as the settings column but capped at 20 characters. Existing rows again
            // get NULL, which distinguishes them from rows that have a transport set.
            migrationBuilder.AddColumn<string>(
                name: "MediaTransport",
                table: "PacketForwardingStream",
                type: "TEXT",
                maxLength: 20,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "AvbSettingsJson",
                table: "PacketForwardingDestinationAddress",
                type: "TEXT",
                maxLength: 1000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "MediaTransport",
                table: "PacketForwardingDestinationAddress",
                type: "TEXT",
                maxLength: 20,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "AvbSettingsJson",
                table: "OutboundStreamDestinationAddress",
                type: "TEXT",
                maxLength: 1000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "MediaTransport",
                table: "OutboundStreamDestinationAddress",
                type: "TEXT",
                maxLength: 20,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "AvbSettingsJson",
                table: "InboundStream",
                type: "TEXT",
                maxLength: 1000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "MediaTransport",
                table: "InboundStream",
                type: "TEXT",
                maxLength: 20,
                nullable: true);

            // DuplexStream gets one transport column but two settings columns, one per direction,
            // where the other stream tables get a single settings column.
            migrationBuilder.AddColumn<string>(
                name: "MediaTransport",
                table: "DuplexStream",
                type: "TEXT",
                maxLength: 20,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "ReceiveAvbSettingsJson",
                table: "DuplexStream",
                type: "TEXT",
                maxLength: 1000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "SendAvbSettingsJson",
                table: "DuplexStream",
                type: "TEXT",
                maxLength: 1000,
                nullable: true);

            // Nullable like the stream columns, so existing instances get NULL rather than an
            // empty name.
            migrationBuilder.AddColumn<string>(
                name: "AvbInterfaceName",
                table: "AtherInstance",
                type: "TEXT",
                maxLength: 100,
                nullable: true);

            // Non-nullable, so SQLite needs the default to fill rows that already exist when the
            // column is added. An instance created before this migration reads back GptpDomain =
            // 0.
            migrationBuilder.AddColumn<int>(
                name: "GptpDomain",
                table: "AtherInstance",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            // SQLite has no boolean type, so the flag is stored as INTEGER. The default false
            // becomes 0, which leaves gPTP off for every existing instance.
            migrationBuilder.AddColumn<bool>(
                name: "GptpEnabled",
                table: "AtherInstance",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // Both priority columns default to 0 for existing rows, the same way GptpDomain does.
            migrationBuilder.AddColumn<int>(
                name: "GptpPriority1",
                table: "AtherInstance",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "GptpPriority2",
                table: "AtherInstance",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            // Every column except Id is NOT NULL and has no default, so each insert must supply
            // all of them. The table is new and empty, so Up needs no backfill. The
            // Sqlite:Autoincrement annotation makes SQLite's AUTOINCREMENT apply to the long Id,
            // so ids from deleted rows are not handed out again.
            migrationBuilder.CreateTable(
                name: "CoreInstanceDefaults",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    MediaTransport = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    Codec = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    SampleRate = table.Column<int>(type: "INTEGER", nullable: false),
                    PacketTimeMicroseconds = table.Column<int>(type: "INTEGER", nullable: false),
                    NumberOfChannels = table.Column<int>(type: "INTEGER", nullable: false),
                    InterfaceAddress = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    GainDb = table.Column<double>(type: "REAL", nullable: false),
                    JitterMilliseconds = table.Column<int>(type: "INTEGER", nullable: false),
                    MulticastTtl = table.Column<int>(type: "INTEGER", nullable: false),
                    AvbVlanId = table.Column<int>(type: "INTEGER", nullable: false),
                    AvbVlanPcp = table.Column<int>(type: "INTEGER", nullable: false),
                    AvbSrClass = table.Column<string>(type: "TEXT", maxLength: 1, nullable: false),
                    AvbReservationEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    AvbContainerBits = table.Column<int>(type: "INTEGER", nullable: false),
                    AvbInterfaceName = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    GptpEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    GptpPriority1 = table.Column<int>(type: "INTEGER", nullable: false),
                    GptpPriority2 = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Id is the only key, so nothing in the schema stops several rows of defaults
                    // from existing side by side.
                    table.PrimaryKey("PK_CoreInstanceDefaults", x => x.Id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The table is dropped first, which reverses Up, where it was created last. Any stored
            // defaults are lost, and running Up again recreates the table empty.
            migrationBuilder.DropTable(
                name: "CoreInstanceDefaults");

            // Dropping a column discards its stored values. If Up runs again, the same columns
            // come back as NULL for every existing row.
            migrationBuilder.DropColumn(
                name: "AvbSettingsJson",
                table: "PacketForwardingStream");

            migrationBuilder.DropColumn(
                name: "MediaTransport",
                table: "PacketForwardingStream");

            migrationBuilder.DropColumn(
                name: "AvbSettingsJson",
                table: "PacketForwardingDestinationAddress");

            migrationBuilder.DropColumn(
                name: "MediaTransport",
                table: "PacketForwardingDestinationAddress");

            migrationBuilder.DropColumn(
                name: "AvbSettingsJson",
                table: "OutboundStreamDestinationAddress");

            migrationBuilder.DropColumn(
                name: "MediaTransport",
                table: "OutboundStreamDestinationAddress");

            migrationBuilder.DropColumn(
                name: "AvbSettingsJson",
                table: "InboundStream");

            migrationBuilder.DropColumn(
                name: "MediaTransport",
                table: "InboundStream");

            migrationBuilder.DropColumn(
                name: "MediaTransport",
                table: "DuplexStream");

            migrationBuilder.DropColumn(
                name: "ReceiveAvbSettingsJson",
                table: "DuplexStream");

            migrationBuilder.DropColumn(
                name: "SendAvbSettingsJson",
                table: "DuplexStream");

            // After Down followed by Up, the gPTP columns on existing instances come back with the
            // defaults from Up (0 and false), not with their earlier values.
            migrationBuilder.DropColumn(
                name: "AvbInterfaceName",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "GptpDomain",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "GptpEnabled",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "GptpPriority1",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "GptpPriority2",
                table: "AtherInstance");
        }
    }
}
