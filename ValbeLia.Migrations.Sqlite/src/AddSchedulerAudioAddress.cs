/*
 * Adds two scheduler columns to the SQLite schema through an Entity Framework Core migration. Up
 * adds a nullable text column to SchedulerSite and a required integer column to
 * SchedulerEventCore. Down drops both columns.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261130223818_AddSchedulerAudioAddress")]
    public partial class AddSchedulerAudioAddress : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing site rows keep null because the column is nullable, so no default is
            // needed. SQLite does not enforce maxLength 45 on TEXT.
            migrationBuilder.AddColumn<string>(
                name: "SchedulerAudioAddress",
                table: "SchedulerSite",
                type: "TEXT",
                maxLength: 45,
                nullable: true);

            // The column is non-nullable, so defaultValue 0 fills every existing event row when it
            // is added.
            migrationBuilder.AddColumn<int>(
                name: "AudioAddressSource",
                table: "SchedulerEventCore",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards any values already stored in these two columns.
            migrationBuilder.DropColumn(
                name: "SchedulerAudioAddress",
                table: "SchedulerSite");

            migrationBuilder.DropColumn(
                name: "AudioAddressSource",
                table: "SchedulerEventCore");
        }
    }
}
