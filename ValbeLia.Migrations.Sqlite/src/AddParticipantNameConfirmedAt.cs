/*
 * Adds a nullable NameConfirmedAtUtcMs column to the SchedulerParticipant table, and removes it
 * again when the migration is reverted.
 */
#pragma warning disable CA1861

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261117182106_AddParticipantNameConfirmedAt")]
    // ReSharper disable once PartialTypeWithSinglePart
    public partial class AddParticipantNameConfirmedAt : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Being nullable, the column needs no default value, so existing participant rows
            // simply get NULL.
            migrationBuilder.AddColumn<long>(
                name: "NameConfirmedAtUtcMs",
                table: "SchedulerParticipant",
                type: "INTEGER",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Reverting drops the column and loses any values stored in it.
            migrationBuilder.DropColumn(
                name: "NameConfirmedAtUtcMs",
                table: "SchedulerParticipant");
        }
    }
}
