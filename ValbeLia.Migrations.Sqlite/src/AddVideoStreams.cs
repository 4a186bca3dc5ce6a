/*
 * Adds video streaming to a SQLite schema through an Entity Framework Core migration. Up creates
 * tables for inbound video streams, outbound video streams and the destinations each outbound
 * stream sends to. It then adds optional video codec and format columns to PacketForwardingStream
 * and required video settings to CoreInstanceDefaults. Inbound and outbound streams each belong to
 * a row of AtherInstanceAudioNetworkConfiguration, and destinations belong to an outbound stream,
 * so deletes cascade from a configuration through its streams to their destinations. Down removes
 * the same objects, dropping tables in an order that keeps every foreign key pointing at a table
 * that still exists.
 */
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
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The inverse of Down: the video stream tables, then the video columns on forwarding
            // streams and the instance defaults.
            migrationBuilder.CreateTable(
                name: "VideoInboundStream",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    SessionId = table.Column<long>(type: "INTEGER", nullable: false),
                    StreamName = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    RemoteAddress = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    RemoteAddressPort = table.Column<int>(type: "INTEGER", nullable: false),
                    MulticastSenderIp = table.Column<string>(type: "TEXT", maxLength: 45, nullable: false),
                    DestinationInterfaceAddress = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    Codec = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    TransportProtocol = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    TcpRole = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    SrtSettingsJson = table.Column<string>(type: "TEXT", maxLength: 2000, nullable: false),
                    Width = table.Column<int>(type: "INTEGER", nullable: false),
                    Height = table.Column<int>(type: "INTEGER", nullable: false),
                    FpsNum = table.Column<int>(type: "INTEGER", nullable: false),
                    FpsDen = table.Column<int>(type: "INTEGER", nullable: false),
                    Sampling = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    BitDepth = table.Column<int>(type: "INTEGER", nullable: false),
                    Colorimetry = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    PayloadType = table.Column<int>(type: "INTEGER", nullable: false),
                    Enabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    ProvisionedAt = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Inbound rows carry their own address, transport and SRT settings, since no
                    // child table holds them. The autoincrement annotation makes SQLite declare
                    // the key with AUTOINCREMENT, so ids of deleted rows are not handed out again.
                    table.PrimaryKey("PK_VideoInboundStream", x => x.Id);
                    // Deleting a configuration row deletes its inbound streams. When SQLite's
                    // foreign-key checks are on, an insert must name an existing configuration Id.
                    table.ForeignKey(
                        name: "FK_VideoInboundStream_AtherInstanceAudioNetworkConfiguration_AtherInstanceAudioNetworkConfigurationModelId",
                        column: x => x.AtherInstanceAudioNetworkConfigurationModelId,
                        principalTable: "AtherInstanceAudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Outbound rows hold encoder settings such as BitrateKbps and Gop next to the picture
            // format, but no address; targets live in VideoOutboundDestination rows. SourceKind
            // and SourceSessionId are plain columns with no foreign key, so the database does not
            // check that the source they name exists.
            migrationBuilder.CreateTable(
                name: "VideoOutboundStream",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    SessionId = table.Column<long>(type: "INTEGER", nullable: false),
                    StreamName = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    Codec = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    Width = table.Column<int>(type: "INTEGER", nullable: false),
                    Height = table.Column<int>(type: "INTEGER", nullable: false),
                    FpsNum = table.Column<int>(type: "INTEGER", nullable: false),
                    FpsDen = table.Column<int>(type: "INTEGER", nullable: false),
                    Sampling = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    BitDepth = table.Column<int>(type: "INTEGER", nullable: false),
                    Colorimetry = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    BitrateKbps = table.Column<int>(type: "INTEGER", nullable: false),
                    Gop = table.Column<int>(type: "INTEGER", nullable: false),
                    PayloadType = table.Column<int>(type: "INTEGER", nullable: false),
                    Enabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    SourceKind = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    SourceSessionId = table.Column<long>(type: "INTEGER", nullable: false),
                    ProvisionedAt = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_VideoOutboundStream", x => x.Id);
                    // This cascade chains with the one on VideoOutboundDestination, so deleting a
                    // configuration clears its outbound streams and all of their destinations.
                    table.ForeignKey(
                        name: "FK_VideoOutboundStream_AtherInstanceAudioNetworkConfiguration_AtherInstanceAudioNetworkConfigurationModelId",
                        column: x => x.AtherInstanceAudioNetworkConfigurationModelId,
                        principalTable: "AtherInstanceAudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Created after VideoOutboundStream because its foreign key names that table as
            // principal. Each row is one target with its own TransportProtocol, TcpRole and
            // SrtSettingsJson, so one outbound stream can reach several targets over different
            // transports.
            migrationBuilder.CreateTable(
                name: "VideoOutboundDestination",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    VideoOutboundStreamModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    IpAddress = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    Port = table.Column<int>(type: "INTEGER", nullable: false),
                    InterfaceAddress = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    TransportProtocol = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    TcpRole = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    SrtSettingsJson = table.Column<string>(type: "TEXT", maxLength: 2000, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_VideoOutboundDestination", x => x.Id);
                    // Deleting an outbound stream deletes every destination row that points at it.
                    table.ForeignKey(
                        name: "FK_VideoOutboundDestination_VideoOutboundStream_VideoOutboundStreamModelId",
                        column: x => x.VideoOutboundStreamModelId,
                        principalTable: "VideoOutboundStream",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The index is unique over the pair, so one configuration cannot hold two inbound
            // streams with the same SessionId, while different configurations may reuse one. For
            // example, (1, 7) and (2, 7) both insert, but a second (1, 7) fails. Because the
            // configuration column leads, the index also serves lookups by configuration alone.
            migrationBuilder.CreateIndex(
                name: "IX_VideoInboundStream_AtherInstanceAudioNetworkConfigurationModelId_SessionId",
                table: "VideoInboundStream",
                columns: new[] { "AtherInstanceAudioNetworkConfigurationModelId", "SessionId" },
                unique: true);

            // This index is not unique because a stream may have many destinations. It speeds
            // listing a stream's destinations and the cascading delete from VideoOutboundStream.
            migrationBuilder.CreateIndex(
                name: "IX_VideoOutboundDestination_VideoOutboundStreamModelId",
                table: "VideoOutboundDestination",
                column: "VideoOutboundStreamModelId");

            // The rule matches the inbound index but is checked only within this table. A
            // SessionId used by an inbound stream of a configuration can also appear on one
            // outbound stream of that same configuration.
            migrationBuilder.CreateIndex(
                name: "IX_VideoOutboundStream_AtherInstanceAudioNetworkConfigurationModelId_SessionId",
                table: "VideoOutboundStream",
                columns: new[] { "AtherInstanceAudioNetworkConfigurationModelId", "SessionId" },
                unique: true);

            // The column is nullable, so SQLite adds it without a default, and rows that existed
            // before this migration read back NULL.
            migrationBuilder.AddColumn<string>(
                name: "ReceiveVideoCodec",
                table: "PacketForwardingStream",
                type: "TEXT",
                maxLength: 20,
                nullable: true);

            // The format is stored as JSON text. SQLite's TEXT type does not enforce maxLength, so
            // the 1000-character limit holds only as far as the application checks it.
            migrationBuilder.AddColumn<string>(
                name: "ReceiveVideoFormatJson",
                table: "PacketForwardingStream",
                type: "TEXT",
                maxLength: 1000,
                nullable: true);

            // The send side mirrors the receive side, with the same 20-character limit as the
            // Codec columns of the stream tables.
            migrationBuilder.AddColumn<string>(
                name: "SendVideoCodec",
                table: "PacketForwardingStream",
                type: "TEXT",
                maxLength: 20,
                nullable: true);

            // This is nullable like the other three forwarding columns, so existing rows keep
            // working with no send format.
            migrationBuilder.AddColumn<string>(
                name: "SendVideoFormatJson",
                table: "PacketForwardingStream",
                type: "TEXT",
                maxLength: 1000,
                nullable: true);

            // The existing defaults row takes the same video defaults as a new one.
            migrationBuilder.AddColumn<int>(
                name: "VideoBitDepth",
                table: "CoreInstanceDefaults",
                type: "INTEGER",
                nullable: false,
                defaultValue: 10);

            // SQLite rejects ADD COLUMN with NOT NULL unless a non-null default is given, so every
            // required defaults column carries one. Here 8000 fills VideoBitrateKbps on existing
            // rows.
            migrationBuilder.AddColumn<int>(
                name: "VideoBitrateKbps",
                table: "CoreInstanceDefaults",
                type: "INTEGER",
                nullable: false,
                defaultValue: 8000);

            // The default is part of the column definition, so a raw INSERT that leaves VideoCodec
            // out also gets "H264".
            migrationBuilder.AddColumn<string>(
                name: "VideoCodec",
                table: "CoreInstanceDefaults",
                type: "TEXT",
                maxLength: 20,
                nullable: false,
                defaultValue: "H264");

            // The frame rate is stored as a numerator and denominator pair. The defaults 50 and 1
            // give 50 frames per second, and a rate such as 60000/1001 (about 59.94) fits without
            // floating point.
            migrationBuilder.AddColumn<int>(
                name: "VideoFpsDen",
                table: "CoreInstanceDefaults",
                type: "INTEGER",
                nullable: false,
                defaultValue: 1);

            // The numerator pairs with VideoFpsDen above, mirroring the FpsNum and FpsDen columns
            // of the stream tables.
            migrationBuilder.AddColumn<int>(
                name: "VideoFpsNum",
                table: "CoreInstanceDefaults",
                type: "INTEGER",
                nullable: false,
                defaultValue: 50);

            // The default of 50 is an integer count, stored like Gop on VideoOutboundStream.
            migrationBuilder.AddColumn<int>(
                name: "VideoGop",
                table: "CoreInstanceDefaults",
                type: "INTEGER",
                nullable: false,
                defaultValue: 50);

            // Together with VideoWidth below, existing defaults rows get a 1920 by 1080 picture.
            migrationBuilder.AddColumn<int>(
                name: "VideoHeight",
                table: "CoreInstanceDefaults",
                type: "INTEGER",
                nullable: false,
                defaultValue: 1080);

            // The sampling text uses the same 20-character limit as the Sampling columns of the
            // stream tables.
            migrationBuilder.AddColumn<string>(
                name: "VideoSampling",
                table: "CoreInstanceDefaults",
                type: "TEXT",
                maxLength: 20,
                nullable: false,
                defaultValue: "YCbCr422");

            // This is the last required defaults column; the width pairs with VideoHeight.
            migrationBuilder.AddColumn<int>(
                name: "VideoWidth",
                table: "CoreInstanceDefaults",
                type: "INTEGER",
                nullable: false,
                defaultValue: 1920);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // VideoInboundStream has no dependents, so it can be dropped first.
            migrationBuilder.DropTable(
                name: "VideoInboundStream");

            // Destinations go before VideoOutboundStream because their foreign key refers to it.
            // Dropping them in this order means no table is removed while another still points at
            // it.
            migrationBuilder.DropTable(
                name: "VideoOutboundDestination");

            // Dropping VideoOutboundStream also discards every stored outbound stream. Applying Up
            // again starts these tables empty.
            migrationBuilder.DropTable(
                name: "VideoOutboundStream");

            // Dropping a column discards its stored values. If Up runs again, the forwarding
            // columns come back as NULL and the defaults columns come back with their declared
            // defaults, not the earlier values.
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

            // The defaults columns do not depend on each other, so they can be dropped in any
            // order.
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

            // After this drop, the tables and columns that Up touched are back in their earlier
            // shape.
            migrationBuilder.DropColumn(
                name: "VideoWidth",
                table: "CoreInstanceDefaults");
        }
    }
}
