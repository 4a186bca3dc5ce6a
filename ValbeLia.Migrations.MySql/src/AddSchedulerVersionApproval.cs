using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations;

/// <inheritdoc />
[DbContext(typeof(AppDbContext))]
[Migration("20261207183835_AddSchedulerVersionApproval")]
public partial class AddSchedulerVersionApproval : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // NOT NULL with a default, so events already stored take 0 and adding the column does not
        // fail on existing rows.
        migrationBuilder.AddColumn<int>(
            name: "MismatchedCorePolicy",
            table: "SchedulerEvent",
            type: "int",
            nullable: false,
            defaultValue: 0);

        // Nullable text columns need no default, and existing rows read NULL. maxLength mirrors
        // the varchar length, so the two must change together.
        migrationBuilder.AddColumn<string>(
            name: "HostCoreVersions",
            table: "SchedulerEvent",
            type: "varchar(500)",
            maxLength: 500,
            nullable: true)
            .Annotation("MySql:CharSet", "utf8mb4");

        migrationBuilder.AddColumn<string>(
            name: "CoreVersion",
            table: "SchedulerEventCore",
            type: "varchar(100)",
            maxLength: 100,
            nullable: true)
            .Annotation("MySql:CharSet", "utf8mb4");

        migrationBuilder.AddColumn<string>(
            name: "MismatchedCoreVersions",
            table: "SchedulerEventParticipant",
            type: "varchar(500)",
            maxLength: 500,
            nullable: true)
            .Annotation("MySql:CharSet", "utf8mb4");

        // tinyint(1) is how this provider stores a bool. Existing participants start as false, so
        // none is left awaiting approval or marked as admitted after the upgrade.
        migrationBuilder.AddColumn<bool>(
            name: "AwaitingHostApproval",
            table: "SchedulerEventParticipant",
            type: "tinyint(1)",
            nullable: false,
            defaultValue: false);

        migrationBuilder.AddColumn<bool>(
            name: "AdmittedDespiteMismatch",
            table: "SchedulerEventParticipant",
            type: "tinyint(1)",
            nullable: false,
            defaultValue: false);

        migrationBuilder.AddColumn<string>(
            name: "AdminVersion",
            table: "SchedulerParticipant",
            type: "varchar(100)",
            maxLength: 100,
            nullable: true)
            .Annotation("MySql:CharSet", "utf8mb4");
    }

    // The same steps as the SQLite migration of this name.
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Columns are removed in the exact reverse of Up. Dropping them discards their data, and
        // running Up again gives only NULL or the defaults.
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

        migrationBuilder.DropColumn(
            name: "MismatchedCorePolicy",
            table: "SchedulerEvent");
    }
}
