/*
 * Extends the schema with video stream settings. Up adds video default columns to
 * CoreInstanceDefaults and nullable send and receive video columns to PacketForwardingStream. It
 * then creates tables for outbound streams, their destinations and inbound streams. The outbound
 * and inbound stream tables each hang off AtherInstanceAudioNetworkConfiguration by a cascading
 * foreign key, and VideoOutboundDestination hangs off VideoOutboundStream, so tables are created
 * parent before child. Down undoes the same steps in reverse, dropping child tables before their
 * parents and then the added columns, which discards any data stored in them.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261126052820_AddVideoStreams")]
    public partial class AddVideoStreams : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Every column added to CoreInstanceDefaults is non-nullable, so each carries a
            // defaultValue. SQL Server needs one to fill existing rows when a NOT NULL column is
            // added to a populated table, so any row present before this migration reads 0 here
            // until the application writes a real value.
            migrationBuilder.AddColumn<int>(
                name: "VideoWidth",
                table: "CoreInstanceDefaults",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // String columns get an empty-string default for the same reason. The nvarchar(20)
            // type matches maxLength so the model and the column agree, and the database rejects a
            // write longer than 20 characters instead of storing it.
            migrationBuilder.AddColumn<string>(
                name: "VideoSampling",
                table: "CoreInstanceDefaults",
                type: "nvarchar(20)",
                maxLength: 20,
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<int>(
                name: "VideoHeight",
                table: "CoreInstanceDefaults",
                type: "int",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "VideoGop",
                table: "CoreInstanceDefaults",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Frame rate is kept as two integer columns, VideoFpsNum and VideoFpsDen, and both
            // start at 0 on existing rows like the other integer defaults.
            migrationBuilder.AddColumn<int>(
                name: "VideoFpsNum",
                table: "CoreInstanceDefaults",
                type: "int",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "VideoFpsDen",
                table: "CoreInstanceDefaults",
                type: "int",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<string>(
                name: "VideoCodec",
                table: "CoreInstanceDefaults",
                type: "nvarchar(20)",
                maxLength: 20,
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<int>(
                name: "VideoBitrateKbps",
                table: "CoreInstanceDefaults",
                type: "int",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "VideoBitDepth",
                table: "CoreInstanceDefaults",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // The PacketForwardingStream columns are nullable and have no default, so existing
            // rows read NULL for all four. The JSON-named columns allow up to 1000 characters,
            // while the codec columns keep the 20-character width used elsewhere.
            migrationBuilder.AddColumn<string>(
                name: "SendVideoFormatJson",
                table: "PacketForwardingStream",
                type: "nvarchar(1000)",
                maxLength: 1000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "SendVideoCodec",
                table: "PacketForwardingStream",
                type: "nvarchar(20)",
                maxLength: 20,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "ReceiveVideoFormatJson",
                table: "PacketForwardingStream",
                type: "nvarchar(1000)",
                maxLength: 1000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "ReceiveVideoCodec",
                table: "PacketForwardingStream",
                type: "nvarchar(20)",
                maxLength: 20,
                nullable: true);

            // VideoOutboundStream is created before VideoOutboundDestination because the latter's
            // foreign key references this table's Id, and the principal table must exist first.
            // The SqlServer:Identity annotation "1, 1" makes Id an identity column seeded at 1 and
            // incremented by 1, so the database assigns keys on insert.
            migrationBuilder.CreateTable(
                name: "VideoOutboundStream",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    SessionId = table.Column<long>(type: "bigint", nullable: false),
                    StreamName = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    Codec = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: false),
                    Width = table.Column<int>(type: "int", nullable: false),
                    Height = table.Column<int>(type: "int", nullable: false),
                    FpsNum = table.Column<int>(type: "int", nullable: false),
                    FpsDen = table.Column<int>(type: "int", nullable: false),
                    Sampling = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: false),
                    BitDepth = table.Column<int>(type: "int", nullable: false),
                    Colorimetry = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: false),
                    BitrateKbps = table.Column<int>(type: "int", nullable: false),
                    Gop = table.Column<int>(type: "int", nullable: false),
                    PayloadType = table.Column<int>(type: "int", nullable: false),
                    Enabled = table.Column<bool>(type: "bit", nullable: false),
                    SourceKind = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: false),
                    SourceSessionId = table.Column<long>(type: "bigint", nullable: false),
                    ProvisionedAt = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    // This primary key on Id is the column that
                    // VideoOutboundDestination.VideoOutboundStreamModelId references.
                    table.PrimaryKey("PK_VideoOutboundStream", x => x.Id);
                    // Cascade delete means that removing an AtherInstanceAudioNetworkConfiguration
                    // row removes its outbound streams. Through the destination table's own
                    // cascade, their destinations are removed too, with no application code
                    // involved.
                    table.ForeignKey(
                        name: "FK_VideoOutboundStream_AtherInstanceAudioNetworkConfiguration_AtherInstanceAudioNetworkConfigurationModelId",
                        column: x => x.AtherInstanceAudioNetworkConfigurationModelId,
                        principalTable: "AtherInstanceAudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The unique composite index allows each SessionId only once per configuration. Rows
            // (5, 100) and (6, 100) can coexist, but inserting a second (5, 100) fails with a
            // duplicate-key error. Because the configuration id leads the index, it also serves
            // lookups by configuration alone.
            migrationBuilder.CreateIndex(
                name: "IX_VideoOutboundStream_AtherInstanceAudioNetworkConfigurationModelId_SessionId",
                table: "VideoOutboundStream",
                columns: new[] { "AtherInstanceAudioNetworkConfigurationModelId", "SessionId" },
                unique: true);

            // Each destination row carries its own address, port, interface, transport and SRT
            // settings, so one outbound stream can have several destinations, each configured
            // separately.
            migrationBuilder.CreateTable(
                name: "VideoOutboundDestination",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    VideoOutboundStreamModelId = table.Column<long>(type: "bigint", nullable: false),
                    IpAddress = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    Port = table.Column<int>(type: "int", nullable: false),
                    InterfaceAddress = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    TransportProtocol = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: false),
                    TcpRole = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: false),
                    SrtSettingsJson = table.Column<string>(type: "nvarchar(2000)", maxLength: 2000, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_VideoOutboundDestination", x => x.Id);
                    // Deleting an outbound stream cascades to all of its destinations, so no
                    // destination row outlives the stream it belongs to.
                    table.ForeignKey(
                        name: "FK_VideoOutboundDestination_VideoOutboundStream_VideoOutboundStreamModelId",
                        column: x => x.VideoOutboundStreamModelId,
                        principalTable: "VideoOutboundStream",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // This index is not unique because many destinations may share one
            // VideoOutboundStreamModelId. It supports finding a stream's destinations by their
            // foreign key.
            migrationBuilder.CreateIndex(
                name: "IX_VideoOutboundDestination_VideoOutboundStreamModelId",
                table: "VideoOutboundDestination",
                column: "VideoOutboundStreamModelId");

            // VideoInboundStream repeats the outbound stream's format columns but keeps its remote
            // source and transport settings inline, since no separate destination table hangs off
            // it. MulticastSenderIp is narrower, at 45 characters, than the other address columns.
            migrationBuilder.CreateTable(
                name: "VideoInboundStream",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    SessionId = table.Column<long>(type: "bigint", nullable: false),
                    StreamName = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    RemoteAddress = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    RemoteAddressPort = table.Column<int>(type: "int", nullable: false),
                    MulticastSenderIp = table.Column<string>(type: "nvarchar(45)", maxLength: 45, nullable: false),
                    DestinationInterfaceAddress = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    Codec = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: false),
                    TransportProtocol = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: false),
                    TcpRole = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: false),
                    SrtSettingsJson = table.Column<string>(type: "nvarchar(2000)", maxLength: 2000, nullable: false),
                    Width = table.Column<int>(type: "int", nullable: false),
                    Height = table.Column<int>(type: "int", nullable: false),
                    FpsNum = table.Column<int>(type: "int", nullable: false),
                    FpsDen = table.Column<int>(type: "int", nullable: false),
                    Sampling = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: false),
                    BitDepth = table.Column<int>(type: "int", nullable: false),
                    Colorimetry = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: false),
                    PayloadType = table.Column<int>(type: "int", nullable: false),
                    Enabled = table.Column<bool>(type: "bit", nullable: false),
                    ProvisionedAt = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_VideoInboundStream", x => x.Id);
                    // As with the outbound table, inbound streams are deleted together with their
                    // parent configuration.
                    table.ForeignKey(
                        name: "FK_VideoInboundStream_AtherInstanceAudioNetworkConfiguration_AtherInstanceAudioNetworkConfigurationModelId",
                        column: x => x.AtherInstanceAudioNetworkConfigurationModelId,
                        principalTable: "AtherInstanceAudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The same per-configuration uniqueness on SessionId applies to inbound streams. This
            // is a separate index on a separate table, so an inbound and an outbound stream under
            // the same configuration may share a SessionId.
            migrationBuilder.CreateIndex(
                name: "IX_VideoInboundStream_AtherInstanceAudioNetworkConfigurationModelId_SessionId",
                table: "VideoInboundStream",
                columns: new[] { "AtherInstanceAudioNetworkConfigurationModelId", "SessionId" },
                unique: true);
        }

        /// <summary>
        /// Down must run in the reverse dependency order of Up. Rolling back drops the three tables
        /// and the thirteen added columns, so every stored video stream, destination and video
        /// default is lost, and re-running Up recreates only empty tables and default-filled
        /// columns.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // VideoInboundStream has no dependent tables, so it can be dropped first.
            migrationBuilder.DropTable(
                name: "VideoInboundStream");

            // VideoOutboundDestination is dropped before VideoOutboundStream because its foreign
            // key still references that table, and dropping the parent first would fail.
            migrationBuilder.DropTable(
                name: "VideoOutboundDestination");

            migrationBuilder.DropTable(
                name: "VideoOutboundStream");

            // Column drops come after the tables. None of the new tables reference these columns,
            // and the columns have no constraints on each other, so their order among themselves
            // is free.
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

            // The CoreInstanceDefaults columns were added with default values. The SQL Server
            // migrations generator drops each column's default constraint before dropping the
            // column itself, so these calls need no separate constraint step.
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
