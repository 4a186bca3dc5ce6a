/*
 * Reverses the MovePanelUsersToAdmin migration on SQL Server by rebuilding the per-configuration
 * WebPanelUser table and the columns that pointed at it, then removing PanelUser,
 * ConfigurationPanelUser, PanelAuthCoreSecret and the panel auth-key columns on AdminIdentity. The
 * order matters. Foreign keys into the new tables are dropped first, and the old columns and table
 * are added next. The PanelUsersToAdminSql.Down scripts then run while both the old and new
 * schemas exist. Only after that are the new tables, indexes and columns removed, and the old
 * indexes and foreign keys restored.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations.Builders;
using ValbeLia.Data;
using ValbeLia.MigrationSql;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    /// <inheritdoc />
    public partial class MovePanelUsersToAdmin : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // These three constraints go first because SQL Server will not drop PanelUser or
            // ConfigurationPanelUser while a foreign key still references them.
            migrationBuilder.DropForeignKey(
                name: "FK_WebPanelRoleKeyTarget_PanelUser_PanelUserId",
                table: "WebPanelRoleKeyTarget");

            migrationBuilder.DropForeignKey(
                name: "FK_WebPanelUserCoreState_PanelUser_PanelUserId",
                table: "WebPanelUserCoreState");

            migrationBuilder.DropForeignKey(
                name: "FK_WebPanelUserRole_ConfigurationPanelUser_ConfigurationPanelUserId",
                table: "WebPanelUserRole");

            // The column is non-null with a default, so every existing core-state row starts with
            // false.
            migrationBuilder.AddColumn<bool>(
                name: "PasswordIsReset",
                table: "WebPanelUserCoreState",
                type: "bit",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "ResetRequested",
                table: "WebPanelUserCoreState",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // Nullable with no default, so existing rows get null.
            migrationBuilder.AddColumn<string>(
                name: "ResetToken",
                table: "WebPanelUserCoreState",
                type: "nvarchar(64)",
                maxLength: 64,
                nullable: true);

            // Existing rows get 0 here. Because WebPanelUser's identity starts at 1, any row still
            // holding 0 when the foreign key further down is added makes that constraint fail. The
            // scripts therefore need to set a real id on each row.
            migrationBuilder.AddColumn<long>(
                name: "WebPanelUserId",
                table: "WebPanelUserCoreState",
                type: "bigint",
                nullable: false,
                defaultValue: 0L);

            // Nullable, so a role key target with no matching WebPanelUser can stay null and still
            // pass the foreign key added later.
            migrationBuilder.AddColumn<long>(
                name: "WebPanelUserModelId",
                table: "WebPanelRoleKeyTarget",
                type: "bigint",
                nullable: true);

            // The old table and columns are created before the scripts run so the scripts have
            // somewhere to write. WebPanelUser has the columns that PanelUsersToAdminSql.Down writes.
            migrationBuilder.CreateTable(
                name: "WebPanelUser",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: true),
                    UserId = table.Column<string>(type: "nvarchar(64)", maxLength: 64, nullable: false),
                    DisplayName = table.Column<string>(type: "nvarchar(128)", maxLength: 128, nullable: false),
                    CreatedAt = table.Column<long>(type: "bigint", nullable: false),
                    AllowEmptyPassword = table.Column<bool>(type: "bit", nullable: false),
                    AuthSource = table.Column<int>(type: "int", nullable: false),
                    Tags = table.Column<string>(type: "nvarchar(2000)", maxLength: 2000, nullable: true)
                },
                constraints: table =>
                {
                    // The identity seed and increment are both 1, so ids are 1, 2, 3 and onward,
                    // and 0 never names a real row.
                    table.PrimaryKey("PK_WebPanelUser", x => x.Id);
                    // No cascade from the instance configuration: SQL Server refuses a second
                    // cascading path to the role and core-state rows. An AudioNetworkConfiguration
                    // that still has panel users cannot be deleted.
                    table.ForeignKey(
                        name: "FK_WebPanelUser_AtherInstanceAudioNetworkConfiguration_AtherInstanceAudioNetworkConfigurationModelId",
                        column: x => x.AtherInstanceAudioNetworkConfigurationModelId,
                        principalTable: "AtherInstanceAudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.NoAction);
                    table.ForeignKey(
                        name: "FK_WebPanelUser_AudioNetworkConfiguration_AudioNetworkConfigurationModelId",
                        column: x => x.AudioNetworkConfigurationModelId,
                        principalTable: "AudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Each string yielded for the SqlServer dialect is issued as a separate SQL operation,
            // in the order yielded. They run before any PanelUser table or PanelUserId column is
            // dropped.
            foreach (var script in PanelUsersToAdminSql.Down(SqlDialect.SqlServer))
                migrationBuilder.Sql(script);

            // These tables are dropped only after the scripts have run, so their rows exist for
            // the whole script run.
            migrationBuilder.DropTable(
                name: "ConfigurationPanelUser");

            migrationBuilder.DropTable(
                name: "PanelAuthCoreSecret");

            migrationBuilder.DropTable(
                name: "PanelUser");

            // The index is dropped before the PanelUserId column below because SQL Server refuses
            // to drop a column that an index depends on.
            migrationBuilder.DropIndex(
                name: "IX_WebPanelUserCoreState_PanelUserId_AtherInstanceModelId",
                table: "WebPanelUserCoreState");

            migrationBuilder.DropIndex(
                name: "IX_WebPanelRoleKeyTarget_PanelUserId",
                table: "WebPanelRoleKeyTarget");

            migrationBuilder.DropColumn(
                name: "PanelUserId",
                table: "WebPanelUserCoreState");

            migrationBuilder.DropColumn(
                name: "PanelUserId",
                table: "WebPanelRoleKeyTarget");

            // Dropping these columns discards any panel auth key PEM and its creation time stored
            // on AdminIdentity.
            migrationBuilder.DropColumn(
                name: "PanelAuthKeyCreatedUnixMs",
                table: "AdminIdentity");

            migrationBuilder.DropColumn(
                name: "PanelAuthKeyPem",
                table: "AdminIdentity");

            // Renaming keeps the stored values. The foreign key added at the end checks existing
            // rows, so each value must by then be an Id in WebPanelUser.
            migrationBuilder.RenameColumn(
                name: "ConfigurationPanelUserId",
                table: "WebPanelUserRole",
                newName: "WebPanelUserId");

            migrationBuilder.RenameIndex(
                name: "IX_WebPanelUserRole_ConfigurationPanelUserId_WebPanelRoleId",
                table: "WebPanelUserRole",
                newName: "IX_WebPanelUserRole_WebPanelUserId_WebPanelRoleId");

            // Creation fails if two core-state rows share both values. For example, two rows with
            // WebPanelUserId 5 and the same AtherInstanceModelId would block it.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelUserCoreState_WebPanelUserId_AtherInstanceModelId",
                table: "WebPanelUserCoreState",
                columns: new[] { "WebPanelUserId", "AtherInstanceModelId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRoleKeyTarget_WebPanelUserModelId",
                table: "WebPanelRoleKeyTarget",
                column: "WebPanelUserModelId");

            migrationBuilder.CreateIndex(
                name: "IX_WebPanelUser_AtherInstanceAudioNetworkConfigurationModelId",
                table: "WebPanelUser",
                column: "AtherInstanceAudioNetworkConfigurationModelId");

            // A UserId is unique only within one configuration. "ops" may exist under
            // configuration 1 and under configuration 2, but not twice under configuration 1.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelUser_AudioNetworkConfigurationModelId_UserId",
                table: "WebPanelUser",
                columns: new[] { "AudioNetworkConfigurationModelId", "UserId" },
                unique: true);

            // With cascade, deleting a WebPanelUser removes its role key targets. Rows whose
            // WebPanelUserModelId is null are not tied to any user and are left alone.
            migrationBuilder.AddForeignKey(
                name: "FK_WebPanelRoleKeyTarget_WebPanelUser_WebPanelUserModelId",
                table: "WebPanelRoleKeyTarget",
                column: "WebPanelUserModelId",
                principalTable: "WebPanelUser",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // Deleting a WebPanelUser also deletes its core-state rows.
            migrationBuilder.AddForeignKey(
                name: "FK_WebPanelUserCoreState_WebPanelUser_WebPanelUserId",
                table: "WebPanelUserCoreState",
                column: "WebPanelUserId",
                principalTable: "WebPanelUser",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // Deleting a WebPanelUser also deletes its role links, completing the set of cascades
            // from WebPanelUser.
            migrationBuilder.AddForeignKey(
                name: "FK_WebPanelUserRole_WebPanelUser_WebPanelUserId",
                table: "WebPanelUserRole",
                column: "WebPanelUserId",
                principalTable: "WebPanelUser",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }
    }
}
