#nullable disable

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261115171013_RedundancyClusters")]
    public partial class RedundancyClusters : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Only AudioNetworkConfigurationModelId is a foreign key. The active, standby and
            // witness instance ids are plain bigint columns that the database neither checks nor
            // clears.
            migrationBuilder.CreateTable(
                name: "RedundancyCluster",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    Name = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ActiveInstanceId = table.Column<long>(type: "bigint", nullable: false),
                    StandbyInstanceId = table.Column<long>(type: "bigint", nullable: false),
                    WitnessInstanceId = table.Column<long>(type: "bigint", nullable: false),
                    VirtualIp = table.Column<string>(type: "varchar(64)", maxLength: 64, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    HoldMs = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RedundancyCluster", x => x.Id);
                    // The name ends in "~" because MySQL caps identifiers at 64 characters. Any
                    // later step that drops this key by name must use it exactly as written. With
                    // cascade, deleting an audio network configuration deletes its clusters.
                    table.ForeignKey(
                        name: "FK_RedundancyCluster_AudioNetworkConfiguration_AudioNetworkConf~",
                        column: x => x.AudioNetworkConfigurationModelId,
                        principalTable: "AudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // This index serves the foreign key above.
            migrationBuilder.CreateIndex(
                name: "IX_RedundancyCluster_AudioNetworkConfigurationModelId",
                table: "RedundancyCluster",
                column: "AudioNetworkConfigurationModelId");
        }

        // The same steps as the SQLite and SQL Server migrations of this name.
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table removes its foreign key and index with it.
            migrationBuilder.DropTable(
                name: "RedundancyCluster");
        }
    }
}
