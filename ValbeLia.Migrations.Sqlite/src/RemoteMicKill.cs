using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261203112045_RemoteMicKill")]
    public partial class RemoteMicKill : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing keys and roles start without remote mic kill.
            migrationBuilder.AddColumn<bool>(
                name: "Rmk",
                table: "WebPanelRoleKey",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // RmkPermission is an int rather than a flag like Rmk on keys; existing roles take 0.
            migrationBuilder.AddColumn<int>(
                name: "RmkPermission",
                table: "WebPanelRole",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            // Links a role to party lines. Cascade on both keys removes a row when either its role
            // or its party line is deleted.
            migrationBuilder.CreateTable(
                name: "WebPanelRoleRmkPartyLine",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    WebPanelRoleId = table.Column<long>(type: "INTEGER", nullable: false),
                    PartyLineModelId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelRoleRmkPartyLine", x => x.Id);
                    table.ForeignKey(
                        name: "FK_WebPanelRoleRmkPartyLine_PartyLine_PartyLineModelId",
                        column: x => x.PartyLineModelId,
                        principalTable: "PartyLine",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_WebPanelRoleRmkPartyLine_WebPanelRole_WebPanelRoleId",
                        column: x => x.WebPanelRoleId,
                        principalTable: "WebPanelRole",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "WebPanelRoleRmkUser",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    WebPanelRoleId = table.Column<long>(type: "INTEGER", nullable: false),
                    PanelUserId = table.Column<Guid>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelRoleRmkUser", x => x.Id);
                    table.ForeignKey(
                        name: "FK_WebPanelRoleRmkUser_PanelUser_PanelUserId",
                        column: x => x.PanelUserId,
                        principalTable: "PanelUser",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_WebPanelRoleRmkUser_WebPanelRole_WebPanelRoleId",
                        column: x => x.WebPanelRoleId,
                        principalTable: "WebPanelRole",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The unique index below leads with WebPanelRoleId, so it cannot serve lookups by
            // PartyLineModelId alone. This index covers those lookups, including the cascade when
            // a party line is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRoleRmkPartyLine_PartyLineModelId",
                table: "WebPanelRoleRmkPartyLine",
                column: "PartyLineModelId");

            // A role can list a given party line at most once; inserting the same pair again fails
            // with a constraint error instead of adding a duplicate.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRoleRmkPartyLine_WebPanelRoleId_PartyLineModelId",
                table: "WebPanelRoleRmkPartyLine",
                columns: new[] { "WebPanelRoleId", "PartyLineModelId" },
                unique: true);

            // The same applies here: the unique index below starts with WebPanelRoleId, so lookups
            // and cascades by PanelUserId need this separate index. Each role and user pair is
            // allowed at most once.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRoleRmkUser_PanelUserId",
                table: "WebPanelRoleRmkUser",
                column: "PanelUserId");

            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRoleRmkUser_WebPanelRoleId_PanelUserId",
                table: "WebPanelRoleRmkUser",
                columns: new[] { "WebPanelRoleId", "PanelUserId" },
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the link tables removes every role-to-party-line and role-to-user
            // assignment; running Up again starts them empty.
            migrationBuilder.DropTable(
                name: "WebPanelRoleRmkPartyLine");

            migrationBuilder.DropTable(
                name: "WebPanelRoleRmkUser");

            migrationBuilder.DropColumn(
                name: "Rmk",
                table: "WebPanelRoleKey");

            migrationBuilder.DropColumn(
                name: "RmkPermission",
                table: "WebPanelRole");
        }
    }
}
