/*
 * Moves panel user records out of the WebPanelUser table into a new PanelUser table, and links
 * those users to audio network configurations through a new ConfigurationPanelUser table. It also
 * adds per-instance core secrets and panel auth key columns on AdminIdentity. Up runs in a fixed
 * order: it drops the old foreign keys, adds the new tables and columns, runs the dialect-specific
 * statements from PanelUsersToAdminSql, then drops the old table, indexes and columns. Last, it
 * adds indexes and foreign keys against the new tables.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    /// <inheritdoc />
    public partial class MovePanelUsersToAdmin : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // These three foreign keys point at WebPanelUser. They must go before that table is
            // dropped and before the referencing columns are removed or renamed further down.
            migrationBuilder.DropForeignKey(
                name: "FK_WebPanelRoleKeyTarget_WebPanelUser_WebPanelUserModelId",
                table: "WebPanelRoleKeyTarget");

            migrationBuilder.DropForeignKey(
                name: "FK_WebPanelUserCoreState_WebPanelUser_WebPanelUserId",
                table: "WebPanelUserCoreState");

            migrationBuilder.DropForeignKey(
                name: "FK_WebPanelUserRole_WebPanelUser_WebPanelUserId",
                table: "WebPanelUserRole");

            // The column is non-nullable, so SQL Server gives every existing row the default
            // value. The foreign key added at the end checks each row against PanelUser.Id, so
            // each row must hold a real PanelUser Id by then.
            migrationBuilder.AddColumn<Guid>(
                name: "PanelUserId",
                table: "WebPanelUserCoreState",
                type: "uniqueidentifier",
                nullable: false,
                defaultValue: new Guid("00000000-0000-0000-0000-000000000000"));

            // Nullable, so role key targets left without a panel user still pass the foreign key
            // added later.
            migrationBuilder.AddColumn<Guid>(
                name: "PanelUserId",
                table: "WebPanelRoleKeyTarget",
                type: "uniqueidentifier",
                nullable: true);

            // Existing AdminIdentity rows get 0 here, since the column allows no nulls.
            migrationBuilder.AddColumn<long>(
                name: "PanelAuthKeyCreatedUnixMs",
                table: "AdminIdentity",
                type: "bigint",
                nullable: false,
                defaultValue: 0L);

            migrationBuilder.AddColumn<string>(
                name: "PanelAuthKeyPem",
                table: "AdminIdentity",
                type: "nvarchar(4000)",
                maxLength: 4000,
                nullable: true);

            // Id is an identity column with seed 1 and increment 1. The unique indexes created
            // later allow at most one secret per AtherInstance and one row per CoreId.
            migrationBuilder.CreateTable(
                name: "PanelAuthCoreSecret",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AtherInstanceModelId = table.Column<long>(type: "bigint", nullable: false),
                    CoreId = table.Column<string>(type: "nvarchar(128)", maxLength: 128, nullable: false),
                    Secret = table.Column<string>(type: "nvarchar(500)", maxLength: 500, nullable: false),
                    CreatedUnixMs = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PanelAuthCoreSecret", x => x.Id);
                    // Deleting an AtherInstance row deletes its secret with it.
                    table.ForeignKey(
                        name: "FK_PanelAuthCoreSecret_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // PanelUser and PanelAuthCoreSecret take the columns that PanelUsersToAdminSql fills and
            // the model reads.
            migrationBuilder.CreateTable(
                name: "PanelUser",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    Username = table.Column<string>(type: "nvarchar(64)", maxLength: 64, nullable: false),
                    DisplayName = table.Column<string>(type: "nvarchar(128)", maxLength: 128, nullable: false),
                    Tags = table.Column<string>(type: "nvarchar(4000)", maxLength: 4000, nullable: true),
                    AuthSource = table.Column<int>(type: "int", nullable: false),
                    AllowEmptyPassword = table.Column<bool>(type: "bit", nullable: false),
                    PasswordHash = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    PasswordChangedAt = table.Column<long>(type: "bigint", nullable: true),
                    ResetCode = table.Column<string>(type: "nvarchar(500)", maxLength: 500, nullable: true),
                    NeedsSetup = table.Column<bool>(type: "bit", nullable: false),
                    CreatedAt = table.Column<long>(type: "bigint", nullable: false),
                    LastLoginAt = table.Column<long>(type: "bigint", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PanelUser", x => x.Id);
                });

            // Joins audio network configurations to panel users. The unique index created later on
            // the pair stops the same user being linked twice to one configuration.
            migrationBuilder.CreateTable(
                name: "ConfigurationPanelUser",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    PanelUserId = table.Column<Guid>(type: "uniqueidentifier", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ConfigurationPanelUser", x => x.Id);
                    // Restrict blocks deleting a configuration while link rows still point at it.
                    // Deleting a panel user removes its link rows through the cascade below.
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

            // The statements run after the new tables and columns exist, but while WebPanelUser
            // and the old columns are still present. Any statement that reads the old data would
            // fail if it ran after the drops below.
            foreach (var statement in ValbeLia.MigrationSql.PanelUsersToAdminSql.Up(ValbeLia.MigrationSql.SqlDialect.SqlServer))
            {
                migrationBuilder.Sql(statement);
            }

            // This is safe only because the foreign keys that referenced the table were dropped at
            // the start.
            migrationBuilder.DropTable(
                name: "WebPanelUser");

            // SQL Server will not drop a column that an index still covers. These two indexes must
            // therefore go before WebPanelUserId and WebPanelUserModelId are dropped.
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

            // Renaming keeps the stored values. The foreign key added at the end checks each of
            // them against ConfigurationPanelUser.Id, so they must match rows in that table by
            // then.
            migrationBuilder.RenameColumn(
                name: "WebPanelUserId",
                table: "WebPanelUserRole",
                newName: "ConfigurationPanelUserId");

            // Renamed so the index name follows the column and matches the new model.
            migrationBuilder.RenameIndex(
                name: "IX_WebPanelUserRole_WebPanelUserId_WebPanelRoleId",
                table: "WebPanelUserRole",
                newName: "IX_WebPanelUserRole_ConfigurationPanelUserId_WebPanelRoleId");

            // Unique, so a panel user can hold at most one core state row per AtherInstance.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelUserCoreState_PanelUserId_AtherInstanceModelId",
                table: "WebPanelUserCoreState",
                columns: new[] { "PanelUserId", "AtherInstanceModelId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRoleKeyTarget_PanelUserId",
                table: "WebPanelRoleKeyTarget",
                column: "PanelUserId");

            migrationBuilder.CreateIndex(
                name: "IX_ConfigurationPanelUser_AudioNetworkConfigurationModelId_PanelUserId",
                table: "ConfigurationPanelUser",
                columns: new[] { "AudioNetworkConfigurationModelId", "PanelUserId" },
                unique: true);

            // The composite index above leads with the configuration id, so it can't serve lookups
            // by PanelUserId alone. This index covers those lookups for the foreign key.
            migrationBuilder.CreateIndex(
                name: "IX_ConfigurationPanelUser_PanelUserId",
                table: "ConfigurationPanelUser",
                column: "PanelUserId");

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

            // Usernames must be unique. Migrated data with duplicate usernames would make this
            // index creation fail.
            migrationBuilder.CreateIndex(
                name: "IX_PanelUser_Username",
                table: "PanelUser",
                column: "Username",
                unique: true);

            // Adding these foreign keys checks the existing rows. Every non-null PanelUserId must
            // already match a PanelUser row.
            migrationBuilder.AddForeignKey(
                name: "FK_WebPanelRoleKeyTarget_PanelUser_PanelUserId",
                table: "WebPanelRoleKeyTarget",
                column: "PanelUserId",
                principalTable: "PanelUser",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // Cascade means deleting a PanelUser also removes its core state rows.
            migrationBuilder.AddForeignKey(
                name: "FK_WebPanelUserCoreState_PanelUser_PanelUserId",
                table: "WebPanelUserCoreState",
                column: "PanelUserId",
                principalTable: "PanelUser",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // This completes a cascade chain: deleting a PanelUser removes its
            // ConfigurationPanelUser rows, which in turn removes their WebPanelUserRole rows.
            migrationBuilder.AddForeignKey(
                name: "FK_WebPanelUserRole_ConfigurationPanelUser_ConfigurationPanelUserId",
                table: "WebPanelUserRole",
                column: "ConfigurationPanelUserId",
                principalTable: "ConfigurationPanelUser",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }
    }
}
