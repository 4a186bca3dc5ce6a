namespace ValbeLia.Migrations.MySql.Migrations
{
    using Microsoft.EntityFrameworkCore.Migrations;

    public partial class AddAvbTransportAndCoreInstanceDefaults : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back deletes the table together with every stored instance default; this
            // method keeps no copy of those rows.
            migrationBuilder.DropTable(
                name: "CoreInstanceDefaults");

            // Each DropColumn discards the values held in that column, so the per-stream transport
            // and AVB settings are gone after rollback.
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

            // The AVB interface name and all gPTP settings stored on each instance are deleted
            // here as well, so they must be set again after migrating up.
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
