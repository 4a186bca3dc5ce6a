/*
 * Adds SQL Server tables for clusters, each owned by an audio network configuration, and a member
 * table that links each cluster to instances. Up creates the cluster table before the member
 * table, because the member table's foreign key points at it. Down drops them in the reverse
 * order.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    /// <inheritdoc />
    public partial class IntrameshClusters : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The cluster's label column is Name, as the model and the other providers have it.
            migrationBuilder.CreateTable(
                name: "IntrameshCluster",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_IntrameshCluster", x => x.Id);
                    // Deleting an AudioNetworkConfiguration row deletes its clusters, and through
                    // the member table's own cascade, their membership rows.
                    table.ForeignKey(
                        name: "FK_IntrameshCluster_AudioNetworkConfiguration_AudioNetworkConfigurationModelId",
                        column: x => x.AudioNetworkConfigurationModelId,
                        principalTable: "AudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Must follow the IntrameshCluster table, whose primary key the second foreign key
            // below references.
            migrationBuilder.CreateTable(
                name: "IntrameshClusterMember",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    IntrameshClusterModelId = table.Column<long>(type: "bigint", nullable: false),
                    AtherInstanceModelId = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_IntrameshClusterMember", x => x.Id);
                    // Deleting an AtherInstance removes only its membership rows; the clusters
                    // themselves stay.
                    table.ForeignKey(
                        name: "FK_IntrameshClusterMember_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_IntrameshClusterMember_IntrameshCluster_IntrameshClusterModelId",
                        column: x => x.IntrameshClusterModelId,
                        principalTable: "IntrameshCluster",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Supports lookups of clusters by configuration and the cascade delete from the
            // configuration table.
            migrationBuilder.CreateIndex(
                name: "IX_IntrameshCluster_AudioNetworkConfigurationModelId",
                table: "IntrameshCluster",
                column: "AudioNetworkConfigurationModelId");

            // The composite unique index below leads with the cluster id, so it cannot serve
            // searches by instance alone; this index covers those. No separate cluster-id index is
            // needed for the same reason.
            migrationBuilder.CreateIndex(
                name: "IX_IntrameshClusterMember_AtherInstanceModelId",
                table: "IntrameshClusterMember",
                column: "AtherInstanceModelId");

            // Rejects a second row for the same pair, so an instance appears at most once in a
            // given cluster. For example, a second insert of cluster 5 with instance 9 fails.
            migrationBuilder.CreateIndex(
                name: "IX_IntrameshClusterMember_IntrameshClusterModelId_AtherInstanceModelId",
                table: "IntrameshClusterMember",
                columns: new[] { "IntrameshClusterModelId", "AtherInstanceModelId" },
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Members go first; dropping IntrameshCluster while their foreign key still references
            // it would fail.
            migrationBuilder.DropTable(
                name: "IntrameshClusterMember");

            migrationBuilder.DropTable(
                name: "IntrameshCluster");
        }
    }
}
