using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations
{
    public partial class AddWebPanelRoleKeysAndPush : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The inverse of Down: pages, keys and key targets per role, the default flag on role
            // assignments, and a panel user's optional instance link.
            migrationBuilder.AddColumn<string>(
                name: "AllowedKeyTargetTypes",
                table: "InstanceWebPanel",
                type: "TEXT",
                maxLength: 1000,
                nullable: true);

            migrationBuilder.AddColumn<long>(
                name: "AtherInstanceAudioNetworkConfigurationModelId",
                table: "WebPanelUser",
                type: "INTEGER",
                nullable: true);

            migrationBuilder.AddColumn<bool>(
                name: "IsDefault",
                table: "WebPanelUserRole",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.CreateTable(
                name: "WebPanelRolePage",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    WebPanelRoleId = table.Column<long>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    Position = table.Column<int>(type: "INTEGER", nullable: false)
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

            migrationBuilder.CreateTable(
                name: "WebPanelRoleKey",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    WebPanelRoleId = table.Column<long>(type: "INTEGER", nullable: false),
                    WebPanelRolePageId = table.Column<long>(type: "INTEGER", nullable: false),
                    Position = table.Column<int>(type: "INTEGER", nullable: false),
                    Label = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    Tags = table.Column<string>(type: "TEXT", maxLength: 1000, nullable: true),
                    AllowCallSignal = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelRoleKey", x => x.Id);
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

            migrationBuilder.CreateTable(
                name: "WebPanelRoleKeyTarget",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    WebPanelRoleKeyId = table.Column<long>(type: "INTEGER", nullable: false),
                    Direction = table.Column<int>(type: "INTEGER", nullable: false),
                    Kind = table.Column<int>(type: "INTEGER", nullable: false),
                    PartyLineModelId = table.Column<long>(type: "INTEGER", nullable: true),
                    AudioEntityModelId = table.Column<long>(type: "INTEGER", nullable: true),
                    WebPanelUserModelId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelRoleKeyTarget", x => x.Id);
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

            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRoleKey_WebPanelRoleId",
                table: "WebPanelRoleKey",
                column: "WebPanelRoleId");

            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRoleKey_WebPanelRolePageId_Position",
                table: "WebPanelRoleKey",
                columns: new[] { "WebPanelRolePageId", "Position" });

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

            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRolePage_WebPanelRoleId_Position",
                table: "WebPanelRolePage",
                columns: new[] { "WebPanelRoleId", "Position" });

            migrationBuilder.CreateIndex(
                name: "IX_WebPanelUser_AtherInstanceAudioNetworkConfigurationModelId",
                table: "WebPanelUser",
                column: "AtherInstanceAudioNetworkConfigurationModelId");

            migrationBuilder.AddForeignKey(
                name: "FK_WebPanelUser_AtherInstanceAudioNetworkConfiguration_AtherInstanceAudioNetworkConfigurationModelId",
                table: "WebPanelUser",
                column: "AtherInstanceAudioNetworkConfigurationModelId",
                principalTable: "AtherInstanceAudioNetworkConfiguration",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_WebPanelUser_AtherInstanceAudioNetworkConfiguration_AtherInstanceAudioNetworkConfigurationModelId",
                table: "WebPanelUser");

            migrationBuilder.DropTable(
                name: "WebPanelRoleKeyTarget");

            migrationBuilder.DropTable(
                name: "WebPanelRoleKey");

            migrationBuilder.DropTable(
                name: "WebPanelRolePage");

            migrationBuilder.DropIndex(
                name: "IX_WebPanelUser_AtherInstanceAudioNetworkConfigurationModelId",
                table: "WebPanelUser");

            migrationBuilder.DropColumn(
                name: "IsDefault",
                table: "WebPanelUserRole");

            migrationBuilder.DropColumn(
                name: "AtherInstanceAudioNetworkConfigurationModelId",
                table: "WebPanelUser");

            migrationBuilder.DropColumn(
                name: "AllowedKeyTargetTypes",
                table: "InstanceWebPanel");
        }
    }
}
