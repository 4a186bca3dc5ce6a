/*
 * Reshapes the MySQL schema for web panel roles through Entity Framework Core migrations. Up adds
 * three columns to existing tables, then creates three new tables in dependency order: role pages,
 * keys on those pages, and targets for each key. It ends by linking WebPanelUser to
 * AtherInstanceAudioNetworkConfiguration. Down undoes this in reverse order, removing each foreign
 * key or referencing table before the object it depends on.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <inheritdoc />
    public partial class AddWebPanelRoleKeysAndPush : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable with no default, so existing panel rows simply get NULL. The annotation
            // stores the text as utf8mb4.
            migrationBuilder.AddColumn<string>(
                name: "AllowedKeyTargetTypes",
                table: "InstanceWebPanel",
                type: "varchar(1000)",
                maxLength: 1000,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            // Nullable, so existing users need no value when the column is added. Its foreign key
            // is added at the end of Up, after the index created below.
            migrationBuilder.AddColumn<long>(
                name: "AtherInstanceAudioNetworkConfigurationModelId",
                table: "WebPanelUser",
                type: "bigint",
                nullable: true);

            // Non-nullable, so the default of false fills every existing row; tinyint(1) is how
            // MySQL stores this bool.
            migrationBuilder.AddColumn<bool>(
                name: "IsDefault",
                table: "WebPanelUserRole",
                type: "tinyint(1)",
                nullable: false,
                defaultValue: false);

            // Created explicitly under a fixed name before the foreign key added at the end of Up,
            // so that key can use it and Down can drop it by name.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelUser_AtherInstanceAudioNetworkConfigurationModelId",
                table: "WebPanelUser",
                column: "AtherInstanceAudioNetworkConfigurationModelId");

            // Each page belongs to one role, and Id is an auto-increment identity column. The
            // cascade rule below deletes a role's pages along with the role.
            migrationBuilder.CreateTable(
                name: "WebPanelRolePage",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    WebPanelRoleId = table.Column<long>(type: "bigint", nullable: false),
                    Name = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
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
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // WebPanelRoleId leads this composite index, so it also serves the role foreign key.
            // It is not unique, so the database allows two pages of one role to share a Position.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRolePage_WebPanelRoleId_Position",
                table: "WebPanelRolePage",
                columns: new[] { "WebPanelRoleId", "Position" });

            // Created after WebPanelRolePage because each key references both a page and a role.
            migrationBuilder.CreateTable(
                name: "WebPanelRoleKey",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    WebPanelRoleId = table.Column<long>(type: "bigint", nullable: false),
                    WebPanelRolePageId = table.Column<long>(type: "bigint", nullable: false),
                    Position = table.Column<int>(type: "int", nullable: false),
                    Label = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Tags = table.Column<string>(type: "varchar(1000)", maxLength: 1000, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    AllowCallSignal = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelRoleKey", x => x.Id);
                    // No onDelete is given, so the migration default of no action applies: a page
                    // cannot be deleted while keys still reference it.
                    table.ForeignKey(
                        name: "FK_WebPanelRoleKey_WebPanelRolePage_WebPanelRolePageId",
                        column: x => x.WebPanelRolePageId,
                        principalTable: "WebPanelRolePage",
                        principalColumn: "Id");
                    // Deleting a role cascades to its keys directly, as well as through its pages.
                    table.ForeignKey(
                        name: "FK_WebPanelRoleKey_WebPanelRole_WebPanelRoleId",
                        column: x => x.WebPanelRoleId,
                        principalTable: "WebPanelRole",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Needed separately because the composite index below leads with the page id, so it
            // cannot serve lookups or the foreign key on WebPanelRoleId.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRoleKey_WebPanelRoleId",
                table: "WebPanelRoleKey",
                column: "WebPanelRoleId");

            // Orders keys within a page by Position. Like the page index, it is not unique.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRoleKey_WebPanelRolePageId_Position",
                table: "WebPanelRoleKey",
                columns: new[] { "WebPanelRolePageId", "Position" });

            // Created last among the new tables because it references WebPanelRoleKey. It has
            // three nullable reference columns alongside the Kind and Direction ints. The schema
            // does not force exactly one of those columns to be set, nor tie the set column to
            // Kind.
            migrationBuilder.CreateTable(
                name: "WebPanelRoleKeyTarget",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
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
                    // Every foreign key on this table cascades. Deleting the referenced audio
                    // entity, party line, key or user removes the target rows pointing at it, and
                    // rows holding NULL in that column are untouched.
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
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // One single-column index for each foreign key column, so each referenced-row check
            // and cascade can find its rows.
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

            // Added only after the column and its index exist. The name is cut to exactly 64
            // characters, ending in "~", to fit MySQL's identifier limit, and Down must use the
            // same string. With cascade, deleting a configuration deletes the users that reference
            // it.
            migrationBuilder.AddForeignKey(
                name: "FK_WebPanelUser_AtherInstanceAudioNetworkConfiguration_AtherIns~",
                table: "WebPanelUser",
                column: "AtherInstanceAudioNetworkConfigurationModelId",
                principalTable: "AtherInstanceAudioNetworkConfiguration",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropped first because MySQL refuses to drop an index that a foreign key still relies
            // on, and the index is removed further down.
            migrationBuilder.DropForeignKey(
                name: "FK_WebPanelUser_AtherInstanceAudioNetworkConfiguration_AtherIns~",
                table: "WebPanelUser");

            // Tables are dropped child-first: targets reference keys, and keys reference pages, so
            // any other order would break on a live foreign key.
            migrationBuilder.DropTable(
                name: "WebPanelRoleKeyTarget");

            // Removing keys before pages clears the no-action reference that would otherwise block
            // dropping WebPanelRolePage.
            migrationBuilder.DropTable(
                name: "WebPanelRoleKey");

            migrationBuilder.DropTable(
                name: "WebPanelRolePage");

            // Safe to drop only now that the foreign key using it is gone.
            migrationBuilder.DropIndex(
                name: "IX_WebPanelUser_AtherInstanceAudioNetworkConfigurationModelId",
                table: "WebPanelUser");

            // Dropping these columns discards their data, so running Down and then Up again does
            // not bring back the earlier values.
            migrationBuilder.DropColumn(
                name: "IsDefault",
                table: "WebPanelUserRole");

            migrationBuilder.DropColumn(
                name: "AtherInstanceAudioNetworkConfigurationModelId",
                table: "WebPanelUser");

            // The last step reverses the first step of Up.
            migrationBuilder.DropColumn(
                name: "AllowedKeyTargetTypes",
                table: "InstanceWebPanel");
        }
    }
}
