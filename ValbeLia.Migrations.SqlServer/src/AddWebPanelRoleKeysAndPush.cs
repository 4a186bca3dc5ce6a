/*
 * An Entity Framework Core migration for SQL Server that adds three columns to existing web-panel
 * tables and creates a three-level tree of role pages, role keys and key targets. Up creates each
 * parent table before its children so every foreign key finds its principal table:
 * WebPanelRolePage points at WebPanelRole, WebPanelRoleKey points at both the page and the role,
 * and WebPanelRoleKeyTarget points at the key plus three optional target tables. Down undoes the
 * steps in reverse dependency order, removing the new foreign key first, the child tables before
 * their parents, and the index before its column.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    /// <inheritdoc />
    public partial class AddWebPanelRoleKeysAndPush : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing InstanceWebPanel rows keep NULL and need no backfill; values
            // are capped at 1000 characters.
            migrationBuilder.AddColumn<string>(
                name: "AllowedKeyTargetTypes",
                table: "InstanceWebPanel",
                type: "nvarchar(1000)",
                maxLength: 1000,
                nullable: true);

            // Nullable, so every existing user starts unlinked; the foreign key on this column is
            // only added as the last step of Up, after its index.
            migrationBuilder.AddColumn<long>(
                name: "AtherInstanceAudioNetworkConfigurationModelId",
                table: "WebPanelUser",
                type: "bigint",
                nullable: true);

            // The column is NOT NULL, so the default of false is what fills existing rows; SQL
            // Server rejects a NOT NULL column without a default on a table that already has rows.
            migrationBuilder.AddColumn<bool>(
                name: "IsDefault",
                table: "WebPanelUserRole",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // Index for the new user column, created ahead of the foreign key that uses it at the
            // end of Up.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelUser_AtherInstanceAudioNetworkConfigurationModelId",
                table: "WebPanelUser",
                column: "AtherInstanceAudioNetworkConfigurationModelId");

            // Id is an identity column starting at 1 and stepping by 1; deleting a role cascades
            // to its pages.
            migrationBuilder.CreateTable(
                name: "WebPanelRolePage",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    WebPanelRoleId = table.Column<long>(type: "bigint", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    Position = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelRolePage", x => x.Id);
                    table.ForeignKey(
                        name: "FK_WebPanelRolePage_WebPanelRole_WebPanelRoleId",
                        column: x => x.WebPanelRoleId,
                        principalTable: "WebPanelRole",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Not unique, so two pages of one role may share a Position; it serves lookups of a
            // role's pages in position order.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRolePage_WebPanelRoleId_Position",
                table: "WebPanelRolePage",
                columns: new[] { "WebPanelRoleId", "Position" });

            // Each key belongs to a role directly and also to a page, giving two routes from
            // WebPanelRole to this table.
            migrationBuilder.CreateTable(
                name: "WebPanelRoleKey",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    WebPanelRoleId = table.Column<long>(type: "bigint", nullable: false),
                    WebPanelRolePageId = table.Column<long>(type: "bigint", nullable: false),
                    Position = table.Column<int>(type: "int", nullable: false),
                    Label = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    Tags = table.Column<string>(type: "nvarchar(1000)", maxLength: 1000, nullable: true),
                    AllowCallSignal = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelRoleKey", x => x.Id);
                    // No onDelete is given, so this key uses no action: a page that still has keys
                    // cannot be deleted by itself. Only the direct role link below cascades, since
                    // SQL Server refuses two cascading paths from WebPanelRole into this table.
                    table.ForeignKey(
                        name: "FK_WebPanelRoleKey_WebPanelRolePage_WebPanelRolePageId",
                        column: x => x.WebPanelRolePageId,
                        principalTable: "WebPanelRolePage",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_WebPanelRoleKey_WebPanelRole_WebPanelRoleId",
                        column: x => x.WebPanelRoleId,
                        principalTable: "WebPanelRole",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Separate index on the role column, because the composite index below leads with the
            // page column and does not serve lookups by role alone.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRoleKey_WebPanelRoleId",
                table: "WebPanelRoleKey",
                column: "WebPanelRoleId");

            // Not unique; it orders a page's keys by Position, and equal positions on one page are
            // allowed.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRoleKey_WebPanelRolePageId_Position",
                table: "WebPanelRoleKey",
                columns: new[] { "WebPanelRolePageId", "Position" });

            // Direction and Kind are stored as plain ints, and the three nullable target columns
            // are independent; this schema does not enforce how many of them a row sets.
            migrationBuilder.CreateTable(
                name: "WebPanelRoleKeyTarget",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    WebPanelRoleKeyId = table.Column<long>(type: "bigint", nullable: false),
                    Direction = table.Column<int>(type: "int", nullable: false),
                    Kind = table.Column<int>(type: "int", nullable: false),
                    PartyLineModelId = table.Column<long>(type: "bigint", nullable: true),
                    AudioEntityModelId = table.Column<long>(type: "bigint", nullable: true),
                    WebPanelUserModelId = table.Column<long>(type: "bigint", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelRoleKeyTarget", x => x.Id);
                    // All four links from this table cascade, so deleting an audio entity, party
                    // line, key or user removes every target row that refers to it.
                    table.ForeignKey(
                        name: "FK_WebPanelRoleKeyTarget_AudioEntity_AudioEntityModelId",
                        column: x => x.AudioEntityModelId,
                        principalTable: "AudioEntity",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_WebPanelRoleKeyTarget_PartyLine_PartyLineModelId",
                        column: x => x.PartyLineModelId,
                        principalTable: "PartyLine",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_WebPanelRoleKeyTarget_WebPanelRoleKey_WebPanelRoleKeyId",
                        column: x => x.WebPanelRoleKeyId,
                        principalTable: "WebPanelRoleKey",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_WebPanelRoleKeyTarget_WebPanelUser_WebPanelUserModelId",
                        column: x => x.WebPanelUserModelId,
                        principalTable: "WebPanelUser",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // One index per foreign key column, so lookups and cascading deletes from each
            // principal table need not scan the whole table.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRoleKeyTarget_AudioEntityModelId",
                table: "WebPanelRoleKeyTarget",
                column: "AudioEntityModelId");

            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRoleKeyTarget_PartyLineModelId",
                table: "WebPanelRoleKeyTarget",
                column: "PartyLineModelId");

            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRoleKeyTarget_WebPanelRoleKeyId",
                table: "WebPanelRoleKeyTarget",
                column: "WebPanelRoleKeyId");

            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRoleKeyTarget_WebPanelUserModelId",
                table: "WebPanelRoleKeyTarget",
                column: "WebPanelUserModelId");

            // No cascade here: SQL Server refuses a second cascading path from the instance link to
            // WebPanelUserRole, WebPanelUserCoreState and WebPanelRoleKeyTarget.
            migrationBuilder.AddForeignKey(
                name: "FK_WebPanelUser_AtherInstanceAudioNetworkConfiguration_AtherInstanceAudioNetworkConfigurationModelId",
                table: "WebPanelUser",
                column: "AtherInstanceAudioNetworkConfigurationModelId",
                principalTable: "AtherInstanceAudioNetworkConfiguration",
                principalColumn: "Id",
                onDelete: ReferentialAction.NoAction);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropped first because it depends on the WebPanelUser column that is removed further
            // down.
            migrationBuilder.DropForeignKey(
                name: "FK_WebPanelUser_AtherInstanceAudioNetworkConfiguration_AtherInstanceAudioNetworkConfigurationModelId",
                table: "WebPanelUser");

            // Children before parents: targets reference keys, and keys reference pages and roles,
            // so a different order would fail on the remaining foreign keys.
            migrationBuilder.DropTable(
                name: "WebPanelRoleKeyTarget");

            migrationBuilder.DropTable(
                name: "WebPanelRoleKey");

            migrationBuilder.DropTable(
                name: "WebPanelRolePage");

            // The index must go before its column, since SQL Server will not drop a column that an
            // index still uses.
            migrationBuilder.DropIndex(
                name: "IX_WebPanelUser_AtherInstanceAudioNetworkConfigurationModelId",
                table: "WebPanelUser");

            // Drops the column together with every stored IsDefault value; a later Up brings it
            // back as false for all rows.
            migrationBuilder.DropColumn(
                name: "IsDefault",
                table: "WebPanelUserRole");

            migrationBuilder.DropColumn(
                name: "AtherInstanceAudioNetworkConfigurationModelId",
                table: "WebPanelUser");

            // Reverses the first step of Up, dropping any stored AllowedKeyTargetTypes values.
            migrationBuilder.DropColumn(
                name: "AllowedKeyTargetTypes",
                table: "InstanceWebPanel");
        }
    }
}
