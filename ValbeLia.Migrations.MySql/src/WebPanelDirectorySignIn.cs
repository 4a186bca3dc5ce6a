/*
 * Moves the MySQL schema forward for directory-based sign-in and can reverse the change. Up adds
 * an AuthSource column to WebPanelUser. It creates WebPanelDirectoryGroup, which ties a Source
 * value and group name to a WebPanelRole row. It also creates WebPanelDirectory, which holds one
 * directory configuration per AudioNetworkConfiguration row, with separate Entra settings. Down
 * undoes these steps in reverse: it drops both tables, then the column.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <inheritdoc />
    public partial class WebPanelDirectorySignIn : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The default of 0 fills every existing WebPanelUser row, so this non-nullable column
            // can be added to a table that already has data.
            migrationBuilder.AddColumn<int>(
                name: "AuthSource",
                table: "WebPanelUser",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Each row ties one group name from one Source to one role, so a role can list many
            // groups.
            migrationBuilder.CreateTable(
                name: "WebPanelDirectoryGroup",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    WebPanelRoleId = table.Column<long>(type: "bigint", nullable: false),
                    Source = table.Column<int>(type: "int", nullable: false),
                    GroupName = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelDirectoryGroup", x => x.Id);
                    // With cascade delete, removing a WebPanelRole also removes every group row
                    // that points to it.
                    table.ForeignKey(
                        name: "FK_WebPanelDirectoryGroup_WebPanelRole_WebPanelRoleId",
                        column: x => x.WebPanelRoleId,
                        principalTable: "WebPanelRole",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // The same role, Source and group name can appear together only once, but one group
            // name can map to several roles. WebPanelRoleId is the leading column, so the index
            // also serves lookups by role. In utf8mb4 the key takes at most 8 + 4 + 500 × 4 = 2012
            // bytes, which is under InnoDB's 3072-byte key limit.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelDirectoryGroup_WebPanelRoleId_Source_GroupName",
                table: "WebPanelDirectoryGroup",
                columns: new[] { "WebPanelRoleId", "Source", "GroupName" },
                unique: true);

            // Domain, Host and BaseDn are required, while the certificate, bind format, user
            // filter and Entra identifiers may be null. Host and Domain allow 253 characters, the
            // maximum length of a DNS name.
            migrationBuilder.CreateTable(
                name: "WebPanelDirectory",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    Enabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    Kind = table.Column<int>(type: "int", nullable: false),
                    Port = table.Column<int>(type: "int", nullable: false),
                    Transport = table.Column<int>(type: "int", nullable: false),
                    CaCertificatePem = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Domain = table.Column<string>(type: "varchar(253)", maxLength: 253, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Host = table.Column<string>(type: "varchar(253)", maxLength: 253, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    BaseDn = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    BindFormat = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    UserFilter = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    NestedGroups = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    SessionHours = table.Column<int>(type: "int", nullable: false),
                    EntraEnabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    EntraTenantId = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    EntraClientId = table.Column<string>(type: "varchar(64)", maxLength: 64, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    EntraAuthorityHost = table.Column<string>(type: "varchar(253)", maxLength: 253, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    EntraSessionHours = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelDirectory", x => x.Id);
                    // The constraint name is exactly 64 characters, MySQL's identifier limit, and
                    // ends in "~" because it was shortened. Any later migration that refers to
                    // this key must use the same string.
                    table.ForeignKey(
                        name: "FK_WebPanelDirectory_AudioNetworkConfiguration_AudioNetworkConf~",
                        column: x => x.AudioNetworkConfigurationModelId,
                        principalTable: "AudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Being unique, the index allows at most one directory row per
            // AudioNetworkConfiguration, which makes the link one-to-one.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelDirectory_AudioNetworkConfigurationModelId",
                table: "WebPanelDirectory",
                column: "AudioNetworkConfigurationModelId",
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping a table also removes its indexes and foreign keys. Neither new table
            // references the other, so these two drops could run in either order.
            migrationBuilder.DropTable(
                name: "WebPanelDirectory");

            migrationBuilder.DropTable(
                name: "WebPanelDirectoryGroup");

            // The column is dropped last, and any AuthSource values stored in it are lost when the
            // migration is rolled back.
            migrationBuilder.DropColumn(
                name: "AuthSource",
                table: "WebPanelUser");
        }
    }
}
