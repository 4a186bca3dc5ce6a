/*
 * Adds four video-related columns to the WebPanelRole table in Up and drops the same four in Down.
 * Three are NOT NULL with defaults so existing rows get a value; the fourth is nullable.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261126154834_AddWebPanelRoleVideo")]
    /// <inheritdoc />
    public partial class AddWebPanelRoleVideo : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The false default is what lets a NOT NULL column be added to a table that already
            // has rows; those rows read false.
            migrationBuilder.AddColumn<bool>(
                name: "AllowCameraShare",
                table: "WebPanelRole",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // Existing rows receive 0 here.
            migrationBuilder.AddColumn<int>(
                name: "MaxVideoKbps",
                table: "WebPanelRole",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Existing rows also receive 0 here.
            migrationBuilder.AddColumn<int>(
                name: "MaxVideoWindows",
                table: "WebPanelRole",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Nullable with no default, so existing rows hold NULL; the nvarchar(4000) type
            // matches maxLength 4000.
            migrationBuilder.AddColumn<string>(
                name: "VideoSourcesJson",
                table: "WebPanelRole",
                type: "nvarchar(4000)",
                maxLength: 4000,
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back drops the columns, so any values stored in them are lost.
            migrationBuilder.DropColumn(
                name: "AllowCameraShare",
                table: "WebPanelRole");

            migrationBuilder.DropColumn(
                name: "MaxVideoKbps",
                table: "WebPanelRole");

            migrationBuilder.DropColumn(
                name: "MaxVideoWindows",
                table: "WebPanelRole");

            migrationBuilder.DropColumn(
                name: "VideoSourcesJson",
                table: "WebPanelRole");
        }
    }
}
