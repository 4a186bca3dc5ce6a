/*
 * Adds two SQLite tables: IntrameshCluster rows, each owned by one AudioNetworkConfiguration row,
 * and IntrameshClusterMember rows, each linking one AtherInstance row to one cluster. Up creates
 * the parent table, then the member table that references it, then the indexes. Down drops the
 * tables in reverse order. Cascade deletes mean that removing a configuration also removes its
 * clusters and, through them, their memberships.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261115165705_IntrameshClusters")]
    public partial class IntrameshClusters : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The Autoincrement annotation makes SQLite use AUTOINCREMENT, so the ids of deleted
            // clusters are not handed out again. SQLite does not enforce the 200-character limit
            // on Name itself.
            migrationBuilder.CreateTable(
                name: "IntrameshCluster",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AudioNetworkConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_IntrameshCluster", x => x.Id);
                    table.ForeignKey(
                        name: "FK_IntrameshCluster_AudioNetworkConfiguration_AudioNetworkConfigurationModelId",
                        column: x => x.AudioNetworkConfigurationModelId,
                        principalTable: "AudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // This table must be created after IntrameshCluster, because its second foreign key
            // points at that table.
            migrationBuilder.CreateTable(
                name: "IntrameshClusterMember",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AtherInstanceModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    IntrameshClusterModelId = table.Column<long>(type: "INTEGER", nullable: false)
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
                    // Deleting a cluster, or deleting an AtherInstance, also removes the matching
                    // membership rows.
                    table.ForeignKey(
                        name: "FK_IntrameshClusterMember_IntrameshCluster_IntrameshClusterModelId",
                        column: x => x.IntrameshClusterModelId,
                        principalTable: "IntrameshCluster",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateIndex(
                name: "IX_IntrameshCluster_AudioNetworkConfigurationModelId",
                table: "IntrameshCluster",
                column: "AudioNetworkConfigurationModelId");

            // The composite unique index below leads with IntrameshClusterModelId, so it cannot
            // serve lookups by AtherInstanceModelId alone; this separate index covers those
            // lookups.
            migrationBuilder.CreateIndex(
                name: "IX_IntrameshClusterMember_AtherInstanceModelId",
                table: "IntrameshClusterMember",
                column: "AtherInstanceModelId");

            // A given instance can appear only once in a given cluster: inserting the pair
            // (cluster 5, instance 9) a second time fails. The same instance can still belong to
            // several different clusters.
            migrationBuilder.CreateIndex(
                name: "IX_IntrameshClusterMember_IntrameshClusterModelId_AtherInstanceModelId",
                table: "IntrameshClusterMember",
                columns: new[] { "IntrameshClusterModelId", "AtherInstanceModelId" },
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The member table is dropped first because it still references IntrameshCluster.
            migrationBuilder.DropTable(
                name: "IntrameshClusterMember");

            migrationBuilder.DropTable(
                name: "IntrameshCluster");
        }
    }
}
