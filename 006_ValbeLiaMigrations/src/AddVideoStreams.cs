using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    public partial class AddVideoStreams : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back deletes every stored video stream row and the listed video columns with
            // their data, so a later reapply starts from empty tables and columns.
            migrationBuilder.DropTable(
                name: "VideoInboundStream");

            // Destinations are dropped ahead of outbound streams, so no table that might point at
            // the stream table outlives it.
            migrationBuilder.DropTable(
                name: "VideoOutboundDestination");

            migrationBuilder.DropTable(
                name: "VideoOutboundStream");

            // Only these columns go; the PacketForwardingStream rows themselves stay.
            migrationBuilder.DropColumn(
                name: "ReceiveVideoCodec",
                table: "PacketForwardingStream");

            migrationBuilder.DropColumn(
                name: "ReceiveVideoFormatJson",
                table: "PacketForwardingStream");

            migrationBuilder.DropColumn(
                name: "SendVideoCodec",
                table: "PacketForwardingStream");

            migrationBuilder.DropColumn(
                name: "SendVideoFormatJson",
                table: "PacketForwardingStream");

            migrationBuilder.DropColumn(
                name: "VideoBitDepth",
                table: "CoreInstanceDefaults");

            migrationBuilder.DropColumn(
                name: "VideoBitrateKbps",
                table: "CoreInstanceDefaults");

            migrationBuilder.DropColumn(
                name: "VideoCodec",
                table: "CoreInstanceDefaults");

            // The Num and Den columns are dropped together, so no row keeps one half of the pair.
            migrationBuilder.DropColumn(
                name: "VideoFpsDen",
                table: "CoreInstanceDefaults");

            migrationBuilder.DropColumn(
                name: "VideoFpsNum",
                table: "CoreInstanceDefaults");

            migrationBuilder.DropColumn(
                name: "VideoGop",
                table: "CoreInstanceDefaults");

            migrationBuilder.DropColumn(
                name: "VideoHeight",
                table: "CoreInstanceDefaults");

            migrationBuilder.DropColumn(
                name: "VideoSampling",
                table: "CoreInstanceDefaults");

            migrationBuilder.DropColumn(
                name: "VideoWidth",
                table: "CoreInstanceDefaults");
        }
    }
}
