/*
 * Adds four video-related columns to the WebPanelRole table in the SQLite schema and removes them
 * again on rollback. EF Core runs Up when migrating forward and Down when reverting, so the two
 * methods list the same columns.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    using ValbeLia.Data;
    /// <inheritdoc />
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(AppDbContext))]
    [Migration("20261126154825_AddWebPanelRoleVideo")]
    public partial class AddWebPanelRoleVideo : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // SQLite has no boolean type, so this flag is stored as INTEGER 0 or 1, and every
            // existing row gets false.
            migrationBuilder.AddColumn<bool>(
                name: "AllowCameraShare",
                table: "WebPanelRole",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // The column is non-nullable, so existing rows need a default value and are filled
            // with 0.
            migrationBuilder.AddColumn<int>(
                name: "MaxVideoKbps",
                table: "WebPanelRole",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "MaxVideoWindows",
                table: "WebPanelRole",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            // This column is nullable, so existing rows hold NULL. SQLite does not enforce the
            // 4000 length on TEXT columns.
            migrationBuilder.AddColumn<string>(
                name: "VideoSourcesJson",
                table: "WebPanelRole",
                type: "TEXT",
                maxLength: 4000,
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the columns deletes whatever values rows held in them, so a rollback loses
            // that data.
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
