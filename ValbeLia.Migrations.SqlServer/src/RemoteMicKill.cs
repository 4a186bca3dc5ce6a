/*
 * An Entity Framework Core migration for SQL Server that adds a Rmk flag column to WebPanelRoleKey
 * and an RmkPermission integer column to WebPanelRole. It also creates two link tables that pair
 * WebPanelRole rows with PartyLine rows and with PanelUser rows. Up applies these changes and Down
 * reverses them, dropping the link tables before the added columns.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    public partial class RemoteMicKill : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so existing rows need a value; the default of false
            // fills them in, and without a default, adding a NOT NULL column to a table with rows
            // would fail.
            migrationBuilder.AddColumn<bool>(
                name: "Rmk",
                table: "WebPanelRoleKey",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // A default of 0 fills this column in for every existing role when the column is
            // added.
            migrationBuilder.AddColumn<int>(
                name: "RmkPermission",
                table: "WebPanelRole",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Each link row gets its own identity key, starting at 1 and stepping by 1; the rule
            // of one row per role and party line pair is kept by a unique index further down.
            migrationBuilder.CreateTable(
                name: "WebPanelRoleRmkPartyLine",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    WebPanelRoleId = table.Column<long>(type: "bigint", nullable: false),
                    PartyLineModelId = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelRoleRmkPartyLine", x => x.Id);
                    // Cascade means that deleting a PartyLine row also deletes its link rows here.
                    table.ForeignKey(
                        name: "FK_WebPanelRoleRmkPartyLine_PartyLine_PartyLineModelId",
                        column: x => x.PartyLineModelId,
                        principalTable: "PartyLine",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a WebPanelRole row likewise removes its party line links.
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
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    WebPanelRoleId = table.Column<long>(type: "bigint", nullable: false),
                    PanelUserId = table.Column<Guid>(type: "uniqueidentifier", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelRoleRmkUser", x => x.Id);
                    // Deleting a PanelUser row removes that user's link rows.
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

            // Indexes the foreign key column so that lookups and cascade deletes from PartyLine do
            // not scan the whole table.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRoleRmkPartyLine_PartyLineModelId",
                table: "WebPanelRoleRmkPartyLine",
                column: "PartyLineModelId");

            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRoleRmkPartyLine_WebPanelRoleId_PartyLineModelId",
                table: "WebPanelRoleRmkPartyLine",
                columns: new[] { "WebPanelRoleId", "PartyLineModelId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRoleRmkUser_PanelUserId",
                table: "WebPanelRoleRmkUser",
                column: "PanelUserId");

            // Same rule for users: a role can link to a given PanelUserId only once.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRoleRmkUser_WebPanelRoleId_PanelUserId",
                table: "WebPanelRoleRmkUser",
                columns: new[] { "WebPanelRoleId", "PanelUserId" },
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping a table also removes its indexes and foreign keys, so no separate DropIndex
            // or DropForeignKey calls are needed.
            migrationBuilder.DropTable(
                name: "WebPanelRoleRmkPartyLine");

            migrationBuilder.DropTable(
                name: "WebPanelRoleRmkUser");

            // Dropping the columns discards their stored values; running Up again brings them back
            // at their defaults of false and 0.
            migrationBuilder.DropColumn(
                name: "Rmk",
                table: "WebPanelRoleKey");

            migrationBuilder.DropColumn(
                name: "RmkPermission",
                table: "WebPanelRole");
        }
    }
}
