/*
 * Adds web-panel sign-in through an external directory to the SQLite schema as an Entity Framework
 * Core migration. Up creates a settings table tied to an audio network configuration and a table
 * mapping directory groups to panel roles, then indexes both and adds a sign-in source column to
 * panel users. Down removes all three pieces again. The tables are created before their indexes,
 * because each index needs its table to exist.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261123162543_WebPanelDirectorySignIn")]
    public partial class WebPanelDirectorySignIn : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The inverse of Down: one directory setting per configuration, the directory groups
            // mapped to roles, and each panel user's sign-in source.
            migrationBuilder.CreateTable(
                name: "WebPanelDirectory",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AudioNetworkConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    Enabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    Kind = table.Column<int>(type: "INTEGER", nullable: false),
                    Port = table.Column<int>(type: "INTEGER", nullable: false),
                    Transport = table.Column<int>(type: "INTEGER", nullable: false),
                    CaCertificatePem = table.Column<string>(type: "TEXT", nullable: true),
                    Domain = table.Column<string>(type: "TEXT", maxLength: 253, nullable: false),
                    Host = table.Column<string>(type: "TEXT", maxLength: 253, nullable: false),
                    BaseDn = table.Column<string>(type: "TEXT", maxLength: 500, nullable: false),
                    BindFormat = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true),
                    UserFilter = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true),
                    NestedGroups = table.Column<bool>(type: "INTEGER", nullable: false),
                    SessionHours = table.Column<int>(type: "INTEGER", nullable: false),
                    EntraEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    EntraTenantId = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    EntraClientId = table.Column<string>(type: "TEXT", maxLength: 64, nullable: true),
                    EntraAuthorityHost = table.Column<string>(type: "TEXT", maxLength: 253, nullable: true),
                    EntraSessionHours = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Id is an autoincrementing INTEGER primary key, so SQLite does not reuse the
                    // id of a deleted row.
                    table.PrimaryKey("PK_WebPanelDirectory", x => x.Id);
                    // Cascade means that deleting an AudioNetworkConfiguration row also deletes
                    // its directory settings row.
                    table.ForeignKey(
                        name: "FK_WebPanelDirectory_AudioNetworkConfiguration_AudioNetworkConfigurationModelId",
                        column: x => x.AudioNetworkConfigurationModelId,
                        principalTable: "AudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Group mappings reference roles only and have no foreign key to WebPanelDirectory, so
            // deleting a directory row leaves its mappings in place.
            migrationBuilder.CreateTable(
                name: "WebPanelDirectoryGroup",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    WebPanelRoleId = table.Column<long>(type: "INTEGER", nullable: false),
                    Source = table.Column<int>(type: "INTEGER", nullable: false),
                    GroupName = table.Column<string>(type: "TEXT", maxLength: 500, nullable: false)
                },
                constraints: table =>
                {
                    // This table uses the same autoincrement key as the settings table.
                    table.PrimaryKey("PK_WebPanelDirectoryGroup", x => x.Id);
                    // Deleting a role cascades to every group mapped to it.
                    table.ForeignKey(
                        name: "FK_WebPanelDirectoryGroup_WebPanelRole_WebPanelRoleId",
                        column: x => x.WebPanelRoleId,
                        principalTable: "WebPanelRole",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The unique index allows at most one settings row per configuration, so inserting a
            // second row for configuration 7 fails.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelDirectory_AudioNetworkConfigurationModelId",
                table: "WebPanelDirectory",
                column: "AudioNetworkConfigurationModelId",
                unique: true);

            // The unique index rejects a repeated (role, source, name) triple. For example, (3, 1,
            // "Admins") may exist only once, while (3, 2, "Admins") is still allowed. With
            // SQLite's default binary collation, "admins" counts as a different name.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelDirectoryGroup_WebPanelRoleId_Source_GroupName",
                table: "WebPanelDirectoryGroup",
                columns: new[] { "WebPanelRoleId", "Source", "GroupName" },
                unique: true);

            // Existing users sign in with a local password (0) as before.
            migrationBuilder.AddColumn<int>(
                name: "AuthSource",
                table: "WebPanelUser",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);
        }

        /// <summary>
        /// Down deletes every directory setting, group mapping and user sign-in source. Applying Up
        /// again does not restore them; it resets every user's AuthSource to 0.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping a table in SQLite also drops its indexes, so they need no separate calls.
            migrationBuilder.DropTable(name: "WebPanelDirectory");
            // Neither new table references the other, so the order of these two drops does not
            // matter.
            migrationBuilder.DropTable(name: "WebPanelDirectoryGroup");
            // After this drop, panel users have no stored sign-in source.
            migrationBuilder.DropColumn(name: "AuthSource", table: "WebPanelUser");
        }
    }
}
