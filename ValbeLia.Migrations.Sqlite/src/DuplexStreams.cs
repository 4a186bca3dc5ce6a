/*
 * Creates the DuplexStream table for SQLite, where each row holds one stream's session, codec,
 * timing, receive and send endpoints, and belongs to one AtherInstanceAudioNetworkConfiguration
 * row. Up builds the table with its key and foreign key, then adds a unique index over the owning
 * configuration and SessionId. Down drops the table again, removing any stored streams. Booleans
 * and 64-bit values are stored as SQLite INTEGER, and the two nullable text columns are the only
 * optional fields.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    public partial class DuplexStreams : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The inverse of Down, as the migration's target model defines the table.
            migrationBuilder.CreateTable(
                name: "DuplexStream",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    StreamName = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    SessionId = table.Column<long>(type: "INTEGER", nullable: false),
                    SessionVersion = table.Column<long>(type: "INTEGER", nullable: false),
                    Codec = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    NumberOfChannels = table.Column<int>(type: "INTEGER", nullable: false),
                    SampleRate = table.Column<int>(type: "INTEGER", nullable: false),
                    PacketTimeMicroseconds = table.Column<int>(type: "INTEGER", nullable: false),
                    ReceiveAddress = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    ReceiveInterfaceAddress = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    ReceivePort = table.Column<int>(type: "INTEGER", nullable: false),
                    MulticastSenderIp = table.Column<string>(type: "TEXT", maxLength: 45, nullable: true),
                    SendAddress = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    SendInterfaceAddress = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    SendPort = table.Column<int>(type: "INTEGER", nullable: false),
                    Enabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    ProvisionedAt = table.Column<long>(type: "INTEGER", nullable: false),
                    ClockReference = table.Column<int>(type: "INTEGER", nullable: false),
                    SendTransportProtocol = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true)
                },
                constraints: table =>
                {
                    // Id is the primary key, and the Autoincrement annotation on it yields an
                    // INTEGER PRIMARY KEY AUTOINCREMENT column, so SQLite does not reuse ids of
                    // deleted rows.
                    table.PrimaryKey("PK_DuplexStream", x => x.Id);
                    // Cascade delete means removing a configuration row also removes every
                    // DuplexStream row that points to it, so no stream is left without an owner.
                    table.ForeignKey(
                        name: "FK_DuplexStream_AtherInstanceAudioNetworkConfiguration_AtherInstanceAudioNetworkConfigurationModelId",
                        column: x => x.AtherInstanceAudioNetworkConfigurationModelId,
                        principalTable: "AtherInstanceAudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The unique pair limits each configuration to one stream per SessionId. For example,
            // (1, 500) and (2, 500) can both exist, but a second (1, 500) is rejected. The index
            // must come after CreateTable because it names that table's columns.
            migrationBuilder.CreateIndex(
                name: "IX_DuplexStream_AtherInstanceAudioNetworkConfigurationModelId_SessionId",
                table: "DuplexStream",
                columns: new[] { "AtherInstanceAudioNetworkConfigurationModelId", "SessionId" },
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // In SQLite, DROP TABLE also removes the table's indexes, so the unique index needs no
            // separate drop.
            migrationBuilder.DropTable(
                name: "DuplexStream");
        }
    }
}
