using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <summary>
    /// The MySQL steps of the SQL Server migration of this name: remote mic kill on keys and roles,
    /// with the party lines and panel users a role may kill.
    /// </summary>
    [DbContext(typeof(AppDbContext))]
    [Migration("20261203112110_RemoteMicKill")]
    public partial class RemoteMicKill : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing roles get 0 here, and existing keys get false at 390. MySQL holds the bool
            // as tinyint(1).
            migrationBuilder.AddColumn<int>(
                name: "RmkPermission",
                table: "WebPanelRole",
                type: "int",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<bool>(
                name: "Rmk",
                table: "WebPanelRoleKey",
                type: "tinyint(1)",
                nullable: false,
                defaultValue: false);

            // PanelUserId holds a Guid as char(36) text with ascii_general_ci. MySQL requires a
            // string foreign key column to share the character set and collation of the column it
            // refers to, so this must match PanelUser.Id.
            migrationBuilder.CreateTable(
                name: "WebPanelRoleRmkUser",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    WebPanelRoleId = table.Column<long>(type: "bigint", nullable: false),
                    PanelUserId = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelRoleRmkUser", x => x.Id);
                    // With cascade, deleting a panel user or a role deletes its rows here.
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
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // The unique index at 429 leads with WebPanelRoleId. It covers the role key but not
            // the panel user key, so PanelUserId needs its own index.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRoleRmkUser_PanelUserId",
                table: "WebPanelRoleRmkUser",
                column: "PanelUserId");

            // A role lists each panel user at most once, and inserting the same pair again fails.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRoleRmkUser_WebPanelRoleId_PanelUserId",
                table: "WebPanelRoleRmkUser",
                columns: new[] { "WebPanelRoleId", "PanelUserId" },
                unique: true);

            migrationBuilder.CreateTable(
                name: "WebPanelRoleRmkPartyLine",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    WebPanelRoleId = table.Column<long>(type: "bigint", nullable: false),
                    PartyLineModelId = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelRoleRmkPartyLine", x => x.Id);
                    // With cascade, deleting a party line or a role deletes its rows here.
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
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // This follows the same split as 424, since the unique index at 467 leads with
            // WebPanelRoleId.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRoleRmkPartyLine_PartyLineModelId",
                table: "WebPanelRoleRmkPartyLine",
                column: "PartyLineModelId");

            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRoleRmkPartyLine_WebPanelRoleId_PartyLineModelId",
                table: "WebPanelRoleRmkPartyLine",
                columns: new[] { "WebPanelRoleId", "PartyLineModelId" },
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down discards which party lines and panel users each role may kill, along with the
            // Rmk flags. Running Up again restores the tables empty and the flags at their
            // defaults.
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
