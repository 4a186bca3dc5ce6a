using Microsoft.EntityFrameworkCore.Migrations;

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    public partial class AddVideoStreams : Migration
    {
        /// <summary>
        /// Undoes the video schema change. All rows in the three tables and all values in the
        /// dropped columns are lost, and running Up again brings back only empty tables and
        /// columns.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "VideoInboundStream");

            // Dropped before VideoOutboundStream. If destination rows reference outbound streams,
            // dropping the stream table first would be rejected by SQL Server.
            migrationBuilder.DropTable(
                name: "VideoOutboundDestination");

            migrationBuilder.DropTable(
                name: "VideoOutboundStream");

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
