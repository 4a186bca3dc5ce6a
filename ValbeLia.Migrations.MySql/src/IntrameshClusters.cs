#nullable disable

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261115165719_IntrameshClusters")]
    public partial class IntrameshClusters : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Deleting an AudioNetworkConfiguration cascades to its clusters and, through the
            // member table, to their memberships.
            migrationBuilder.CreateTable(
                name: "IntrameshCluster",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    Name = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_IntrameshCluster", x => x.Id);
                    // The name ends in "~" because it is shortened to fit MySQL's 64-character
                    // identifier limit; later migrations must use this exact text to drop or
                    // rename it.
                    table.ForeignKey(
                        name: "FK_IntrameshCluster_AudioNetworkConfiguration_AudioNetworkConfi~",
                        column: x => x.AudioNetworkConfigurationModelId,
                        principalTable: "AudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.CreateIndex(
                name: "IX_IntrameshCluster_AudioNetworkConfigurationModelId",
                table: "IntrameshCluster",
                column: "AudioNetworkConfigurationModelId");

            // Join table between clusters and AtherInstance rows; both keys cascade, so removing
            // either side removes the membership row.
            migrationBuilder.CreateTable(
                name: "IntrameshClusterMember",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    IntrameshClusterModelId = table.Column<long>(type: "bigint", nullable: false),
                    AtherInstanceModelId = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_IntrameshClusterMember", x => x.Id);
                    table.ForeignKey(
                        name: "FK_IntrameshClusterMember_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_IntrameshClusterMember_IntrameshCluster_IntrameshClusterMode~",
                        column: x => x.IntrameshClusterModelId,
                        principalTable: "IntrameshCluster",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Needed apart from the unique index below, which leads with the cluster id and so
            // cannot serve lookups by instance alone.
            migrationBuilder.CreateIndex(
                name: "IX_IntrameshClusterMember_AtherInstanceModelId",
                table: "IntrameshClusterMember",
                column: "AtherInstanceModelId");

            // An instance can join a given cluster at most once, yet may sit in several clusters;
            // this index also covers lookups by cluster id.
            migrationBuilder.CreateIndex(
                name: "IX_IntrameshClusterMember_IntrameshClusterModelId_AtherInstance~",
                table: "IntrameshClusterMember",
                columns: new[] { "IntrameshClusterModelId", "AtherInstanceModelId" },
                unique: true);
        }

        // The same steps as the SQLite and SQL Server migrations of this name.
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Members go first because they reference IntrameshCluster; the reverse order would
            // fail on the foreign key.
            migrationBuilder.DropTable(
                name: "IntrameshClusterMember");

            migrationBuilder.DropTable(
                name: "IntrameshCluster");
        }
    }
}
