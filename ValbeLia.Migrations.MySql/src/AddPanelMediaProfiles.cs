using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

namespace ValbeLia.Migrations.MySql.Migrations;

[DbContext(typeof(AppDbContext))]
[Migration("20261205143044_AddPanelMediaProfiles")]
public partial class AddPanelMediaProfiles : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Each of the three tables gets a nullable video and audio profile column. Every profile
        // is JSON text of at most 1000 characters, and existing rows start with NULL.
        migrationBuilder.AddColumn<string>(
            name: "VideoProfileJson",
            table: "InstanceWebPanel",
            type: "varchar(1000)",
            maxLength: 1000,
            nullable: true)
            .Annotation("MySql:CharSet", "utf8mb4");

        migrationBuilder.AddColumn<string>(
            name: "AudioProfileJson",
            table: "InstanceWebPanel",
            type: "varchar(1000)",
            maxLength: 1000,
            nullable: true)
            .Annotation("MySql:CharSet", "utf8mb4");

        migrationBuilder.AddColumn<string>(
            name: "VideoProfileJson",
            table: "PanelUser",
            type: "varchar(1000)",
            maxLength: 1000,
            nullable: true)
            .Annotation("MySql:CharSet", "utf8mb4");

        migrationBuilder.AddColumn<string>(
            name: "AudioProfileJson",
            table: "PanelUser",
            type: "varchar(1000)",
            maxLength: 1000,
            nullable: true)
            .Annotation("MySql:CharSet", "utf8mb4");

        migrationBuilder.AddColumn<string>(
            name: "VideoProfileJson",
            table: "WebPanelRole",
            type: "varchar(1000)",
            maxLength: 1000,
            nullable: true)
            .Annotation("MySql:CharSet", "utf8mb4");

        migrationBuilder.AddColumn<string>(
            name: "AudioProfileJson",
            table: "WebPanelRole",
            type: "varchar(1000)",
            maxLength: 1000,
            nullable: true)
            .Annotation("MySql:CharSet", "utf8mb4");
    }

    // The same steps as the SQLite migration of this name.
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Down removes all six columns in reverse order, discarding every stored profile.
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
