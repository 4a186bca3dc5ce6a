/*
 * Extends the MySQL schema for video. Up adds non-null video default columns to
 * CoreInstanceDefaults and nullable send/receive video columns to PacketForwardingStream. It then
 * creates the VideoOutboundStream, VideoOutboundDestination and VideoInboundStream tables with
 * their keys and indexes. Both stream tables hang off AtherInstanceAudioNetworkConfiguration rows
 * through cascading foreign keys, and destinations hang off outbound streams, so each parent table
 * is created before its child. Down reverses the work, dropping child tables before their parents
 * and then the added columns, which discards any data stored in them. Every text column and table
 * is annotated utf8mb4 so MySQL stores it with that character set.
 */
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    public partial class AddVideoStreams : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is non-null, MySQL fills every existing CoreInstanceDefaults row
            // with 0. Code reading these defaults sees 0 on rows created before this migration
            // until something writes a real value.
            migrationBuilder.AddColumn<int>(
                name: "VideoWidth",
                table: "CoreInstanceDefaults",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Existing rows receive an empty string rather than NULL, so readers must treat "" as
            // unset. The 20 is a character limit, which takes up to 80 bytes under utf8mb4.
            migrationBuilder.AddColumn<string>(
                name: "VideoSampling",
                table: "CoreInstanceDefaults",
                type: "varchar(20)",
                maxLength: 20,
                nullable: false,
                defaultValue: "")
                .Annotation("MySql:CharSet", "utf8mb4");

            // Existing rows get 0 here, the same as VideoWidth, so a stored size of 0 by 0 is
            // possible.
            migrationBuilder.AddColumn<int>(
                name: "VideoHeight",
                table: "CoreInstanceDefaults",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Non-null with default 0, so existing rows read 0 here too.
            migrationBuilder.AddColumn<int>(
                name: "VideoGop",
                table: "CoreInstanceDefaults",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Existing rows get 0 for both VideoFpsNum and VideoFpsDen. Any code that divides one
            // by the other must guard against a zero denominator on rows that predate this
            // migration.
            migrationBuilder.AddColumn<int>(
                name: "VideoFpsNum",
                table: "CoreInstanceDefaults",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Defaults to 0, the zero-divisor case described for VideoFpsNum.
            migrationBuilder.AddColumn<int>(
                name: "VideoFpsDen",
                table: "CoreInstanceDefaults",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Same empty-string default as VideoSampling, so an existing row reads "" until it is
            // set.
            migrationBuilder.AddColumn<string>(
                name: "VideoCodec",
                table: "CoreInstanceDefaults",
                type: "varchar(20)",
                maxLength: 20,
                nullable: false,
                defaultValue: "")
                .Annotation("MySql:CharSet", "utf8mb4");

            // Existing rows get 0, which readers cannot tell apart from a deliberately stored 0.
            migrationBuilder.AddColumn<int>(
                name: "VideoBitrateKbps",
                table: "CoreInstanceDefaults",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Last of the non-null integer defaults, also 0 for existing rows.
            migrationBuilder.AddColumn<int>(
                name: "VideoBitDepth",
                table: "CoreInstanceDefaults",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Unlike the CoreInstanceDefaults columns, the four PacketForwardingStream columns are
            // nullable with no default, so existing rows read NULL. The 1000-character limit caps
            // whatever JSON text is stored here.
            migrationBuilder.AddColumn<string>(
                name: "SendVideoFormatJson",
                table: "PacketForwardingStream",
                type: "varchar(1000)",
                maxLength: 1000,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            // Nullable, so NULL rather than "" marks a row with no send codec.
            migrationBuilder.AddColumn<string>(
                name: "SendVideoCodec",
                table: "PacketForwardingStream",
                type: "varchar(20)",
                maxLength: 20,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            // Receive-side counterpart of SendVideoFormatJson, with the same nullability and
            // 1000-character cap.
            migrationBuilder.AddColumn<string>(
                name: "ReceiveVideoFormatJson",
                table: "PacketForwardingStream",
                type: "varchar(1000)",
                maxLength: 1000,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            // Nullable like SendVideoCodec, so existing rows read NULL.
            migrationBuilder.AddColumn<string>(
                name: "ReceiveVideoCodec",
                table: "PacketForwardingStream",
                type: "varchar(20)",
                maxLength: 20,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            // The table is new, so its non-null columns need no defaults. Every insert must still
            // supply StreamName, Codec, Sampling, Colorimetry and SourceKind, because none of them
            // accepts NULL. The AtherInstanceAudioNetworkConfiguration table with its Id column
            // must already exist when Up runs, or the foreign key below fails.
            migrationBuilder.CreateTable(
                name: "VideoOutboundStream",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    SessionId = table.Column<long>(type: "bigint", nullable: false),
                    StreamName = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Codec = table.Column<string>(type: "varchar(20)", maxLength: 20, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Width = table.Column<int>(type: "int", nullable: false),
                    Height = table.Column<int>(type: "int", nullable: false),
                    FpsNum = table.Column<int>(type: "int", nullable: false),
                    FpsDen = table.Column<int>(type: "int", nullable: false),
                    Sampling = table.Column<string>(type: "varchar(20)", maxLength: 20, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    BitDepth = table.Column<int>(type: "int", nullable: false),
                    Colorimetry = table.Column<string>(type: "varchar(20)", maxLength: 20, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    BitrateKbps = table.Column<int>(type: "int", nullable: false),
                    Gop = table.Column<int>(type: "int", nullable: false),
                    PayloadType = table.Column<int>(type: "int", nullable: false),
                    Enabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    SourceKind = table.Column<string>(type: "varchar(20)", maxLength: 20, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    SourceSessionId = table.Column<long>(type: "bigint", nullable: false),
                    ProvisionedAt = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    // Id uses the IdentityColumn strategy, so MySQL assigns it on insert and the
                    // application reads it back.
                    table.PrimaryKey("PK_VideoOutboundStream", x => x.Id);
                    // The trailing ~ marks a name cut to MySQL's 64-character identifier limit, so
                    // anything that refers to this key must use the exact shortened name. Cascade
                    // means deleting a configuration row deletes its outbound streams, and through
                    // the destination key, their destinations.
                    table.ForeignKey(
                        name: "FK_VideoOutboundStream_AtherInstanceAudioNetworkConfiguration_A~",
                        column: x => x.AtherInstanceAudioNetworkConfigurationModelId,
                        principalTable: "AtherInstanceAudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // The unique index allows at most one outbound stream per SessionId within a
            // configuration. A second row with the same pair fails with a duplicate-key error,
            // while the same SessionId under another configuration is accepted.
            migrationBuilder.CreateIndex(
                name: "IX_VideoOutboundStream_AtherInstanceAudioNetworkConfigurationMo~",
                table: "VideoOutboundStream",
                columns: new[] { "AtherInstanceAudioNetworkConfigurationModelId", "SessionId" },
                unique: true);

            // Created after VideoOutboundStream because its foreign key references that table.
            // Each outbound stream can own any number of destination rows.
            migrationBuilder.CreateTable(
                name: "VideoOutboundDestination",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    VideoOutboundStreamModelId = table.Column<long>(type: "bigint", nullable: false),
                    IpAddress = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Port = table.Column<int>(type: "int", nullable: false),
                    InterfaceAddress = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    TransportProtocol = table.Column<string>(type: "varchar(20)", maxLength: 20, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    TcpRole = table.Column<string>(type: "varchar(20)", maxLength: 20, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    SrtSettingsJson = table.Column<string>(type: "varchar(2000)", maxLength: 2000, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    // Id is auto-assigned here as in the stream tables.
                    table.PrimaryKey("PK_VideoOutboundDestination", x => x.Id);
                    // Deleting an outbound stream removes all of its destinations, so no
                    // destination is left pointing at a missing stream.
                    table.ForeignKey(
                        name: "FK_VideoOutboundDestination_VideoOutboundStream_VideoOutboundSt~",
                        column: x => x.VideoOutboundStreamModelId,
                        principalTable: "VideoOutboundStream",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // This index is non-unique, unlike the stream indexes, so several destinations can
            // share one stream. It also serves the foreign key lookup used by the cascade.
            migrationBuilder.CreateIndex(
                name: "IX_VideoOutboundDestination_VideoOutboundStreamModelId",
                table: "VideoOutboundDestination",
                column: "VideoOutboundStreamModelId");

            // No table references VideoInboundStream, so the only creation order it needs is after
            // its parent configuration table. MulticastSenderIp is capped at 45 characters,
            // narrower than the 100-character address columns.
            migrationBuilder.CreateTable(
                name: "VideoInboundStream",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    SessionId = table.Column<long>(type: "bigint", nullable: false),
                    StreamName = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    RemoteAddress = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    RemoteAddressPort = table.Column<int>(type: "int", nullable: false),
                    MulticastSenderIp = table.Column<string>(type: "varchar(45)", maxLength: 45, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    DestinationInterfaceAddress = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Codec = table.Column<string>(type: "varchar(20)", maxLength: 20, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    TransportProtocol = table.Column<string>(type: "varchar(20)", maxLength: 20, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    TcpRole = table.Column<string>(type: "varchar(20)", maxLength: 20, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    SrtSettingsJson = table.Column<string>(type: "varchar(2000)", maxLength: 2000, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Width = table.Column<int>(type: "int", nullable: false),
                    Height = table.Column<int>(type: "int", nullable: false),
                    FpsNum = table.Column<int>(type: "int", nullable: false),
                    FpsDen = table.Column<int>(type: "int", nullable: false),
                    Sampling = table.Column<string>(type: "varchar(20)", maxLength: 20, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    BitDepth = table.Column<int>(type: "int", nullable: false),
                    Colorimetry = table.Column<string>(type: "varchar(20)", maxLength: 20, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    PayloadType = table.Column<int>(type: "int", nullable: false),
                    Enabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    ProvisionedAt = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    // Id is auto-assigned like the outbound stream key.
                    table.PrimaryKey("PK_VideoInboundStream", x => x.Id);
                    // Cascades from the configuration row in the same way as the outbound stream
                    // key, and its name is likewise shortened with ~.
                    table.ForeignKey(
                        name: "FK_VideoInboundStream_AtherInstanceAudioNetworkConfiguration_At~",
                        column: x => x.AtherInstanceAudioNetworkConfigurationModelId,
                        principalTable: "AtherInstanceAudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // This applies the same one-stream-per-SessionId rule as the outbound index. Because
            // each index covers only its own table, an inbound and an outbound stream may share a
            // SessionId under one configuration.
            migrationBuilder.CreateIndex(
                name: "IX_VideoInboundStream_AtherInstanceAudioNetworkConfigurationMod~",
                table: "VideoInboundStream",
                columns: new[] { "AtherInstanceAudioNetworkConfigurationModelId", "SessionId" },
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping a table also drops its indexes and foreign keys, so Down never removes them
            // one by one.
            migrationBuilder.DropTable(
                name: "VideoInboundStream");

            // VideoOutboundDestination must go before VideoOutboundStream, because its foreign key
            // still references that table.
            migrationBuilder.DropTable(
                name: "VideoOutboundDestination");

            // The parent table goes last of the three, once nothing refers to it.
            migrationBuilder.DropTable(
                name: "VideoOutboundStream");

            // Dropping these PacketForwardingStream columns discards their stored values. Running
            // Up again brings them back as NULL.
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

            // When Up runs again after Down, the CoreInstanceDefaults columns come back filled
            // with 0 or "" rather than their earlier values.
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

            // VideoWidth is dropped last, which completes the reversal of Up.
            migrationBuilder.DropColumn(
                name: "VideoWidth",
                table: "CoreInstanceDefaults");
        }
    }
}
