/*
 * Adds seven version-approval columns across four scheduler tables when applied, and Down drops
 * exactly those seven so the schema returns to its earlier shape.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261207183810_AddSchedulerVersionApproval")]
    public partial class AddSchedulerVersionApproval : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing participant rows hold NULL; a SQLite TEXT column sets no
            // length limit of its own, so the 100 is a model-level bound.
            migrationBuilder.AddColumn<string>(
                name: "AdminVersion",
                table: "SchedulerParticipant",
                type: "TEXT",
                maxLength: 100,
                nullable: true);

            // SQLite has no boolean type, so the flag is stored as INTEGER 0 or 1, and the false
            // default lets the NOT NULL column be added to rows that already exist.
            migrationBuilder.AddColumn<bool>(
                name: "AdmittedDespiteMismatch",
                table: "SchedulerEventParticipant",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // Same pattern: every existing event participant starts as 0, not awaiting approval.
            migrationBuilder.AddColumn<bool>(
                name: "AwaitingHostApproval",
                table: "SchedulerEventParticipant",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // Allows 500 characters, five times the single-version columns, and stays NULL for
            // existing rows.
            migrationBuilder.AddColumn<string>(
                name: "MismatchedCoreVersions",
                table: "SchedulerEventParticipant",
                type: "TEXT",
                maxLength: 500,
                nullable: true);

            // Nullable like AdminVersion, so existing event cores keep NULL until a value is
            // written.
            migrationBuilder.AddColumn<string>(
                name: "CoreVersion",
                table: "SchedulerEventCore",
                type: "TEXT",
                maxLength: 100,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "HostCoreVersions",
                table: "SchedulerEvent",
                type: "TEXT",
                maxLength: 500,
                nullable: true);

            // Every existing event receives 0 here, which keeps the NOT NULL constraint satisfied.
            migrationBuilder.AddColumn<int>(
                name: "MismatchedCorePolicy",
                table: "SchedulerEvent",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Reverses Up one column at a time, and any values held in these seven columns are
            // lost on rollback.
            migrationBuilder.DropColumn(
                name: "AdminVersion",
                table: "SchedulerParticipant");

            migrationBuilder.DropColumn(
                name: "AdmittedDespiteMismatch",
                table: "SchedulerEventParticipant");

            migrationBuilder.DropColumn(
                name: "AwaitingHostApproval",
                table: "SchedulerEventParticipant");

            migrationBuilder.DropColumn(
                name: "MismatchedCoreVersions",
                table: "SchedulerEventParticipant");

            migrationBuilder.DropColumn(
                name: "CoreVersion",
                table: "SchedulerEventCore");

            migrationBuilder.DropColumn(
                name: "HostCoreVersions",
                table: "SchedulerEvent");

            // The last drop matches the last column that Up adds.
            migrationBuilder.DropColumn(
                name: "MismatchedCorePolicy",
                table: "SchedulerEvent");
        }
    }
}
