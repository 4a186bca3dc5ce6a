using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261207183824_AddSchedulerVersionApproval")]
    public partial class AddSchedulerVersionApproval : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<int>(
                name: "MismatchedCorePolicy",
                table: "SchedulerEvent",
                type: "int",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<string>(
                name: "HostCoreVersions",
                table: "SchedulerEvent",
                type: "nvarchar(500)",
                maxLength: 500,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "CoreVersion",
                table: "SchedulerEventCore",
                type: "nvarchar(100)",
                maxLength: 100,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "MismatchedCoreVersions",
                table: "SchedulerEventParticipant",
                type: "nvarchar(500)",
                maxLength: 500,
                nullable: true);

            migrationBuilder.AddColumn<bool>(
                name: "AwaitingHostApproval",
                table: "SchedulerEventParticipant",
                type: "bit",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "AdmittedDespiteMismatch",
                table: "SchedulerEventParticipant",
                type: "bit",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<string>(
                name: "AdminVersion",
                table: "SchedulerParticipant",
                type: "nvarchar(100)",
                maxLength: 100,
                nullable: true);
        }

        // The same steps as the SQLite migration of this name.
        protected override void Down(MigrationBuilder migrationBuilder)
        {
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
}
