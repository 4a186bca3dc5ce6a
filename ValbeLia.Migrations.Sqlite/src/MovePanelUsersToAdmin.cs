using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.MigrationSql;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261128172616_MovePanelUsersToAdmin")]
    public partial class MovePanelUsersToAdmin : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Panel users become one PanelUser per user name, linked to each configuration by
            // ConfigurationPanelUser; the new tables and columns exist before the SQL copies into
            // them.
            migrationBuilder.CreateTable(
                name: "PanelUser",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    Username = table.Column<string>(type: "TEXT", maxLength: 64, nullable: false),
                    DisplayName = table.Column<string>(type: "TEXT", maxLength: 128, nullable: false),
                    Tags = table.Column<string>(type: "TEXT", maxLength: 4000, nullable: true),
                    AuthSource = table.Column<int>(type: "INTEGER", nullable: false),
                    AllowEmptyPassword = table.Column<bool>(type: "INTEGER", nullable: false),
                    PasswordHash = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    PasswordChangedAt = table.Column<long>(type: "INTEGER", nullable: true),
                    ResetCode = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true),
                    NeedsSetup = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreatedAt = table.Column<long>(type: "INTEGER", nullable: false),
                    LastLoginAt = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PanelUser", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "ConfigurationPanelUser",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AudioNetworkConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    PanelUserId = table.Column<Guid>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ConfigurationPanelUser", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ConfigurationPanelUser_AudioNetworkConfiguration_AudioNetworkConfigurationModelId",
                        column: x => x.AudioNetworkConfigurationModelId,
                        principalTable: "AudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_ConfigurationPanelUser_PanelUser_PanelUserId",
                        column: x => x.PanelUserId,
                        principalTable: "PanelUser",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PanelAuthCoreSecret",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AtherInstanceModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    CoreId = table.Column<string>(type: "TEXT", maxLength: 128, nullable: false),
                    Secret = table.Column<string>(type: "TEXT", maxLength: 500, nullable: false),
                    CreatedUnixMs = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PanelAuthCoreSecret", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PanelAuthCoreSecret_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The column is required, so existing core-state rows take this default until the SQL
            // below sets their user. The foreign key to PanelUser is added only after that.
            migrationBuilder.AddColumn<Guid>(
                name: "PanelUserId",
                table: "WebPanelUserCoreState",
                type: "TEXT",
                nullable: false,
                defaultValue: new Guid("00000000-0000-0000-0000-000000000000"));

            // Nullable like the WebPanelUserModelId it replaces, since a key target need not name
            // a user.
            migrationBuilder.AddColumn<Guid>(
                name: "PanelUserId",
                table: "WebPanelRoleKeyTarget",
                type: "TEXT",
                nullable: true);

            // Existing admin identity rows start with 0 here and a null PanelAuthKeyPem.
            migrationBuilder.AddColumn<long>(
                name: "PanelAuthKeyCreatedUnixMs",
                table: "AdminIdentity",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0L);

            migrationBuilder.AddColumn<string>(
                name: "PanelAuthKeyPem",
                table: "AdminIdentity",
                type: "TEXT",
                maxLength: 4000,
                nullable: true);

            // The copy reads WebPanelUser and the old user columns, so it runs before they go.
            foreach (var statement in PanelUsersToAdminSql.Up(SqlDialect.Sqlite))
            {
                migrationBuilder.Sql(statement);
            }

            // From here on the steps remove what the SQL read. None of them may move above the
            // loop without losing the data it copies.
            migrationBuilder.DropForeignKey(
                name: "FK_WebPanelRoleKeyTarget_WebPanelUser_WebPanelUserModelId",
                table: "WebPanelRoleKeyTarget");

            migrationBuilder.DropForeignKey(
                name: "FK_WebPanelUserCoreState_WebPanelUser_WebPanelUserId",
                table: "WebPanelUserCoreState");

            migrationBuilder.DropForeignKey(
                name: "FK_WebPanelUserRole_WebPanelUser_WebPanelUserId",
                table: "WebPanelUserRole");

            // The old unique pair index must go before WebPanelUserId, the column it covers, is
            // dropped.
            migrationBuilder.DropIndex(
                name: "IX_WebPanelUserCoreState_WebPanelUserId_AtherInstanceModelId",
                table: "WebPanelUserCoreState");

            migrationBuilder.DropIndex(
                name: "IX_WebPanelRoleKeyTarget_WebPanelUserModelId",
                table: "WebPanelRoleKeyTarget");

            migrationBuilder.DropColumn(
                name: "PasswordIsReset",
                table: "WebPanelUserCoreState");

            migrationBuilder.DropColumn(
                name: "ResetRequested",
                table: "WebPanelUserCoreState");

            migrationBuilder.DropColumn(
                name: "ResetToken",
                table: "WebPanelUserCoreState");

            migrationBuilder.DropColumn(
                name: "WebPanelUserId",
                table: "WebPanelUserCoreState");

            migrationBuilder.DropColumn(
                name: "WebPanelUserModelId",
                table: "WebPanelRoleKeyTarget");

            // On SQLite each old user row kept its Id as its link Id, so the role rows already
            // point at their link and only the column is renamed.
            migrationBuilder.RenameColumn(
                name: "WebPanelUserId",
                table: "WebPanelUserRole",
                newName: "ConfigurationPanelUserId");

            // Only the name changes, and the index still keeps each link and role pair unique.
            migrationBuilder.RenameIndex(
                name: "IX_WebPanelUserRole_WebPanelUserId_WebPanelRoleId",
                table: "WebPanelUserRole",
                newName: "IX_WebPanelUserRole_ConfigurationPanelUserId_WebPanelRoleId");

            // This allows at most one core state per user and instance. If one user has several
            // old per-configuration rows on the same instance, this index fails unless the SQL
            // merged them.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelUserCoreState_PanelUserId_AtherInstanceModelId",
                table: "WebPanelUserCoreState",
                columns: new[] { "PanelUserId", "AtherInstanceModelId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRoleKeyTarget_PanelUserId",
                table: "WebPanelRoleKeyTarget",
                column: "PanelUserId");

            // A user is linked to a configuration at most once.
            migrationBuilder.CreateIndex(
                name: "IX_ConfigurationPanelUser_AudioNetworkConfigurationModelId_PanelUserId",
                table: "ConfigurationPanelUser",
                columns: new[] { "AudioNetworkConfigurationModelId", "PanelUserId" },
                unique: true);

            // The pair index above leads with the configuration, so lookups and cascades by user
            // alone need this one.
            migrationBuilder.CreateIndex(
                name: "IX_ConfigurationPanelUser_PanelUserId",
                table: "ConfigurationPanelUser",
                column: "PanelUserId");

            // One secret per instance, and with the next index, no core id is shared between two
            // secrets.
            migrationBuilder.CreateIndex(
                name: "IX_PanelAuthCoreSecret_AtherInstanceModelId",
                table: "PanelAuthCoreSecret",
                column: "AtherInstanceModelId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_PanelAuthCoreSecret_CoreId",
                table: "PanelAuthCoreSecret",
                column: "CoreId",
                unique: true);

            // There is one PanelUser per user name across all configurations. The SQL must have
            // merged same-named users by now, or this index fails to build.
            migrationBuilder.CreateIndex(
                name: "IX_PanelUser_Username",
                table: "PanelUser",
                column: "Username",
                unique: true);

            // Deleting a PanelUser removes its key targets, core states and configuration links,
            // and through the links its role rows. Restrict on the configuration side keeps a
            // configuration with linked users from being deleted.
            migrationBuilder.AddForeignKey(
                name: "FK_WebPanelRoleKeyTarget_PanelUser_PanelUserId",
                table: "WebPanelRoleKeyTarget",
                column: "PanelUserId",
                principalTable: "PanelUser",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_WebPanelUserCoreState_PanelUser_PanelUserId",
                table: "WebPanelUserCoreState",
                column: "PanelUserId",
                principalTable: "PanelUser",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_WebPanelUserRole_ConfigurationPanelUser_ConfigurationPanelUserId",
                table: "WebPanelUserRole",
                column: "ConfigurationPanelUserId",
                principalTable: "ConfigurationPanelUser",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // SQLite rebuilds the tables that still point at WebPanelUser only at the end of the
            // migration. With foreign keys on, dropping it would first delete its rows, and the
            // cascade would take the role and core state rows along.
            migrationBuilder.Sql("PRAGMA foreign_keys = 0", suppressTransaction: true);

            migrationBuilder.DropTable(
                name: "WebPanelUser");

            migrationBuilder.Sql("PRAGMA foreign_keys = 1", suppressTransaction: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // WebPanelUser and the old columns come back first, so the SQL can rebuild the users
            // from PanelUser before the new tables go.
            migrationBuilder.DropForeignKey(
                name: "FK_WebPanelRoleKeyTarget_PanelUser_PanelUserId",
                table: "WebPanelRoleKeyTarget");

            migrationBuilder.DropForeignKey(
                name: "FK_WebPanelUserCoreState_PanelUser_PanelUserId",
                table: "WebPanelUserCoreState");

            migrationBuilder.DropForeignKey(
                name: "FK_WebPanelUserRole_ConfigurationPanelUser_ConfigurationPanelUserId",
                table: "WebPanelUserRole");

            // The restored reset columns start as false and null for every row.
            migrationBuilder.AddColumn<bool>(
                name: "PasswordIsReset",
                table: "WebPanelUserCoreState",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "ResetRequested",
                table: "WebPanelUserCoreState",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<string>(
                name: "ResetToken",
                table: "WebPanelUserCoreState",
                type: "TEXT",
                maxLength: 64,
                nullable: true);

            // The column is required again, so rows hold 0 until the SQL points them at a rebuilt
            // user. Its foreign key is added only at the end.
            migrationBuilder.AddColumn<long>(
                name: "WebPanelUserId",
                table: "WebPanelUserCoreState",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0L);

            migrationBuilder.AddColumn<long>(
                name: "WebPanelUserModelId",
                table: "WebPanelRoleKeyTarget",
                type: "INTEGER",
                nullable: true);

            // The table comes back in its per-configuration shape, with no password, reset or
            // login columns. Those values exist only in PanelUser, which is dropped below. SQLite
            // does not enforce maxLength, so tags up to PanelUser's 4000 are kept as they are.
            migrationBuilder.CreateTable(
                name: "WebPanelUser",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AudioNetworkConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: true),
                    UserId = table.Column<string>(type: "TEXT", maxLength: 64, nullable: false),
                    DisplayName = table.Column<string>(type: "TEXT", maxLength: 128, nullable: false),
                    Tags = table.Column<string>(type: "TEXT", maxLength: 2000, nullable: true),
                    AuthSource = table.Column<int>(type: "INTEGER", nullable: false),
                    AllowEmptyPassword = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreatedAt = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelUser", x => x.Id);
                    table.ForeignKey(
                        name: "FK_WebPanelUser_AtherInstanceAudioNetworkConfiguration_AtherInstanceAudioNetworkConfigurationModelId",
                        column: x => x.AtherInstanceAudioNetworkConfigurationModelId,
                        principalTable: "AtherInstanceAudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_WebPanelUser_AudioNetworkConfiguration_AudioNetworkConfigurationModelId",
                        column: x => x.AudioNetworkConfigurationModelId,
                        principalTable: "AudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            foreach (var statement in PanelUsersToAdminSql.Down(SqlDialect.Sqlite))
            {
                migrationBuilder.Sql(statement);
            }

            // ConfigurationPanelUser goes before PanelUser, whose Id it references.
            migrationBuilder.DropTable(
                name: "ConfigurationPanelUser");

            migrationBuilder.DropTable(
                name: "PanelAuthCoreSecret");

            migrationBuilder.DropTable(
                name: "PanelUser");

            // The new indexes go before the PanelUserId columns they cover.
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

            migrationBuilder.DropColumn(
                name: "PanelAuthKeyCreatedUnixMs",
                table: "AdminIdentity");

            migrationBuilder.DropColumn(
                name: "PanelAuthKeyPem",
                table: "AdminIdentity");

            // Role rows keep their values, so they point at the right user only if the SQL gave
            // each rebuilt WebPanelUser the Id of its ConfigurationPanelUser link.
            migrationBuilder.RenameColumn(
                name: "ConfigurationPanelUserId",
                table: "WebPanelUserRole",
                newName: "WebPanelUserId");

            migrationBuilder.RenameIndex(
                name: "IX_WebPanelUserRole_ConfigurationPanelUserId_WebPanelRoleId",
                table: "WebPanelUserRole",
                newName: "IX_WebPanelUserRole_WebPanelUserId_WebPanelRoleId");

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

            // User names are unique within a configuration.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelUser_AudioNetworkConfigurationModelId_UserId",
                table: "WebPanelUser",
                columns: new[] { "AudioNetworkConfigurationModelId", "UserId" },
                unique: true);

            // The foreign keys come last, once the SQL has filled the restored columns.
            migrationBuilder.AddForeignKey(
                name: "FK_WebPanelRoleKeyTarget_WebPanelUser_WebPanelUserModelId",
                table: "WebPanelRoleKeyTarget",
                column: "WebPanelUserModelId",
                principalTable: "WebPanelUser",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_WebPanelUserCoreState_WebPanelUser_WebPanelUserId",
                table: "WebPanelUserCoreState",
                column: "WebPanelUserId",
                principalTable: "WebPanelUser",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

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
