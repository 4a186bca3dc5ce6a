/*
 * Entity Framework Core migration for SQLite that adds a non-null integer VideoDscp column to
 * CoreInstanceDefaults and AtherInstance, and removes both columns on rollback.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261130014148_AddVideoDscp")]
    public partial class AddVideoDscp : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so rows already in the table get 34.
            migrationBuilder.AddColumn<int>(
                name: "VideoDscp",
                table: "CoreInstanceDefaults",
                type: "INTEGER",
                nullable: false,
                defaultValue: 34);

            // AtherInstance gets the same column and default.
            migrationBuilder.AddColumn<int>(
                name: "VideoDscp",
                table: "AtherInstance",
                type: "INTEGER",
                nullable: false,
                defaultValue: 34);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards stored values; reapplying Up restores only 34.
            migrationBuilder.DropColumn(
                name: "VideoDscp",
                table: "CoreInstanceDefaults");

            migrationBuilder.DropColumn(
                name: "VideoDscp",
                table: "AtherInstance");
        }
    }
}
