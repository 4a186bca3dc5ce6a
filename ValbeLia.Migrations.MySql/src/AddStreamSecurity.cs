using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;
using Pomelo.EntityFrameworkCore.MySql.Metadata;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261201172833_AddStreamSecurity")]
    public partial class AddStreamSecurity : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Under utf8mb4 a varchar(4000) may need up to 4 × 4000 = 16,000 bytes. Each such
            // column counts against MySQL's 65,535-byte row limit, and DuplexStream gets two of
            // them, so 32,000 bytes. Widening these columns, or adding more to one table, can push
            // an ALTER past that limit.
            migrationBuilder.AddColumn<string>(
                name: "SendSecurityJson",
                table: "DuplexStream",
                type: "varchar(4000)",
                maxLength: 4000,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.AddColumn<string>(
                name: "ReceiveSecurityJson",
                table: "DuplexStream",
                type: "varchar(4000)",
                maxLength: 4000,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            // These SecurityJson columns are nullable, so existing rows keep NULL and need no
            // default.
            migrationBuilder.AddColumn<string>(
                name: "SecurityJson",
                table: "InboundStream",
                type: "varchar(4000)",
                maxLength: 4000,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.AddColumn<string>(
                name: "SecurityJson",
                table: "OutboundStreamDestinationAddress",
                type: "varchar(4000)",
                maxLength: 4000,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.AddColumn<string>(
                name: "SecurityJson",
                table: "PacketForwardingDestinationAddress",
                type: "varchar(4000)",
                maxLength: 4000,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.AddColumn<string>(
                name: "SecurityJson",
                table: "PacketForwardingStream",
                type: "varchar(4000)",
                maxLength: 4000,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.AddColumn<string>(
                name: "SecurityJson",
                table: "StreamRoutingDestinationAddress",
                type: "varchar(4000)",
                maxLength: 4000,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.AddColumn<string>(
                name: "SecurityJson",
                table: "StreamRoutingIncomingStream",
                type: "varchar(4000)",
                maxLength: 4000,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            // Unlike the stream tables above, the three Video tables get NOT NULL columns. The
            // empty-string default is what lets the column be added to tables that already hold
            // rows.
            migrationBuilder.AddColumn<string>(
                name: "SecurityJson",
                table: "VideoFileDestination",
                type: "varchar(4000)",
                maxLength: 4000,
                nullable: false,
                defaultValue: "")
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.AddColumn<string>(
                name: "SecurityJson",
                table: "VideoInboundStream",
                type: "varchar(4000)",
                maxLength: 4000,
                nullable: false,
                defaultValue: "")
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.AddColumn<string>(
                name: "SecurityJson",
                table: "VideoOutboundDestination",
                type: "varchar(4000)",
                maxLength: 4000,
                nullable: false,
                defaultValue: "")
                .Annotation("MySql:CharSet", "utf8mb4");
        }

        // The same steps as the SQLite migration of this name.
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Runs in the reverse order of Up. Dropping loses any stored security JSON, and
            // rolling forward again restores only NULL or the empty default.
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

            migrationBuilder.DropColumn(
                name: "ReceiveSecurityJson",
                table: "DuplexStream");

            migrationBuilder.DropColumn(
                name: "SendSecurityJson",
                table: "DuplexStream");
        }
    }
}
