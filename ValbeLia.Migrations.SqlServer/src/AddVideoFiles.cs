/*
 * Adds two SQL Server tables through an EF Core migration: VideoFile, whose rows each belong to a
 * row of AtherInstanceAudioNetworkConfiguration, and VideoFileDestination, whose rows each belong
 * to a VideoFile. Up creates the parent table before the child table and its index, because the
 * child's foreign key must point at a table that already exists. Down drops them in the opposite
 * order. Both foreign keys cascade, so deleting a configuration row removes its video files, and
 * that in turn removes their destinations.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261126093000_AddVideoFiles")]
    public partial class AddVideoFiles : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Id is an identity column with seed 1 and step 1, so SQL Server assigns the keys.
            // Every column is NOT NULL, and each string has a length cap: for example, a
            // StreamName longer than 100 characters cannot be stored.
            migrationBuilder.CreateTable(
                name: "VideoFile",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    SessionId = table.Column<long>(type: "bigint", nullable: false),
                    StreamName = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    FileName = table.Column<string>(type: "nvarchar(120)", maxLength: 120, nullable: false),
                    Repeat = table.Column<bool>(type: "bit", nullable: false),
                    AutoPlay = table.Column<bool>(type: "bit", nullable: false),
                    SendCodec = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: false),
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
                    ProvisionedAt = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key is on the identity Id only; the uniqueness rule for the
                    // business columns is the separate index below.
                    table.PrimaryKey("PK_VideoFile", x => x.Id);
                    // With Cascade, deleting the referenced configuration row also deletes every
                    // VideoFile row that points to it, instead of blocking the delete.
                    table.ForeignKey(
                        name: "FK_VideoFile_AtherInstanceAudioNetworkConfiguration_AtherInstanceAudioNetworkConfigurationModelId",
                        column: x => x.AtherInstanceAudioNetworkConfigurationModelId,
                        principalTable: "AtherInstanceAudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The unique index is on the pair, not on SessionId alone. Rows (5, 1) and (6, 1) may
            // both exist, but a second (5, 1) is rejected. Because the configuration id is the
            // leading column, this index can also serve lookups by that foreign key.
            migrationBuilder.CreateIndex(
                name: "IX_VideoFile_AtherInstanceAudioNetworkConfigurationModelId_SessionId",
                table: "VideoFile",
                columns: new[] { "AtherInstanceAudioNetworkConfigurationModelId", "SessionId" },
                unique: true);

            // This table must be created after VideoFile, since its foreign key names VideoFile as
            // the principal table.
            migrationBuilder.CreateTable(
                name: "VideoFileDestination",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    VideoFileModelId = table.Column<long>(type: "bigint", nullable: false),
                    IpAddress = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    Port = table.Column<int>(type: "int", nullable: false),
                    InterfaceAddress = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    TransportProtocol = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: false),
                    TcpRole = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: false),
                    SrtSettingsJson = table.Column<string>(type: "nvarchar(2000)", maxLength: 2000, nullable: false)
                },
                constraints: table =>
                {
                    // Id is again an identity key, so one video file can have any number of
                    // destination rows.
                    table.PrimaryKey("PK_VideoFileDestination", x => x.Id);
                    // Deleting a VideoFile row, directly or through the cascade above, removes all
                    // of its destinations.
                    table.ForeignKey(
                        name: "FK_VideoFileDestination_VideoFile_VideoFileModelId",
                        column: x => x.VideoFileModelId,
                        principalTable: "VideoFile",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // This index is non-unique, so several destinations may share one VideoFileModelId.
            migrationBuilder.CreateIndex(
                name: "IX_VideoFileDestination_VideoFileModelId",
                table: "VideoFileDestination",
                column: "VideoFileModelId");
        }

        /// <summary>
        /// Undoes Up and removes both tables together with their data.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The child table is dropped first, because its foreign key would block dropping
            // VideoFile.
            migrationBuilder.DropTable("VideoFileDestination");
            // Dropping this table also removes its unique index and its foreign key to the
            // configuration table.
            migrationBuilder.DropTable("VideoFile");
        }
    }
}
