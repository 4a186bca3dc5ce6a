/*
 * An Entity Framework Core schema migration that adds an integer AudioEncryption column to the
 * IntrameshCluster table in Up and removes it in Down, so the two methods undo each other.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261130211059_AddIntrameshAudioEncryption")]
    public partial class AddIntrameshAudioEncryption : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // SQLite only accepts a new NOT NULL column with a non-null default, so existing rows
            // all receive 0.
            migrationBuilder.AddColumn<int>(
                name: "AudioEncryption",
                table: "IntrameshCluster",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards every stored AudioEncryption value.
            migrationBuilder.DropColumn(
                name: "AudioEncryption",
                table: "IntrameshCluster");
        }
    }
}
