/*
 * An Entity Framework Core migration for SQLite that gives each of three tables, WebPanelRole,
 * PanelUser and InstanceWebPanel, two nullable TEXT columns for audio and video profile JSON. Down
 * drops exactly those six columns, so each step in Up has a matching step in Down.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261205143016_AddPanelMediaProfiles")]
    public partial class AddPanelMediaProfiles : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable, so rows that already exist keep no value and need no
            // default. SQLite does not enforce the maxLength of 1000 on a TEXT column, so longer
            // strings are not rejected by the database itself.
            migrationBuilder.AddColumn<string>(
            name: "AudioProfileJson",
            table: "WebPanelRole",
            type: "TEXT",
            maxLength: 1000,
            nullable: true);

            migrationBuilder.AddColumn<string>(
            name: "VideoProfileJson",
            table: "WebPanelRole",
            type: "TEXT",
            maxLength: 1000,
            nullable: true);

            // The same pair of columns, with the same type, length and nullability, is repeated on
            // PanelUser and then on InstanceWebPanel.
            migrationBuilder.AddColumn<string>(
            name: "AudioProfileJson",
            table: "PanelUser",
            type: "TEXT",
            maxLength: 1000,
            nullable: true);

            migrationBuilder.AddColumn<string>(
            name: "VideoProfileJson",
            table: "PanelUser",
            type: "TEXT",
            maxLength: 1000,
            nullable: true);

            migrationBuilder.AddColumn<string>(
            name: "AudioProfileJson",
            table: "InstanceWebPanel",
            type: "TEXT",
            maxLength: 1000,
            nullable: true);

            migrationBuilder.AddColumn<string>(
            name: "VideoProfileJson",
            table: "InstanceWebPanel",
            type: "TEXT",
            maxLength: 1000,
            nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping a column discards any profile JSON stored in it, so rolling back loses that
            // data.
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
