using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;
using ValbeLia.MigrationSql;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <summary>
    /// The MySQL steps of the SQL Server migration of this name: panel users move from the
    /// per-configuration WebPanelUser rows to PanelUser, linked to configurations through
    /// ConfigurationPanelUser. PanelUser and PanelAuthCoreSecret take the columns that
    /// PanelUsersToAdminSql fills and the model reads.
    /// </summary>
    [DbContext(typeof(AppDbContext))]
    [Migration("20261128172640_MovePanelUsersToAdmin")]
    public partial class MovePanelUsersToAdmin : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // All keys into WebPanelUser are removed up front. Their columns are later dropped or
            // renamed, and WebPanelUser itself is dropped.
            migrationBuilder.DropForeignKey(
                name: "FK_WebPanelRoleKeyTarget_WebPanelUser_WebPanelUserModelId",
                table: "WebPanelRoleKeyTarget");

            migrationBuilder.DropForeignKey(
                name: "FK_WebPanelUserCoreState_WebPanelUser_WebPanelUserId",
                table: "WebPanelUserCoreState");

            migrationBuilder.DropForeignKey(
                name: "FK_WebPanelUserRole_WebPanelUser_WebPanelUserId",
                table: "WebPanelUserRole");

            // Non-nullable with a default so existing core-state rows can take the column. The
            // real values come from PanelUsersToAdminSql, and the foreign key to PanelUser is
            // added only after that.
            migrationBuilder.AddColumn<Guid>(
                name: "PanelUserId",
                table: "WebPanelUserCoreState",
                type: "char(36)",
                nullable: false,
                defaultValue: new Guid("00000000-0000-0000-0000-000000000000"),
                collation: "ascii_general_ci");

            // Nullable: key-target rows that the SQL step does not link to a user stay null.
            migrationBuilder.AddColumn<Guid>(
                name: "PanelUserId",
                table: "WebPanelRoleKeyTarget",
                type: "char(36)",
                nullable: true,
                collation: "ascii_general_ci");

            // Existing AdminIdentity rows take 0 here, as the column is non-nullable.
            migrationBuilder.AddColumn<long>(
                name: "PanelAuthKeyCreatedUnixMs",
                table: "AdminIdentity",
                type: "bigint",
                nullable: false,
                defaultValue: 0L);

            migrationBuilder.AddColumn<string>(
                name: "PanelAuthKeyPem",
                table: "AdminIdentity",
                type: "varchar(4000)",
                maxLength: 4000,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            // Cascades from AtherInstance. The unique indexes created further down allow one
            // secret per instance and make each CoreId unique across all rows.
            migrationBuilder.CreateTable(
                name: "PanelAuthCoreSecret",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AtherInstanceModelId = table.Column<long>(type: "bigint", nullable: false),
                    CoreId = table.Column<string>(type: "varchar(128)", maxLength: 128, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Secret = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    CreatedUnixMs = table.Column<long>(type: "bigint", nullable: false)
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
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Id is char(36) with ascii_general_ci. Every column that references it uses the same
            // type and collation, which MySQL requires for a foreign key between string columns.
            migrationBuilder.CreateTable(
                name: "PanelUser",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    Username = table.Column<string>(type: "varchar(64)", maxLength: 64, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    DisplayName = table.Column<string>(type: "varchar(128)", maxLength: 128, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Tags = table.Column<string>(type: "varchar(4000)", maxLength: 4000, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    AuthSource = table.Column<int>(type: "int", nullable: false),
                    AllowEmptyPassword = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    PasswordHash = table.Column<string>(type: "varchar(255)", maxLength: 255, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    PasswordChangedAt = table.Column<long>(type: "bigint", nullable: true),
                    ResetCode = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    NeedsSetup = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    CreatedAt = table.Column<long>(type: "bigint", nullable: false),
                    LastLoginAt = table.Column<long>(type: "bigint", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PanelUser", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Restrict means a configuration cannot be deleted while users are linked to it.
            // Cascade means deleting a PanelUser removes its links, and through the key added
            // last, the role rows on those links.
            migrationBuilder.CreateTable(
                name: "ConfigurationPanelUser",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    PanelUserId = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ConfigurationPanelUser", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ConfigurationPanelUser_AudioNetworkConfiguration_AudioNetwor~",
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
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Copies the users and repoints roles, core states and key targets while the old
            // WebPanelUser rows and columns still stand.
            foreach (var statement in PanelUsersToAdminSql.Up(SqlDialect.MySql))
            {
                // Runs after the new tables and columns exist and before anything old is dropped
                // or renamed. The SQL therefore still sees WebPanelUserRole's column under its old
                // name WebPanelUserId.
                migrationBuilder.Sql(statement);
            }

            // Dropped only after the copy; the keys that referenced it were removed at the start.
            migrationBuilder.DropTable(
                name: "WebPanelUser");

            // The old unique index goes before its WebPanelUserId column. A replacement on
            // PanelUserId is created below.
            migrationBuilder.DropIndex(
                name: "IX_WebPanelUserCoreState_WebPanelUserId_AtherInstanceModelId",
                table: "WebPanelUserCoreState");

            migrationBuilder.DropIndex(
                name: "IX_WebPanelRoleKeyTarget_WebPanelUserModelId",
                table: "WebPanelRoleKeyTarget");

            // Dropped after the SQL step, so those statements can still read these columns.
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

            // The rename keeps the values the SQL step left. The foreign key added last requires
            // each of them to be an existing ConfigurationPanelUser Id.
            migrationBuilder.RenameColumn(
                name: "WebPanelUserId",
                table: "WebPanelUserRole",
                newName: "ConfigurationPanelUserId");

            // Renamed to match the column so later migrations find it by the new name.
            migrationBuilder.RenameIndex(
                name: "IX_WebPanelUserRole_WebPanelUserId_WebPanelRoleId",
                table: "WebPanelUserRole",
                newName: "IX_WebPanelUserRole_ConfigurationPanelUserId_WebPanelRoleId");

            // One core state per panel user and instance. Creation fails if the copy produced two
            // rows for the same pair.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelUserCoreState_PanelUserId_AtherInstanceModelId",
                table: "WebPanelUserCoreState",
                columns: new[] { "PanelUserId", "AtherInstanceModelId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRoleKeyTarget_PanelUserId",
                table: "WebPanelRoleKeyTarget",
                column: "PanelUserId");

            // One link per configuration and user pair.
            migrationBuilder.CreateIndex(
                name: "IX_ConfigurationPanelUser_AudioNetworkConfigurationModelId_Pane~",
                table: "ConfigurationPanelUser",
                columns: new[] { "AudioNetworkConfigurationModelId", "PanelUserId" },
                unique: true);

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

            // Usernames must be unique across all panel users. WebPanelUser.UserId was only unique
            // within a configuration, so the copy must leave no two PanelUser rows with the same
            // name, or this fails.
            migrationBuilder.CreateIndex(
                name: "IX_PanelUser_Username",
                table: "PanelUser",
                column: "Username",
                unique: true);

            // Keys are added last, so MySQL checks the rows the SQL step already filled in. Any
            // value without a matching PanelUser row makes the ALTER fail.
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
                name: "FK_WebPanelUserRole_ConfigurationPanelUser_ConfigurationPanelUs~",
                table: "WebPanelUserRole",
                column: "ConfigurationPanelUserId",
                principalTable: "ConfigurationPanelUser",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The new keys go first so their tables can be dropped and WebPanelUserRole's column
            // renamed back.
            migrationBuilder.DropForeignKey(
                name: "FK_WebPanelRoleKeyTarget_PanelUser_PanelUserId",
                table: "WebPanelRoleKeyTarget");

            migrationBuilder.DropForeignKey(
                name: "FK_WebPanelUserCoreState_PanelUser_PanelUserId",
                table: "WebPanelUserCoreState");

            migrationBuilder.DropForeignKey(
                name: "FK_WebPanelUserRole_ConfigurationPanelUser_ConfigurationPanelUs~",
                table: "WebPanelUserRole");

            // Restored columns start at their defaults. Only what PanelUsersToAdminSql.Down writes
            // goes beyond that.
            migrationBuilder.AddColumn<bool>(
                name: "PasswordIsReset",
                table: "WebPanelUserCoreState",
                type: "tinyint(1)",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "ResetRequested",
                table: "WebPanelUserCoreState",
                type: "tinyint(1)",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<string>(
                name: "ResetToken",
                table: "WebPanelUserCoreState",
                type: "varchar(64)",
                maxLength: 64,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            // Non-nullable with 0 until the Down SQL fills it. Its key to WebPanelUser is added at
            // the very end.
            migrationBuilder.AddColumn<long>(
                name: "WebPanelUserId",
                table: "WebPanelUserCoreState",
                type: "bigint",
                nullable: false,
                defaultValue: 0L);

            migrationBuilder.AddColumn<long>(
                name: "WebPanelUserModelId",
                table: "WebPanelRoleKeyTarget",
                type: "bigint",
                nullable: true);

            // Recreated before the SQL step so it can be filled from PanelUser. Tags here holds
            // 2000 characters against 4000 in PanelUser, so longer tag strings do not fit back.
            migrationBuilder.CreateTable(
                name: "WebPanelUser",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: true),
                    UserId = table.Column<string>(type: "varchar(64)", maxLength: 64, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    DisplayName = table.Column<string>(type: "varchar(128)", maxLength: 128, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    CreatedAt = table.Column<long>(type: "bigint", nullable: false),
                    AllowEmptyPassword = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    AuthSource = table.Column<int>(type: "int", nullable: false),
                    Tags = table.Column<string>(type: "varchar(2000)", maxLength: 2000, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelUser", x => x.Id);
                    table.ForeignKey(
                        name: "FK_WebPanelUser_AtherInstanceAudioNetworkConfiguration_AtherIns~",
                        column: x => x.AtherInstanceAudioNetworkConfigurationModelId,
                        principalTable: "AtherInstanceAudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_WebPanelUser_AudioNetworkConfiguration_AudioNetworkConfigura~",
                        column: x => x.AudioNetworkConfigurationModelId,
                        principalTable: "AudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Runs while PanelUser, ConfigurationPanelUser and the new columns still stand, before
            // any of them is dropped.
            foreach (var statement in PanelUsersToAdminSql.Down(SqlDialect.MySql))
            {
                migrationBuilder.Sql(statement);
            }

            // Links go before PanelUser, because ConfigurationPanelUser holds a foreign key to it.
            migrationBuilder.DropTable(
                name: "ConfigurationPanelUser");

            migrationBuilder.DropTable(
                name: "PanelAuthCoreSecret");

            migrationBuilder.DropTable(
                name: "PanelUser");

            // Allowed now that the keys on these columns were dropped at the start of Down.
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

            // After this rename the values must be WebPanelUser Ids, or the key added at the end
            // fails.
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

            // Unique per configuration, so the Down SQL may write at most one row per user name in
            // each configuration.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelUser_AudioNetworkConfigurationModelId_UserId",
                table: "WebPanelUser",
                columns: new[] { "AudioNetworkConfigurationModelId", "UserId" },
                unique: true);

            // Added last, so MySQL checks the rows the Down SQL wrote against WebPanelUser.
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
