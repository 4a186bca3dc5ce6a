using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    /// <inheritdoc />
    public partial class AddAvbTransportAndCoreInstanceDefaults : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table deletes every stored core-instance default, and the rows cannot
            // be recovered from the schema alone.
            migrationBuilder.DropTable(
                name: "CoreInstanceDefaults");

            // Each stream table loses both its transport choice and its bridging settings, so
            // rolled-back rows keep no record of which transport they used.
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

            // Duplex streams hold separate send and receive settings, so both columns go along
            // with the transport column.
            migrationBuilder.DropColumn(
                name: "ReceiveAvbSettingsJson",
                table: "DuplexStream");

            migrationBuilder.DropColumn(
                name: "SendAvbSettingsJson",
                table: "DuplexStream");

            // The clock-synchronisation and interface values set on each instance are discarded
            // here.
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
