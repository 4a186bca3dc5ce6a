/*
 * An Entity Framework Core migration that adds directory sign-in storage to the SQL Server schema.
 * Up adds a required AuthSource column to WebPanelUser and creates two tables:
 * WebPanelDirectoryGroup, which ties a role to a group name under a Source value, and
 * WebPanelDirectory, which holds connection and session settings for an AudioNetworkConfiguration
 * row. Down undoes these steps in reverse order.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    public partial class WebPanelDirectorySignIn : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column cannot be null, so existing WebPanelUser rows need a value. The default
            // fills each of them with 0 when the column is added.
            migrationBuilder.AddColumn<int>(
                name: "AuthSource",
                table: "WebPanelUser",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Each row links one WebPanelRole to a group name for a given Source value.
            migrationBuilder.CreateTable(
                name: "WebPanelDirectoryGroup",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    WebPanelRoleId = table.Column<long>(type: "bigint", nullable: false),
                    Source = table.Column<int>(type: "int", nullable: false),
                    GroupName = table.Column<string>(type: "nvarchar(500)", maxLength: 500, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelDirectoryGroup", x => x.Id);
                    // Because of the cascade, deleting a role also deletes its group rows, so no
                    // row is left pointing at a missing role.
                    table.ForeignKey(
                        name: "FK_WebPanelDirectoryGroup_WebPanelRole_WebPanelRoleId",
                        column: x => x.WebPanelRoleId,
                        principalTable: "WebPanelRole",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The uniqueness covers all three columns together. The same GroupName may repeat
            // under another Source or another role, but inserting a repeated (role, Source,
            // GroupName) triple fails. Because WebPanelRoleId is the leading column, this index
            // also serves lookups by role.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelDirectoryGroup_WebPanelRoleId_Source_GroupName",
                table: "WebPanelDirectoryGroup",
                columns: new[] { "WebPanelRoleId", "Source", "GroupName" },
                unique: true);

            // SessionHours and EntraSessionHours are required and have no default. This is allowed
            // because the table is new and starts empty. The columns declared nullable are the
            // optional settings.
            migrationBuilder.CreateTable(
                name: "WebPanelDirectory",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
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
                    table.PrimaryKey("PK_WebPanelDirectory", x => x.Id);
                    // Deleting the owning AudioNetworkConfiguration row cascades and removes its
                    // directory settings.
                    table.ForeignKey(
                        name: "FK_WebPanelDirectory_AudioNetworkConfiguration_AudioNetworkConfigurationModelId",
                        column: x => x.AudioNetworkConfigurationModelId,
                        principalTable: "AudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The unique index on the foreign key limits each AudioNetworkConfiguration to at most
            // one WebPanelDirectory row, so a second insert for the same configuration fails.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelDirectory_AudioNetworkConfigurationModelId",
                table: "WebPanelDirectory",
                column: "AudioNetworkConfigurationModelId",
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping a table also drops its indexes and foreign keys, so they need no separate
            // removal.
            migrationBuilder.DropTable(
                name: "WebPanelDirectory");

            migrationBuilder.DropTable(
                name: "WebPanelDirectoryGroup");

            // Dropping the column discards every stored AuthSource value. Running Up again resets
            // them all to 0.
            migrationBuilder.DropColumn(
                name: "AuthSource",
                table: "WebPanelUser");
        }
    }
}
