/*
 * EF Core migration for SQLite that adds tracking and locking columns to the SchedulerEvent,
 * SchedulerEventParticipant and SchedulerEventChange tables. It also replaces the single-column
 * index on SchedulerEventChange.SchedulerEventModelId with a composite index on
 * (SchedulerEventModelId, ChangeGuid). Down undoes every step in reverse: it drops the composite
 * index first, then the added columns, and recreates the old index last. Booleans and longs alike
 * are stored as SQLite INTEGER.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261123225832_AddSchedulerLockAndActivity")]
    public partial class AddSchedulerLockAndActivity : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The old index goes before the composite one is created. Because
            // SchedulerEventModelId is the composite index's leading column, lookups by event id
            // alone can still be served by the new index.
            migrationBuilder.DropIndex(
                name: "IX_SchedulerEventChange_SchedulerEventModelId",
                table: "SchedulerEventChange");

            // SchedulerEventParticipant keeps CanInviteOthers, which the model still has.

            migrationBuilder.AddColumn<int>(
                name: "InviteOrder",
                table: "SchedulerEventParticipant",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            // Nullable with no default, so rows that already exist get NULL here.
            migrationBuilder.AddColumn<long>(
                name: "AdministratorChangeDeliveredAtUtcMs",
                table: "SchedulerEventParticipant",
                type: "INTEGER",
                nullable: true);

            // Non-null with an empty-string default, so every existing row gets "". Those rows all
            // share that value in the composite index below, which is not unique, so the
            // duplicates are allowed.
            migrationBuilder.AddColumn<string>(
                name: "ChangeGuid",
                table: "SchedulerEventChange",
                type: "TEXT",
                maxLength: 64,
                nullable: false,
                defaultValue: "");

            // The false default is stored as 0 in the INTEGER column for existing rows.
            migrationBuilder.AddColumn<bool>(
                name: "Federated",
                table: "SchedulerEventChange",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // Nullable, so rows that already exist start with NULL.
            migrationBuilder.AddColumn<long>(
                name: "ReadAtUtcMs",
                table: "SchedulerEventChange",
                type: "INTEGER",
                nullable: true);

            // Existing rows start at version 0.
            migrationBuilder.AddColumn<int>(
                name: "ScheduleVersion",
                table: "SchedulerEventChange",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            // Existing events start as not cancelled (0).
            migrationBuilder.AddColumn<bool>(
                name: "CancelledForEveryone",
                table: "SchedulerEvent",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // Only the column is added; this migration creates no foreign key or index for it.
            migrationBuilder.AddColumn<long>(
                name: "HandedOverToSchedulerParticipantModelId",
                table: "SchedulerEvent",
                type: "INTEGER",
                nullable: true);

            // Existing events start unlocked (0).
            migrationBuilder.AddColumn<bool>(
                name: "IsLocked",
                table: "SchedulerEvent",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // A plain, non-unique index, so repeated (SchedulerEventModelId, ChangeGuid) pairs are
            // permitted.
            migrationBuilder.CreateIndex(
                name: "IX_SchedulerEventChange_SchedulerEventModelId_ChangeGuid",
                table: "SchedulerEventChange",
                columns: new[] { "SchedulerEventModelId", "ChangeGuid" });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropped before the ChangeGuid column it covers is removed further down.
            migrationBuilder.DropIndex(
                name: "IX_SchedulerEventChange_SchedulerEventModelId_ChangeGuid",
                table: "SchedulerEventChange");

            migrationBuilder.DropColumn(
                name: "AdministratorChangeDeliveredAtUtcMs",
                table: "SchedulerEventParticipant");

            migrationBuilder.DropColumn(
                name: "ChangeGuid",
                table: "SchedulerEventChange");

            migrationBuilder.DropColumn(
                name: "Federated",
                table: "SchedulerEventChange");

            migrationBuilder.DropColumn(
                name: "ReadAtUtcMs",
                table: "SchedulerEventChange");

            migrationBuilder.DropColumn(
                name: "ScheduleVersion",
                table: "SchedulerEventChange");

            migrationBuilder.DropColumn(
                name: "CancelledForEveryone",
                table: "SchedulerEvent");

            migrationBuilder.DropColumn(
                name: "HandedOverToSchedulerParticipantModelId",
                table: "SchedulerEvent");

            migrationBuilder.DropColumn(
                name: "IsLocked",
                table: "SchedulerEvent");

            // Dropping this column discards any stored invite order values.
            migrationBuilder.DropColumn(
                name: "InviteOrder",
                table: "SchedulerEventParticipant");

            // Restores the pre-migration index only after the composite index is gone, so the
            // table never has both.
            migrationBuilder.CreateIndex(
                name: "IX_SchedulerEventChange_SchedulerEventModelId",
                table: "SchedulerEventChange",
                column: "SchedulerEventModelId");
        }
    }
}
