/*
 * Adds nullable TEXT columns for per-stream transport settings to three tables:
 * OutboundStreamDestinationAddress, InboundStream and DuplexStream. Up adds ten columns and Down
 * drops the same ten, so the schema returns to its earlier shape. Every new column is nullable, so
 * rows that already exist just hold NULL and need no default value.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261115230054_StreamTransportSettings")]
    public partial class StreamTransportSettings : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // JSON settings columns are capped at 2000 characters, and the role and protocol
            // columns at 20. SQLite does not enforce declared lengths on TEXT, so the cap lives in
            // the model metadata.
            migrationBuilder.AddColumn<string>(
                name: "SrtSettingsJson",
                table: "OutboundStreamDestinationAddress",
                type: "TEXT",
                maxLength: 2000,
                nullable: true);

            // Outbound destinations get a TCP role but no TransportProtocol column in this
            // migration.
            migrationBuilder.AddColumn<string>(
                name: "TcpRole",
                table: "OutboundStreamDestinationAddress",
                type: "TEXT",
                maxLength: 20,
                nullable: true);

            // InboundStream gets all three settings: SRT JSON, TCP role and transport protocol.
            migrationBuilder.AddColumn<string>(
                name: "SrtSettingsJson",
                table: "InboundStream",
                type: "TEXT",
                maxLength: 2000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "TcpRole",
                table: "InboundStream",
                type: "TEXT",
                maxLength: 20,
                nullable: true);

            // A NULL value here means no protocol was stored for the row.
            migrationBuilder.AddColumn<string>(
                name: "TransportProtocol",
                table: "InboundStream",
                type: "TEXT",
                maxLength: 20,
                nullable: true);

            // DuplexStream keeps separate receive and send settings, so its columns take a Receive
            // or Send prefix.
            migrationBuilder.AddColumn<string>(
                name: "ReceiveSrtSettingsJson",
                table: "DuplexStream",
                type: "TEXT",
                maxLength: 2000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "ReceiveTcpRole",
                table: "DuplexStream",
                type: "TEXT",
                maxLength: 20,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "ReceiveTransportProtocol",
                table: "DuplexStream",
                type: "TEXT",
                maxLength: 20,
                nullable: true);

            // The send side gets SRT JSON and a TCP role here, but no SendTransportProtocol column
            // is added.
            migrationBuilder.AddColumn<string>(
                name: "SendSrtSettingsJson",
                table: "DuplexStream",
                type: "TEXT",
                maxLength: 2000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "SendTcpRole",
                table: "DuplexStream",
                type: "TEXT",
                maxLength: 20,
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping a column discards any values stored in it, so rolling back loses all saved
            // transport settings.
            migrationBuilder.DropColumn(
                name: "SrtSettingsJson",
                table: "OutboundStreamDestinationAddress");

            migrationBuilder.DropColumn(
                name: "TcpRole",
                table: "OutboundStreamDestinationAddress");

            migrationBuilder.DropColumn(
                name: "SrtSettingsJson",
                table: "InboundStream");

            migrationBuilder.DropColumn(
                name: "TcpRole",
                table: "InboundStream");

            migrationBuilder.DropColumn(
                name: "TransportProtocol",
                table: "InboundStream");

            // Each DuplexStream drop matches a Receive or Send column added in Up.
            migrationBuilder.DropColumn(
                name: "ReceiveSrtSettingsJson",
                table: "DuplexStream");

            migrationBuilder.DropColumn(
                name: "ReceiveTcpRole",
                table: "DuplexStream");

            migrationBuilder.DropColumn(
                name: "ReceiveTransportProtocol",
                table: "DuplexStream");

            migrationBuilder.DropColumn(
                name: "SendSrtSettingsJson",
                table: "DuplexStream");

            // After this last drop, all ten columns added in Up have been removed.
            migrationBuilder.DropColumn(
                name: "SendTcpRole",
                table: "DuplexStream");
        }
    }
}
