using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261205143030_AddPanelMediaProfiles")]
    public partial class AddPanelMediaProfiles : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Each of the three tables gets the same pair of nullable nvarchar(1000) columns.
            // Existing rows start as NULL. SQL Server rejects any stored JSON text longer than
            // 1000 characters instead of cutting it short.
            migrationBuilder.AddColumn<string>(
                name: "VideoProfileJson",
                table: "InstanceWebPanel",
                type: "nvarchar(1000)",
                maxLength: 1000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "AudioProfileJson",
                table: "InstanceWebPanel",
                type: "nvarchar(1000)",
                maxLength: 1000,
                nullable: true);

            // These columns repeat the panel-level pair on PanelUser, with the same names, type
            // and 1000-character limit. Keep all three tables matched when changing one.
            migrationBuilder.AddColumn<string>(
                name: "VideoProfileJson",
                table: "PanelUser",
                type: "nvarchar(1000)",
                maxLength: 1000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "AudioProfileJson",
                table: "PanelUser",
                type: "nvarchar(1000)",
                maxLength: 1000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "VideoProfileJson",
                table: "WebPanelRole",
                type: "nvarchar(1000)",
                maxLength: 1000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "AudioProfileJson",
                table: "WebPanelRole",
                type: "nvarchar(1000)",
                maxLength: 1000,
                nullable: true);
        }

        // The same steps as the SQLite migration of this name.
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down removes the six columns in the exact reverse of the order in Up, table by
            // table, starting with WebPanelRole and ending with InstanceWebPanel.
            migrationBuilder.DropColumn(
                name: "AudioProfileJson",
                table: "WebPanelRole");

            migrationBuilder.DropColumn(
                name: "VideoProfileJson",
                table: "WebPanelRole");

            migrationBuilder.DropColumn(
                name: "AudioProfileJson",
                table: "PanelUser");

            migrationBuilder.DropColumn(
                name: "VideoProfileJson",
                table: "PanelUser");

            migrationBuilder.DropColumn(
                name: "AudioProfileJson",
                table: "InstanceWebPanel");

            migrationBuilder.DropColumn(
                name: "VideoProfileJson",
                table: "InstanceWebPanel");
        }
    }
}
