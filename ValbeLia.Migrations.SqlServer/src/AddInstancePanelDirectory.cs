using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional
#pragma warning disable CS1591

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261123210640_AddInstancePanelDirectory")]
    public partial class AddInstancePanelDirectory : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // This table holds per-instance directory settings, with the same settings columns as
            // the MySQL WebPanelDirectory table but owned by an AtherInstance. Domain and Host are
            // capped at 253 characters, the longest textual DNS name. CaCertificatePem is
            // nvarchar(max) with no maxLength.
            migrationBuilder.CreateTable(
                name: "WebPanelInstanceDirectory",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AtherInstanceModelId = table.Column<long>(type: "bigint", nullable: false),
                    Enabled = table.Column<bool>(type: "bit", nullable: false),
                    Kind = table.Column<int>(type: "int", nullable: false),
                    Port = table.Column<int>(type: "int", nullable: false),
                    Transport = table.Column<int>(type: "int", nullable: false),
                    CaCertificatePem = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Domain = table.Column<string>(type: "nvarchar(253)", maxLength: 253, nullable: false),
                    Host = table.Column<string>(type: "nvarchar(253)", maxLength: 253, nullable: false),
                    BaseDn = table.Column<string>(type: "nvarchar(500)", maxLength: 500, nullable: false),
                    BindFormat = table.Column<string>(type: "nvarchar(500)", maxLength: 500, nullable: true),
                    UserFilter = table.Column<string>(type: "nvarchar(500)", maxLength: 500, nullable: true),
                    NestedGroups = table.Column<bool>(type: "bit", nullable: false),
                    SessionHours = table.Column<int>(type: "int", nullable: false),
                    EntraEnabled = table.Column<bool>(type: "bit", nullable: false),
                    EntraTenantId = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: true),
                    EntraClientId = table.Column<string>(type: "nvarchar(64)", maxLength: 64, nullable: true),
                    EntraAuthorityHost = table.Column<string>(type: "nvarchar(253)", maxLength: 253, nullable: true),
                    EntraSessionHours = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelInstanceDirectory", x => x.Id);
                    // Deleting an instance deletes its directory row.
                    table.ForeignKey(
                        name: "FK_WebPanelInstanceDirectory_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // This index is unique, so an instance has at most one directory row and a second
            // insert for the same instance fails.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelInstanceDirectory_AtherInstanceModelId",
                table: "WebPanelInstanceDirectory",
                column: "AtherInstanceModelId",
                unique: true);
        }

        // The same steps as the MySQL and SQLite migrations of this name.
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also removes its foreign key and index, and every stored
            // directory setting is lost.
            migrationBuilder.DropTable(
                name: "WebPanelInstanceDirectory");
        }
    }
}
#pragma warning restore CS1591
