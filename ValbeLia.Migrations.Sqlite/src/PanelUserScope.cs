/*
 * Lets panel-user assignments, web panel roles and cluster members point at a row in another
 * table, and reverses that change in SQLite. Up drops the two-column uniqueness on
 * ConfigurationPanelUser and adds four nullable long columns. It then runs the raw statements from
 * PanelUserScopeSql.Up, and only after that builds indexes and Restrict foreign keys on the new
 * columns. Down runs PanelUserScopeSql.Down first, removes keys, indexes and columns in that
 * order, and finally restores the two-column unique index.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.MigrationSql;

#nullable disable

namespace ValbeLia.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261203072315_PanelUserScope")]
    public partial class PanelUserScope : Migration
    {
        /// <summary>
        /// The order of steps matters: the old constraint is removed, columns are added, custom SQL
        /// runs, and only then are indexes and keys created over the new columns.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The old unique index is removed first, so the custom SQL later in Up is not held to
            // one row per configuration and panel-user pair.
            migrationBuilder.DropIndex(
                name: "IX_ConfigurationPanelUser_AudioNetworkConfigurationModelId_PanelUserId",
                table: "ConfigurationPanelUser");

            // The new columns are nullable with no default, so every existing row gets NULL and
            // the column can be added to a table that already holds data.
            migrationBuilder.AddColumn<long>(
                name: "IntrameshClusterModelId",
                table: "WebPanelRole",
                type: "INTEGER",
                nullable: true);

            // This column goes on IntrameshClusterMember, not ConfigurationPanelUser, and is tied
            // to RedundancyCluster further down.
            migrationBuilder.AddColumn<long>(
                name: "RedundancyClusterModelId",
                table: "IntrameshClusterMember",
                type: "INTEGER",
                nullable: true);

            migrationBuilder.AddColumn<long>(
                name: "AtherInstanceAudioNetworkConfigurationModelId",
                table: "ConfigurationPanelUser",
                type: "INTEGER",
                nullable: true);

            migrationBuilder.AddColumn<long>(
                name: "IntrameshClusterModelId",
                table: "ConfigurationPanelUser",
                type: "INTEGER",
                nullable: true);

            // Each string from PanelUserScopeSql.Up runs in sequence after the columns exist and
            // before indexes and keys are built. The statements can therefore use the new columns,
            // and any rows they leave must satisfy the unique indexes created below.
            foreach (var sql in PanelUserScopeSql.Up()) migrationBuilder.Sql(sql);

            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRole_IntrameshClusterModelId",
                table: "WebPanelRole",
                column: "IntrameshClusterModelId");

            migrationBuilder.CreateIndex(
                name: "IX_IntrameshClusterMember_RedundancyClusterModelId",
                table: "IntrameshClusterMember",
                column: "RedundancyClusterModelId");

            migrationBuilder.CreateIndex(
                name: "IX_ConfigurationPanelUser_AtherInstanceAudioNetworkConfigurationModelId",
                table: "ConfigurationPanelUser",
                column: "AtherInstanceAudioNetworkConfigurationModelId");

            // Uniqueness now spans three columns. SQLite treats NULLs as distinct in unique
            // indexes, so two rows with configuration 5, panel user 7 and a NULL third column do
            // not conflict. Two rows with configuration 5, panel user 7 and third column 3 do
            // conflict.
            migrationBuilder.CreateIndex(
                name: "IX_ConfigurationPanelUser_AudioNetworkConfigurationModelId_PanelUserId_AtherInstanceAudioNetworkConfigurationModelId",
                table: "ConfigurationPanelUser",
                columns: new[] { "AudioNetworkConfigurationModelId", "PanelUserId", "AtherInstanceAudioNetworkConfigurationModelId" },
                unique: true);

            // The same rule applies here, scoped by the cluster column instead. Each row is
            // checked against both three-column indexes separately.
            migrationBuilder.CreateIndex(
                name: "IX_ConfigurationPanelUser_AudioNetworkConfigurationModelId_PanelUserId_IntrameshClusterModelId",
                table: "ConfigurationPanelUser",
                columns: new[] { "AudioNetworkConfigurationModelId", "PanelUserId", "IntrameshClusterModelId" },
                unique: true);

            // These single-column indexes back lookups through the foreign keys added below.
            migrationBuilder.CreateIndex(
                name: "IX_ConfigurationPanelUser_IntrameshClusterModelId",
                table: "ConfigurationPanelUser",
                column: "IntrameshClusterModelId");

            // With Restrict, deleting a referenced row fails while any row still points at it.
            // NULL values in the column are not checked.
            migrationBuilder.AddForeignKey(
                name: "FK_ConfigurationPanelUser_AtherInstanceAudioNetworkConfiguration_AtherInstanceAudioNetworkConfigurationModelId",
                table: "ConfigurationPanelUser",
                column: "AtherInstanceAudioNetworkConfigurationModelId",
                principalTable: "AtherInstanceAudioNetworkConfiguration",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_ConfigurationPanelUser_IntrameshCluster_IntrameshClusterModelId",
                table: "ConfigurationPanelUser",
                column: "IntrameshClusterModelId",
                principalTable: "IntrameshCluster",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_IntrameshClusterMember_RedundancyCluster_RedundancyClusterModelId",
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
        /// Down mirrors Up in reverse.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The Down statements run first, while the added columns, indexes and keys still
            // exist, so they can still read the values that are about to be dropped.
            foreach (var sql in PanelUserScopeSql.Down()) migrationBuilder.Sql(sql);

            // Foreign keys are dropped before the indexes and columns they rely on.
            migrationBuilder.DropForeignKey(
                name: "FK_ConfigurationPanelUser_AtherInstanceAudioNetworkConfiguration_AtherInstanceAudioNetworkConfigurationModelId",
                table: "ConfigurationPanelUser");

            migrationBuilder.DropForeignKey(
                name: "FK_ConfigurationPanelUser_IntrameshCluster_IntrameshClusterModelId",
                table: "ConfigurationPanelUser");

            migrationBuilder.DropForeignKey(
                name: "FK_IntrameshClusterMember_RedundancyCluster_RedundancyClusterModelId",
                table: "IntrameshClusterMember");

            migrationBuilder.DropForeignKey(
                name: "FK_WebPanelRole_IntrameshCluster_IntrameshClusterModelId",
                table: "WebPanelRole");

            // Each index created in Up is dropped here by the same name, before its column goes.
            migrationBuilder.DropIndex(
                name: "IX_WebPanelRole_IntrameshClusterModelId",
                table: "WebPanelRole");

            migrationBuilder.DropIndex(
                name: "IX_IntrameshClusterMember_RedundancyClusterModelId",
                table: "IntrameshClusterMember");

            migrationBuilder.DropIndex(
                name: "IX_ConfigurationPanelUser_AtherInstanceAudioNetworkConfigurationModelId",
                table: "ConfigurationPanelUser");

            migrationBuilder.DropIndex(
                name: "IX_ConfigurationPanelUser_AudioNetworkConfigurationModelId_PanelUserId_AtherInstanceAudioNetworkConfigurationModelId",
                table: "ConfigurationPanelUser");

            migrationBuilder.DropIndex(
                name: "IX_ConfigurationPanelUser_AudioNetworkConfigurationModelId_PanelUserId_IntrameshClusterModelId",
                table: "ConfigurationPanelUser");

            migrationBuilder.DropIndex(
                name: "IX_ConfigurationPanelUser_IntrameshClusterModelId",
                table: "ConfigurationPanelUser");

            // Dropping these columns discards any values still stored in them.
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

            // This index is recreated last, after the added columns are gone. Creation fails if
            // any two remaining rows share the same configuration and panel-user pair.
            migrationBuilder.CreateIndex(
                name: "IX_ConfigurationPanelUser_AudioNetworkConfigurationModelId_PanelUserId",
                table: "ConfigurationPanelUser",
                columns: new[] { "AudioNetworkConfigurationModelId", "PanelUserId" },
                unique: true);
        }
    }
}
