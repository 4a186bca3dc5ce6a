/*
 * Adds and removes the DuplexStream table through Entity Framework Core's MySQL migration builder.
 * Up creates the table with its columns, a primary key and a foreign key to
 * AtherInstanceAudioNetworkConfiguration. It then builds a unique index over the configuration id
 * and SessionId, a step that must come after the table exists because the index refers to it. Down
 * reverses Up by dropping the table, which removes its keys and index along with it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using MySqlConnector;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <inheritdoc />
    public partial class DuplexStreams : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Text columns carry the utf8mb4 character set, as does the table itself, and Id uses
            // MySQL's identity strategy so the server assigns each new row an increasing key.
            // MulticastSenderIp allows 45 characters, enough for the longest textual IPv6 address
            // form, and SendTransportProtocol is the only column that accepts null.
            migrationBuilder.CreateTable(
                name: "DuplexStream",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    StreamName = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    SessionId = table.Column<long>(type: "bigint", nullable: false),
                    SessionVersion = table.Column<long>(type: "bigint", nullable: false),
                    Codec = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    NumberOfChannels = table.Column<int>(type: "int", nullable: false),
                    SampleRate = table.Column<int>(type: "int", nullable: false),
                    PacketTimeMicroseconds = table.Column<int>(type: "int", nullable: false),
                    ReceiveAddress = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ReceiveInterfaceAddress = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ReceivePort = table.Column<int>(type: "int", nullable: false),
                    MulticastSenderIp = table.Column<string>(type: "varchar(45)", maxLength: 45, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    SendAddress = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    SendInterfaceAddress = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    SendPort = table.Column<int>(type: "int", nullable: false),
                    Enabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    ProvisionedAt = table.Column<long>(type: "bigint", nullable: false),
                    ClockReference = table.Column<int>(type: "int", nullable: false),
                    SendTransportProtocol = table.Column<string>(type: "varchar(20)", maxLength: 20, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DuplexStream", x => x.Id);
                    // With Cascade, deleting a configuration row also deletes every stream row
                    // that points at it. The trailing ~ marks a name shortened to stay within
                    // MySQL's 64-character identifier limit.
                    table.ForeignKey(
                        name: "FK_DuplexStream_AtherInstanceAudioNetworkConfiguration_AtherIns~",
                        column: x => x.AtherInstanceAudioNetworkConfigurationModelId,
                        principalTable: "AtherInstanceAudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // This makes SessionId unique only within one configuration. For example,
            // configuration 7 cannot hold two streams with session 100, while configuration 8 may
            // still use session 100.
            migrationBuilder.CreateIndex(
                name: "IX_DuplexStream_AtherInstanceAudioNetworkConfigurationModelId_S~",
                table: "DuplexStream",
                columns: new[] { "AtherInstanceAudioNetworkConfigurationModelId", "SessionId" },
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also removes its primary key, foreign key and unique index, so no
            // separate drop calls are needed.
            migrationBuilder.DropTable(
                name: "DuplexStream");
        }
    }
}
