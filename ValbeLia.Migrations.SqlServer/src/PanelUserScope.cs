/*
 * Adds scope columns for panel users and cluster membership as a reversible Entity Framework Core
 * migration. Up replaces the single unique pairing of configuration and panel user with two
 * filtered unique indexes, one per new scope column, and links the new columns to their parent
 * tables by foreign keys. Both directions run the statements from MigrationSql.PanelUserScopeSql
 * at a fixed point, so those statements can rely on the schema being in a known state when they
 * run.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    public partial class PanelUserScope : Migration
    {
        /// <summary>
        /// Steps run in order: drop the old index, add the columns, run the raw SQL, then create
        /// indexes and foreign keys. The raw statements therefore see the new nullable columns. The
        /// later index and constraint creation applies to whatever rows those statements left
        /// behind.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The old unique index has to go before rows can differ only by scope. With it in
            // place, a pair such as configuration 5 and panel user 7 could appear only once.
            migrationBuilder.DropIndex(name: "IX_ConfigurationPanelUser_AudioNetworkConfigurationModelId_PanelUserId", table: "ConfigurationPanelUser");
            // All four columns are nullable, so existing rows stay valid when the columns are
            // added and simply hold NULL.
            migrationBuilder.AddColumn<long>(name: "IntrameshClusterModelId", table: "WebPanelRole", type: "bigint", nullable: true);
            migrationBuilder.AddColumn<long>(name: "RedundancyClusterModelId", table: "IntrameshClusterMember", type: "bigint", nullable: true);
            migrationBuilder.AddColumn<long>(name: "AtherInstanceAudioNetworkConfigurationModelId", table: "ConfigurationPanelUser", type: "bigint", nullable: true);
            migrationBuilder.AddColumn<long>(name: "IntrameshClusterModelId", table: "ConfigurationPanelUser", type: "bigint", nullable: true);
            // Each returned statement is queued as its own operation, in enumeration order,
            // between the column additions and the index creation.
            foreach (var sql in MigrationSql.PanelUserScopeSql.Up())
                migrationBuilder.Sql(sql);
            migrationBuilder.CreateIndex(name: "IX_WebPanelRole_IntrameshClusterModelId", table: "WebPanelRole", column: "IntrameshClusterModelId");
            migrationBuilder.CreateIndex(name: "IX_IntrameshClusterMember_RedundancyClusterModelId", table: "IntrameshClusterMember", column: "RedundancyClusterModelId");
            migrationBuilder.CreateIndex(name: "IX_ConfigurationPanelUser_AtherInstanceAudioNetworkConfigurationModelId", table: "ConfigurationPanelUser", column: "AtherInstanceAudioNetworkConfigurationModelId");
            // The filter limits uniqueness to rows whose scope column is set. Rows (5, 7, instance
            // 3) and (5, 7, instance 4) may coexist, but a second (5, 7, instance 3) is rejected.
            // Rows where this column is NULL are not checked by this index.
            migrationBuilder.CreateIndex(name: "IX_ConfigurationPanelUser_AudioNetworkConfigurationModelId_PanelUserId_AtherInstanceAudioNetworkConfigurationModelId", table: "ConfigurationPanelUser", columns: new[] { "AudioNetworkConfigurationModelId", "PanelUserId", "AtherInstanceAudioNetworkConfigurationModelId" }, unique: true, filter: "[AtherInstanceAudioNetworkConfigurationModelId] IS NOT NULL");
            migrationBuilder.CreateIndex(name: "IX_ConfigurationPanelUser_AudioNetworkConfigurationModelId_PanelUserId_IntrameshClusterModelId", table: "ConfigurationPanelUser", columns: new[] { "AudioNetworkConfigurationModelId", "PanelUserId", "IntrameshClusterModelId" }, unique: true, filter: "[IntrameshClusterModelId] IS NOT NULL");
            migrationBuilder.CreateIndex(name: "IX_ConfigurationPanelUser_IntrameshClusterModelId", table: "ConfigurationPanelUser", column: "IntrameshClusterModelId");
            // Restrict means deleting a referenced parent row fails while any row here still
            // points to it.
            migrationBuilder.AddForeignKey(name: "FK_ConfigurationPanelUser_AtherInstanceAudioNetworkConfiguration_AtherInstanceAudioNetworkConfigurationModelId", table: "ConfigurationPanelUser", column: "AtherInstanceAudioNetworkConfigurationModelId", principalTable: "AtherInstanceAudioNetworkConfiguration", principalColumn: "Id", onDelete: ReferentialAction.Restrict);
            migrationBuilder.AddForeignKey(name: "FK_ConfigurationPanelUser_IntrameshCluster_IntrameshClusterModelId", table: "ConfigurationPanelUser", column: "IntrameshClusterModelId", principalTable: "IntrameshCluster", principalColumn: "Id", onDelete: ReferentialAction.Restrict);
            migrationBuilder.AddForeignKey(name: "FK_IntrameshClusterMember_RedundancyCluster_RedundancyClusterModelId", table: "IntrameshClusterMember", column: "RedundancyClusterModelId", principalTable: "RedundancyCluster", principalColumn: "Id", onDelete: ReferentialAction.Restrict);
            migrationBuilder.AddForeignKey(name: "FK_WebPanelRole_IntrameshCluster_IntrameshClusterModelId", table: "WebPanelRole", column: "IntrameshClusterModelId", principalTable: "IntrameshCluster", principalColumn: "Id", onDelete: ReferentialAction.Restrict);
        }

        /// <summary>
        /// Down's raw SQL runs first, while the added columns still exist and can be read or
        /// changed.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            foreach (var sql in MigrationSql.PanelUserScopeSql.Down())
                migrationBuilder.Sql(sql);
            // The foreign keys and indexes are dropped before their columns because SQL Server
            // will not drop a column that a constraint or index still references.
            migrationBuilder.DropForeignKey(name: "FK_ConfigurationPanelUser_AtherInstanceAudioNetworkConfiguration_AtherInstanceAudioNetworkConfigurationModelId", table: "ConfigurationPanelUser");
            migrationBuilder.DropForeignKey(name: "FK_ConfigurationPanelUser_IntrameshCluster_IntrameshClusterModelId", table: "ConfigurationPanelUser");
            migrationBuilder.DropForeignKey(name: "FK_IntrameshClusterMember_RedundancyCluster_RedundancyClusterModelId", table: "IntrameshClusterMember");
            migrationBuilder.DropForeignKey(name: "FK_WebPanelRole_IntrameshCluster_IntrameshClusterModelId", table: "WebPanelRole");
            migrationBuilder.DropIndex(name: "IX_WebPanelRole_IntrameshClusterModelId", table: "WebPanelRole");
            migrationBuilder.DropIndex(name: "IX_IntrameshClusterMember_RedundancyClusterModelId", table: "IntrameshClusterMember");
            migrationBuilder.DropIndex(name: "IX_ConfigurationPanelUser_AtherInstanceAudioNetworkConfigurationModelId", table: "ConfigurationPanelUser");
            migrationBuilder.DropIndex(name: "IX_ConfigurationPanelUser_AudioNetworkConfigurationModelId_PanelUserId_AtherInstanceAudioNetworkConfigurationModelId", table: "ConfigurationPanelUser");
            migrationBuilder.DropIndex(name: "IX_ConfigurationPanelUser_AudioNetworkConfigurationModelId_PanelUserId_IntrameshClusterModelId", table: "ConfigurationPanelUser");
            migrationBuilder.DropIndex(name: "IX_ConfigurationPanelUser_IntrameshClusterModelId", table: "ConfigurationPanelUser");
            migrationBuilder.DropColumn(name: "IntrameshClusterModelId", table: "WebPanelRole");
            migrationBuilder.DropColumn(name: "RedundancyClusterModelId", table: "IntrameshClusterMember");
            migrationBuilder.DropColumn(name: "AtherInstanceAudioNetworkConfigurationModelId", table: "ConfigurationPanelUser");
            migrationBuilder.DropColumn(name: "IntrameshClusterModelId", table: "ConfigurationPanelUser");
            // The original unique pair index is recreated last. Its creation fails if any
            // configuration and panel user pair still occurs more than once at this point.
            migrationBuilder.CreateIndex(name: "IX_ConfigurationPanelUser_AudioNetworkConfigurationModelId_PanelUserId", table: "ConfigurationPanelUser", columns: new[] { "AudioNetworkConfigurationModelId", "PanelUserId" }, unique: true);
        }
    }
}
