/*
 * An EF Core migration that adds the DuplexStream table, where each row holds a stream's session
 * identifiers, audio format and separate receive and send endpoints, owned by a row of
 * AtherInstanceAudioNetworkConfiguration. Up creates the table with its foreign key and then a
 * unique index, and Down removes them by dropping the table. The principal table must already
 * exist when Up runs.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    public partial class DuplexStreams : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Every column is required except SendTransportProtocol. Inserts must supply values
            // for all the others, and Id is assigned by SQL Server as an identity starting at 1
            // and stepping by 1.
            migrationBuilder.CreateTable(
                name: "DuplexStream",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    StreamName = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    SessionId = table.Column<long>(type: "bigint", nullable: false),
                    SessionVersion = table.Column<long>(type: "bigint", nullable: false),
                    Codec = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    NumberOfChannels = table.Column<int>(type: "int", nullable: false),
                    SampleRate = table.Column<int>(type: "int", nullable: false),
                    PacketTimeMicroseconds = table.Column<int>(type: "int", nullable: false),
                    ReceiveAddress = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    ReceiveInterfaceAddress = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    ReceivePort = table.Column<int>(type: "int", nullable: false),
                    MulticastSenderIp = table.Column<string>(type: "nvarchar(45)", maxLength: 45, nullable: false),
                    SendAddress = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    SendInterfaceAddress = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    SendPort = table.Column<int>(type: "int", nullable: false),
                    Enabled = table.Column<bool>(type: "bit", nullable: false),
                    ProvisionedAt = table.Column<long>(type: "bigint", nullable: false),
                    ClockReference = table.Column<int>(type: "int", nullable: false),
                    SendTransportProtocol = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DuplexStream", x => x.Id);
                    // With cascade delete, removing a configuration row also deletes all of its
                    // DuplexStream rows, so deleting the parent fails on no stream reference.
                    table.ForeignKey(
                        name: "FK_DuplexStream_AtherInstanceAudioNetworkConfiguration_AtherInstanceAudioNetworkConfigurationModelId",
                        column: x => x.AtherInstanceAudioNetworkConfigurationModelId,
                        principalTable: "AtherInstanceAudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The unique pair lets a SessionId repeat across configurations but not within one.
            // For example, (7, 100) and (8, 100) can both exist, but a second (7, 100) is
            // rejected.
            migrationBuilder.CreateIndex(
                name: "IX_DuplexStream_AtherInstanceAudioNetworkConfigurationModelId_SessionId",
                table: "DuplexStream",
                columns: new[] { "AtherInstanceAudioNetworkConfigurationModelId", "SessionId" },
                unique: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also removes its index and foreign key, and every stored stream
            // row is lost.
            migrationBuilder.DropTable(
                name: "DuplexStream");
        }
    }
}
