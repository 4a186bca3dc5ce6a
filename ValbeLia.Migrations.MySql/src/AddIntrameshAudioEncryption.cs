/*
 * Adds a required integer AudioEncryption column to the IntrameshCluster table when applied, and
 * removes it again when the migration is rolled back.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261130211133_AddIntrameshAudioEncryption")]
    public partial class AddIntrameshAudioEncryption : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is non-nullable, rows already in the table get the default 0.
            migrationBuilder.AddColumn<int>(
                name: "AudioEncryption",
                table: "IntrameshCluster",
                type: "int",
                nullable: false,
                defaultValue: 0);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards every stored value; reapplying Up brings back only 0.
            migrationBuilder.DropColumn(
                name: "AudioEncryption",
                table: "IntrameshCluster");
        }
    }
}
