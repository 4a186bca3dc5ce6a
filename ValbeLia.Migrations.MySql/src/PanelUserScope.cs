/*
 * Re-scopes panel users on a MySQL schema by adding four nullable cluster or instance reference
 * columns to three tables, then links them to their parent tables with indexes and restricting
 * foreign keys. Up builds the new columns first, swaps the unique index on ConfigurationPanelUser,
 * runs the statements from PanelUserScopeSql.Up, and only then adds the remaining indexes and
 * foreign keys. Down runs PanelUserScopeSql.Down first, then removes the same objects in roughly
 * reverse order. Names ending in a tilde are cut to MySQL's 64-character identifier limit, so
 * several of them differ only in their last few characters.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    public partial class PanelUserScope : Migration
    {
        /// <summary>
        /// Each statement here depends on the earlier ones, because MySQL refuses to index or
        /// reference a column that does not exist yet.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // All four new columns are nullable and have no default, so every existing row starts
            // with NULL in them and no backfill is needed for the schema change to succeed.
            migrationBuilder.AddColumn<long>(
                name: "IntrameshClusterModelId",
                table: "WebPanelRole",
                type: "bigint",
                nullable: true);

            migrationBuilder.AddColumn<long>(
                name: "RedundancyClusterModelId",
                table: "IntrameshClusterMember",
                type: "bigint",
                nullable: true);

            migrationBuilder.AddColumn<long>(
                name: "AtherInstanceAudioNetworkConfigurationModelId",
                table: "ConfigurationPanelUser",
                type: "bigint",
                nullable: true);

            migrationBuilder.AddColumn<long>(
                name: "IntrameshClusterModelId",
                table: "ConfigurationPanelUser",
                type: "bigint",
                nullable: true);

            // The new unique index gets the "~1" suffix because its truncated name would otherwise
            // clash with the existing one. It is created before the old index is dropped, so the
            // leading columns are always covered by some index. Since MySQL lets a unique index
            // hold any number of NULLs, two rows (5, 7, NULL) do not conflict, while the old
            // two-column index rejected a second (5, 7).
            migrationBuilder.CreateIndex(
                name: "IX_ConfigurationPanelUser_AudioNetworkConfigurationModelId_Pan~1",
                table: "ConfigurationPanelUser",
                columns: new[] { "AudioNetworkConfigurationModelId", "PanelUserId", "IntrameshClusterModelId" },
                unique: true);

            // The old index has to be dropped here, because its name is reused further down for a
            // different column set, and index names must be unique within a table.
            migrationBuilder.DropIndex(
                name: "IX_ConfigurationPanelUser_AudioNetworkConfigurationModelId_Pane~",
                table: "ConfigurationPanelUser");

            // Each statement returned is executed in the order it is yielded. This happens after
            // the old unique index is gone and before the new foreign keys exist.
            foreach (var sql in ValbeLia.MigrationSql.PanelUserScopeSql.Up())
                migrationBuilder.Sql(sql);

            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRole_IntrameshClusterModelId",
                table: "WebPanelRole",
                column: "IntrameshClusterModelId");

            migrationBuilder.CreateIndex(
                name: "IX_IntrameshClusterMember_RedundancyClusterModelId",
                table: "IntrameshClusterMember",
                column: "RedundancyClusterModelId");

            migrationBuilder.CreateIndex(
                name: "IX_ConfigurationPanelUser_AtherInstanceAudioNetworkConfiguratio~",
                table: "ConfigurationPanelUser",
                column: "AtherInstanceAudioNetworkConfigurationModelId");

            // This reuses the freed name for a second unique key that scopes the pair by instance
            // instead of by cluster.
            migrationBuilder.CreateIndex(
                name: "IX_ConfigurationPanelUser_AudioNetworkConfigurationModelId_Pane~",
                table: "ConfigurationPanelUser",
                columns: new[] { "AudioNetworkConfigurationModelId", "PanelUserId", "AtherInstanceAudioNetworkConfigurationModelId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_ConfigurationPanelUser_IntrameshClusterModelId",
                table: "ConfigurationPanelUser",
                column: "IntrameshClusterModelId");

            // With Restrict, deleting a referenced parent row fails as long as any row here still
            // points at it. The new columns are not set to NULL and the child rows are not
            // deleted.
            migrationBuilder.AddForeignKey(
                name: "FK_ConfigurationPanelUser_AtherInstanceAudioNetworkConfiguratio~",
                table: "ConfigurationPanelUser",
                column: "AtherInstanceAudioNetworkConfigurationModelId",
                principalTable: "AtherInstanceAudioNetworkConfiguration",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_ConfigurationPanelUser_IntrameshCluster_IntrameshClusterMode~",
                table: "ConfigurationPanelUser",
                column: "IntrameshClusterModelId",
                principalTable: "IntrameshCluster",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_IntrameshClusterMember_RedundancyCluster_RedundancyClusterMo~",
                table: "IntrameshClusterMember",
                column: "RedundancyClusterModelId",
                principalTable: "RedundancyCluster",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_WebPanelRole_IntrameshCluster_IntrameshClusterModelId",
                table: "WebPanelRole",
                column: "IntrameshClusterModelId",
                principalTable: "IntrameshCluster",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        /// <summary>
        /// The custom SQL runs first, while every added column, index and foreign key is still in
        /// place.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            foreach (var sql in ValbeLia.MigrationSql.PanelUserScopeSql.Down())
                migrationBuilder.Sql(sql);

            // The foreign keys are removed before their indexes and columns, because MySQL will
            // not drop an index that a foreign key still uses.
            migrationBuilder.DropForeignKey(
                name: "FK_ConfigurationPanelUser_AtherInstanceAudioNetworkConfiguratio~",
                table: "ConfigurationPanelUser");

            migrationBuilder.DropForeignKey(
                name: "FK_ConfigurationPanelUser_IntrameshCluster_IntrameshClusterMode~",
                table: "ConfigurationPanelUser");

            migrationBuilder.DropForeignKey(
                name: "FK_IntrameshClusterMember_RedundancyCluster_RedundancyClusterMo~",
                table: "IntrameshClusterMember");

            migrationBuilder.DropForeignKey(
                name: "FK_WebPanelRole_IntrameshCluster_IntrameshClusterModelId",
                table: "WebPanelRole");

            migrationBuilder.DropIndex(
                name: "IX_WebPanelRole_IntrameshClusterModelId",
                table: "WebPanelRole");

            migrationBuilder.DropIndex(
                name: "IX_IntrameshClusterMember_RedundancyClusterModelId",
                table: "IntrameshClusterMember");

            migrationBuilder.DropIndex(
                name: "IX_ConfigurationPanelUser_AtherInstanceAudioNetworkConfiguratio~",
                table: "ConfigurationPanelUser");

            migrationBuilder.DropIndex(
                name: "IX_ConfigurationPanelUser_AudioNetworkConfigurationModelId_Pane~",
                table: "ConfigurationPanelUser");

            // This recreates the original two-column unique index. It fails if any rows now share
            // an (AudioNetworkConfigurationModelId, PanelUserId) pair. It is built before the "~1"
            // index is dropped, which mirrors the order used in Up.
            migrationBuilder.CreateIndex(
                name: "IX_ConfigurationPanelUser_AudioNetworkConfigurationModelId_Pane~",
                table: "ConfigurationPanelUser",
                columns: new[] { "AudioNetworkConfigurationModelId", "PanelUserId" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_ConfigurationPanelUser_AudioNetworkConfigurationModelId_Pan~1",
                table: "ConfigurationPanelUser");

            migrationBuilder.DropIndex(
                name: "IX_ConfigurationPanelUser_IntrameshClusterModelId",
                table: "ConfigurationPanelUser");

            // The columns go last, after every index and key that referred to them has been
            // removed. Their values are lost.
            migrationBuilder.DropColumn(
                name: "IntrameshClusterModelId",
                table: "WebPanelRole");

            migrationBuilder.DropColumn(
                name: "RedundancyClusterModelId",
                table: "IntrameshClusterMember");

            migrationBuilder.DropColumn(
                name: "AtherInstanceAudioNetworkConfigurationModelId",
                table: "ConfigurationPanelUser");

            migrationBuilder.DropColumn(
                name: "IntrameshClusterModelId",
                table: "ConfigurationPanelUser");
        }
    }
}
