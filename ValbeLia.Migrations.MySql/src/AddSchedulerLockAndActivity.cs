/*
 * Extends three scheduler tables in MySQL through an Entity Framework Core migration:
 * SchedulerEventParticipant, SchedulerEventChange and SchedulerEvent. Up adds each new column,
 * then builds a composite index on SchedulerEventChange before removing the single-column index it
 * replaces. Down undoes the index swap first, then drops every added column. Non-nullable columns
 * carry defaults so rows already in the tables get a value when the column is added. Nullable
 * columns are left null on those rows.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    public partial class AddSchedulerLockAndActivity : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // SchedulerEventParticipant keeps CanInviteOthers, which the model still has.

            migrationBuilder.AddColumn<long>(
                name: "AdministratorChangeDeliveredAtUtcMs",
                table: "SchedulerEventParticipant",
                type: "bigint",
                nullable: true);

            // Every existing participant row gets 0 here, so rows present before this migration
            // all share the same InviteOrder until the application writes new values.
            migrationBuilder.AddColumn<int>(
                name: "InviteOrder",
                table: "SchedulerEventParticipant",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Existing change rows all receive the same default ChangeGuid. The index built below
            // is not unique, so these repeated values do not stop it from being created.
            migrationBuilder.AddColumn<string>(
                name: "ChangeGuid",
                table: "SchedulerEventChange",
                type: "varchar(64)",
                maxLength: 64,
                nullable: false,
                defaultValue: "")
                .Annotation("MySql:CharSet", "utf8mb4");

            // tinyint(1) is how this provider stores a bool in MySQL, and existing change rows
            // start with false.
            migrationBuilder.AddColumn<bool>(
                name: "Federated",
                table: "SchedulerEventChange",
                type: "tinyint(1)",
                nullable: false,
                defaultValue: false);

            // Existing change rows get null here, not a default timestamp.
            migrationBuilder.AddColumn<long>(
                name: "ReadAtUtcMs",
                table: "SchedulerEventChange",
                type: "bigint",
                nullable: true);

            // Existing change rows start at ScheduleVersion 0.
            migrationBuilder.AddColumn<int>(
                name: "ScheduleVersion",
                table: "SchedulerEventChange",
                type: "int",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<bool>(
                name: "CancelledForEveryone",
                table: "SchedulerEvent",
                type: "tinyint(1)",
                nullable: false,
                defaultValue: false);

            // Only a nullable bigint column is added here, with no foreign key or index, so the
            // database does not check that the value refers to an existing row.
            migrationBuilder.AddColumn<long>(
                name: "HandedOverToSchedulerParticipantModelId",
                table: "SchedulerEvent",
                type: "bigint",
                nullable: true);

            // All existing events start with IsLocked false, matching CancelledForEveryone above.
            migrationBuilder.AddColumn<bool>(
                name: "IsLocked",
                table: "SchedulerEvent",
                type: "tinyint(1)",
                nullable: false,
                defaultValue: false);

            // This index has no unique flag, so it speeds up lookups by event and ChangeGuid but
            // does not forbid duplicate pairs.
            migrationBuilder.CreateIndex(
                name: "IX_SchedulerEventChange_SchedulerEventModelId_ChangeGuid",
                table: "SchedulerEventChange",
                columns: new[] { "SchedulerEventModelId", "ChangeGuid" });

            // The composite index leads with SchedulerEventModelId, so lookups by event id alone
            // stay indexed once this single-column index is gone. MySQL keeps an index that a
            // foreign key needs, so this one goes only after the composite one stands.
            migrationBuilder.DropIndex(
                name: "IX_SchedulerEventChange_SchedulerEventModelId",
                table: "SchedulerEventChange");
        }

        /// <summary>
        /// Down runs in reverse. It restores the single-column index first, so the foreign key
        /// keeps an index, then drops the composite index before removing ChangeGuid.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateIndex(
                name: "IX_SchedulerEventChange_SchedulerEventModelId",
                table: "SchedulerEventChange",
                column: "SchedulerEventModelId");

            migrationBuilder.DropIndex(
                name: "IX_SchedulerEventChange_SchedulerEventModelId_ChangeGuid",
                table: "SchedulerEventChange");

            // Dropping these columns discards their stored values, so running Down loses any data
            // written into them since Up.
            migrationBuilder.DropColumn(
                name: "AdministratorChangeDeliveredAtUtcMs",
                table: "SchedulerEventParticipant");

            migrationBuilder.DropColumn(
                name: "InviteOrder",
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

            // This column has no index or key to remove first, so it can be dropped directly.
            migrationBuilder.DropColumn(
                name: "HandedOverToSchedulerParticipantModelId",
                table: "SchedulerEvent");

            migrationBuilder.DropColumn(
                name: "IsLocked",
                table: "SchedulerEvent");
        }
    }
}
