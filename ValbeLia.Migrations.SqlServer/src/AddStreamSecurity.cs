using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261201172823_AddStreamSecurity")]
    public partial class AddStreamSecurity : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // nvarchar(4000) is the widest sized nvarchar SQL Server allows. JSON longer than 4000
            // characters makes the insert or update fail, and anything larger would need
            // nvarchar(max). Only DuplexStream gets separate send and receive columns.
            migrationBuilder.AddColumn<string>(
                name: "SendSecurityJson",
                table: "DuplexStream",
                type: "nvarchar(4000)",
                maxLength: 4000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "ReceiveSecurityJson",
                table: "DuplexStream",
                type: "nvarchar(4000)",
                maxLength: 4000,
                nullable: true);

            // This column and the next five are nullable, so existing rows read NULL after the
            // upgrade.
            migrationBuilder.AddColumn<string>(
                name: "SecurityJson",
                table: "InboundStream",
                type: "nvarchar(4000)",
                maxLength: 4000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "SecurityJson",
                table: "OutboundStreamDestinationAddress",
                type: "nvarchar(4000)",
                maxLength: 4000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "SecurityJson",
                table: "PacketForwardingDestinationAddress",
                type: "nvarchar(4000)",
                maxLength: 4000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "SecurityJson",
                table: "PacketForwardingStream",
                type: "nvarchar(4000)",
                maxLength: 4000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "SecurityJson",
                table: "StreamRoutingDestinationAddress",
                type: "nvarchar(4000)",
                maxLength: 4000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "SecurityJson",
                table: "StreamRoutingIncomingStream",
                type: "nvarchar(4000)",
                maxLength: 4000,
                nullable: true);

            // Unlike the columns above, this one and the next two are non-nullable. Existing
            // VideoFileDestination, VideoInboundStream and VideoOutboundDestination rows receive
            // an empty string rather than NULL, so code reading them sees "" where the other
            // tables give NULL.
            migrationBuilder.AddColumn<string>(
                name: "SecurityJson",
                table: "VideoFileDestination",
                type: "nvarchar(4000)",
                maxLength: 4000,
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<string>(
                name: "SecurityJson",
                table: "VideoInboundStream",
                type: "nvarchar(4000)",
                maxLength: 4000,
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<string>(
                name: "SecurityJson",
                table: "VideoOutboundDestination",
                type: "nvarchar(4000)",
                maxLength: 4000,
                nullable: false,
                defaultValue: "");
        }

        // The same steps as the SQLite migration of this name.
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Columns are dropped in the reverse of the order Up added them. The JSON stored in
            // each is lost, and running Up again restores only NULL or empty values.
            migrationBuilder.DropColumn(
                name: "SecurityJson",
                table: "VideoOutboundDestination");

            migrationBuilder.DropColumn(
                name: "SecurityJson",
                table: "VideoInboundStream");

            migrationBuilder.DropColumn(
                name: "SecurityJson",
                table: "VideoFileDestination");

            migrationBuilder.DropColumn(
                name: "SecurityJson",
                table: "StreamRoutingIncomingStream");

            migrationBuilder.DropColumn(
                name: "SecurityJson",
                table: "StreamRoutingDestinationAddress");

            migrationBuilder.DropColumn(
                name: "SecurityJson",
                table: "PacketForwardingStream");

            migrationBuilder.DropColumn(
                name: "SecurityJson",
                table: "PacketForwardingDestinationAddress");

            migrationBuilder.DropColumn(
                name: "SecurityJson",
                table: "OutboundStreamDestinationAddress");

            migrationBuilder.DropColumn(
                name: "SecurityJson",
                table: "InboundStream");

            // DuplexStream's pair goes last, mirroring Up, which added it first.
            migrationBuilder.DropColumn(
                name: "ReceiveSecurityJson",
                table: "DuplexStream");

            migrationBuilder.DropColumn(
                name: "SendSecurityJson",
                table: "DuplexStream");
        }
    }
}
