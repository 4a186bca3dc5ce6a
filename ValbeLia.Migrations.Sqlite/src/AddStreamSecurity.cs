/*
 * Adds a nullable text column for security settings to each of ten stream and destination tables
 * when applied, and removes those columns again when rolled back. Up adds eleven columns in all:
 * one named SecurityJson on nine tables, plus a separate receive column and send column on
 * DuplexStream. Down drops exactly those eleven columns, so applying and then reverting leaves the
 * schema as it was, but any values stored in them are lost. The attributes bind the migration to
 * AppDbContext and give the identifier Entity Framework uses to order it among migrations and
 * record it as applied.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261201172812_AddStreamSecurity")]
    /// <inheritdoc />
    public partial class AddStreamSecurity : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Every added column is nullable with no default value, so existing rows get null and
            // no data has to be backfilled; SQLite does not enforce the 4000 length on a TEXT
            // column by itself.
            migrationBuilder.AddColumn<string>(
                name: "SecurityJson",
                table: "VideoOutboundDestination",
                type: "TEXT",
                maxLength: 4000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "SecurityJson",
                table: "VideoInboundStream",
                type: "TEXT",
                maxLength: 4000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "SecurityJson",
                table: "VideoFileDestination",
                type: "TEXT",
                maxLength: 4000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "SecurityJson",
                table: "StreamRoutingIncomingStream",
                type: "TEXT",
                maxLength: 4000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "SecurityJson",
                table: "StreamRoutingDestinationAddress",
                type: "TEXT",
                maxLength: 4000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "SecurityJson",
                table: "PacketForwardingStream",
                type: "TEXT",
                maxLength: 4000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "SecurityJson",
                table: "PacketForwardingDestinationAddress",
                type: "TEXT",
                maxLength: 4000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "SecurityJson",
                table: "OutboundStreamDestinationAddress",
                type: "TEXT",
                maxLength: 4000,
                nullable: true);

            // InboundStream is a different table from VideoInboundStream and
            // StreamRoutingIncomingStream, so it gets its own SecurityJson column.
            migrationBuilder.AddColumn<string>(
                name: "SecurityJson",
                table: "InboundStream",
                type: "TEXT",
                maxLength: 4000,
                nullable: true);

            // DuplexStream gets two columns in place of a single SecurityJson, which keeps receive
            // and send settings apart; both must also be dropped in Down.
            migrationBuilder.AddColumn<string>(
                name: "ReceiveSecurityJson",
                table: "DuplexStream",
                type: "TEXT",
                maxLength: 4000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "SendSecurityJson",
                table: "DuplexStream",
                type: "TEXT",
                maxLength: 4000,
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Drops the same eleven columns that Up added; none of them depends on another, so the
            // order of the drops does not matter.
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

            // Both DuplexStream columns are removed here, matching the pair that Up added.
            migrationBuilder.DropColumn(
                name: "ReceiveSecurityJson",
                table: "DuplexStream");

            migrationBuilder.DropColumn(
                name: "SendSecurityJson",
                table: "DuplexStream");
        }
    }
}
