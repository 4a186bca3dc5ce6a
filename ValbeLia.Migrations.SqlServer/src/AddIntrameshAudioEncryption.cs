/*
 * Entity Framework Core migration that adds a required integer AudioEncryption column to
 * IntrameshCluster and drops it on rollback.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    public partial class AddIntrameshAudioEncryption : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing rows receive 0, since a non-nullable column needs a value for them.
            migrationBuilder.AddColumn<int>(
                name: "AudioEncryption",
                table: "IntrameshCluster",
                type: "int",
                nullable: false,
                defaultValue: 0);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rollback discards stored values, so reapplying Up resets every row to 0.
            migrationBuilder.DropColumn(
                name: "AudioEncryption",
                table: "IntrameshCluster");
        }
    }
}
