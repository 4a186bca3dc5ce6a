/*
 * An Entity Framework Core migration for SQL Server: Up adds GPTP and AVB interface columns to
 * AtherInstance, media-transport and AVB-settings JSON columns to five stream and destination
 * tables, and creates the CoreInstanceDefaults table. Down undoes this: it drops the new table
 * first and then drops each added column, in roughly the reverse order of Up. The two methods must
 * stay mirrored, so any column added to Up needs a matching DropColumn in Down, or a rollback will
 * leave it behind.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    /// <inheritdoc />
    public partial class AddAvbTransportAndCoreInstanceDefaults : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Adding a non-nullable column to a table that may already hold rows needs a default,
            // since SQL Server must fill it for those rows; each existing AtherInstance row gets 0
            // here.
            migrationBuilder.AddColumn<int>(
                name: "GptpPriority2",
                table: "AtherInstance",
                type: "int",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "GptpPriority1",
                table: "AtherInstance",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Existing instances start with GptpEnabled set to false (bit 0), so no instance turns
            // this on just because the schema was upgraded.
            migrationBuilder.AddColumn<bool>(
                name: "GptpEnabled",
                table: "AtherInstance",
                type: "bit",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<int>(
                name: "GptpDomain",
                table: "AtherInstance",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // This column is nullable and has no default, so existing AtherInstance rows read back
            // NULL, and code mapping them must accept a missing interface name.
            migrationBuilder.AddColumn<string>(
                name: "AvbInterfaceName",
                table: "AtherInstance",
                type: "nvarchar(100)",
                maxLength: 100,
                nullable: true);

            // The JSON is stored as plain text capped at 1000 characters; SQL Server rejects an
            // insert or update whose serialized settings run longer, for example a 1001-character
            // string.
            migrationBuilder.AddColumn<string>(
                name: "SendAvbSettingsJson",
                table: "DuplexStream",
                type: "nvarchar(1000)",
                maxLength: 1000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "ReceiveAvbSettingsJson",
                table: "DuplexStream",
                type: "nvarchar(1000)",
                maxLength: 1000,
                nullable: true);

            // MediaTransport is nullable on every stream and destination table. Rows that existed
            // before the upgrade therefore hold NULL here and in their AVB settings columns until
            // something writes them.
            migrationBuilder.AddColumn<string>(
                name: "MediaTransport",
                table: "DuplexStream",
                type: "nvarchar(20)",
                maxLength: 20,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "MediaTransport",
                table: "InboundStream",
                type: "nvarchar(20)",
                maxLength: 20,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "AvbSettingsJson",
                table: "InboundStream",
                type: "nvarchar(1000)",
                maxLength: 1000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "MediaTransport",
                table: "OutboundStreamDestinationAddress",
                type: "nvarchar(20)",
                maxLength: 20,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "AvbSettingsJson",
                table: "OutboundStreamDestinationAddress",
                type: "nvarchar(1000)",
                maxLength: 1000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "MediaTransport",
                table: "PacketForwardingDestinationAddress",
                type: "nvarchar(20)",
                maxLength: 20,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "AvbSettingsJson",
                table: "PacketForwardingDestinationAddress",
                type: "nvarchar(1000)",
                maxLength: 1000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "MediaTransport",
                table: "PacketForwardingStream",
                type: "nvarchar(20)",
                maxLength: 20,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "AvbSettingsJson",
                table: "PacketForwardingStream",
                type: "nvarchar(1000)",
                maxLength: 1000,
                nullable: true);

            // Every column is non-nullable and has no default, so each insert must supply all
            // eighteen values besides Id. The identity annotation "1, 1" gives seed 1 and step 1,
            // so the first row gets Id 1 and the next gets 2. AvbSrClass is nvarchar(1) and holds
            // at most one character.
            migrationBuilder.CreateTable(
                name: "CoreInstanceDefaults",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    MediaTransport = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: false),
                    Codec = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    SampleRate = table.Column<int>(type: "int", nullable: false),
                    PacketTimeMicroseconds = table.Column<int>(type: "int", nullable: false),
                    NumberOfChannels = table.Column<int>(type: "int", nullable: false),
                    InterfaceAddress = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    GainDb = table.Column<double>(type: "float", nullable: false),
                    JitterMilliseconds = table.Column<int>(type: "int", nullable: false),
                    MulticastTtl = table.Column<int>(type: "int", nullable: false),
                    AvbVlanId = table.Column<int>(type: "int", nullable: false),
                    AvbVlanPcp = table.Column<int>(type: "int", nullable: false),
                    AvbSrClass = table.Column<string>(type: "nvarchar(1)", maxLength: 1, nullable: false),
                    AvbReservationEnabled = table.Column<bool>(type: "bit", nullable: false),
                    AvbContainerBits = table.Column<int>(type: "int", nullable: false),
                    AvbInterfaceName = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    GptpEnabled = table.Column<bool>(type: "bit", nullable: false),
                    GptpPriority1 = table.Column<int>(type: "int", nullable: false),
                    GptpPriority2 = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // Id is the only key. No foreign key ties this table to the instance or stream
                    // tables, so nothing in the schema links a defaults row to any other row.
                    table.PrimaryKey("PK_CoreInstanceDefaults", x => x.Id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back deletes the table together with every defaults row stored in it; the
            // data is not moved anywhere.
            migrationBuilder.DropTable(
                name: "CoreInstanceDefaults");

            // Each DropColumn discards the values stored in that column, so rolling back and then
            // reapplying brings back the AVB and transport columns as NULL, not as their earlier
            // contents.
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

            // Down drops the AtherInstance columns in reverse order of Up. The drops act on
            // separate columns, so this order only keeps the two methods easy to compare.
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

            // This is the last step of the rollback. After it, AtherInstance has none of the five
            // columns that Up added.
            migrationBuilder.DropColumn(
                name: "GptpPriority2",
                table: "AtherInstance");
        }
    }
}
