using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;
#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261115230118_StreamTransportSettings")]
    public partial class StreamTransportSettings : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Every column in this step is nullable with no default. Streams that exist beforehand
            // read null in each column until it is written.
            migrationBuilder.AddColumn<string>(
                name: "SendTcpRole",
                table: "DuplexStream",
                type: "varchar(20)",
                maxLength: 20,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            // varchar counts characters, and utf8mb4 takes up to four bytes each. So 2000
            // characters may need 8000 bytes, and DuplexStream's two JSON columns together may
            // reach 16000 of MySQL's 65,535-byte row limit.
            migrationBuilder.AddColumn<string>(
                name: "SendSrtSettingsJson",
                table: "DuplexStream",
                type: "varchar(2000)",
                maxLength: 2000,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.AddColumn<string>(
                name: "ReceiveTransportProtocol",
                table: "DuplexStream",
                type: "varchar(20)",
                maxLength: 20,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.AddColumn<string>(
                name: "ReceiveTcpRole",
                table: "DuplexStream",
                type: "varchar(20)",
                maxLength: 20,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.AddColumn<string>(
                name: "ReceiveSrtSettingsJson",
                table: "DuplexStream",
                type: "varchar(2000)",
                maxLength: 2000,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.AddColumn<string>(
                name: "TransportProtocol",
                table: "InboundStream",
                type: "varchar(20)",
                maxLength: 20,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.AddColumn<string>(
                name: "TcpRole",
                table: "InboundStream",
                type: "varchar(20)",
                maxLength: 20,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.AddColumn<string>(
                name: "SrtSettingsJson",
                table: "InboundStream",
                type: "varchar(2000)",
                maxLength: 2000,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            // These columns sit on each destination address row, so every destination of a stream
            // carries its own role and SRT settings.
            migrationBuilder.AddColumn<string>(
                name: "TcpRole",
                table: "OutboundStreamDestinationAddress",
                type: "varchar(20)",
                maxLength: 20,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.AddColumn<string>(
                name: "SrtSettingsJson",
                table: "OutboundStreamDestinationAddress",
                type: "varchar(2000)",
                maxLength: 2000,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");
        }

        // The same steps as the SQLite migration of this name.
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down drops the columns in the reverse of Up's order and discards their values.
            // Running Up again brings them back as null.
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

            migrationBuilder.DropColumn(
                name: "SendTcpRole",
                table: "DuplexStream");
        }
    }
}
