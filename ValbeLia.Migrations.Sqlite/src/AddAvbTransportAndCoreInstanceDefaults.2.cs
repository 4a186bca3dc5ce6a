/*
 * Reverts this migration's schema changes when EF Core rolls the SQLite database back past it. It
 * first drops the CoreInstanceDefaults table, then removes the per-stream media-transport and AVB
 * settings columns, and finally removes the AVB interface and gPTP columns from AtherInstance. Any
 * values stored in those columns or that table are lost on rollback.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261126034937_AddAvbTransportAndCoreInstanceDefaults")]
    public partial class AddAvbTransportAndCoreInstanceDefaults : Migration
    {

        /// <summary>
        /// Each drop is an independent operation, so the whole rollback is a flat sequence of
        /// DropTable and DropColumn calls with no data copying.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "CoreInstanceDefaults");

            // PacketForwardingStream, PacketForwardingDestinationAddress,
            // OutboundStreamDestinationAddress and InboundStream each lose the same pair,
            // AvbSettingsJson and MediaTransport.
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

            // DuplexStream has no single AvbSettingsJson; it holds separate send and receive
            // settings, so three columns are dropped here.
            migrationBuilder.DropColumn(
                name: "MediaTransport",
                table: "DuplexStream");

            migrationBuilder.DropColumn(
                name: "ReceiveAvbSettingsJson",
                table: "DuplexStream");

            migrationBuilder.DropColumn(
                name: "SendAvbSettingsJson",
                table: "DuplexStream");

            // AtherInstance loses five columns: AvbInterfaceName plus the four Gptp columns.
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
