using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    public partial class AddSchedulerLockAndActivity : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_SchedulerEventChange_SchedulerEventModelId",
                table: "SchedulerEventChange");

            // SchedulerEventParticipant keeps CanInviteOthers, which the model still has.

            migrationBuilder.AddColumn<long>(
                name: "AdministratorChangeDeliveredAtUtcMs",
                table: "SchedulerEventParticipant",
                type: "bigint",
                nullable: true,
                defaultValue: null);

            migrationBuilder.AddColumn<int>(
                name: "InviteOrder",
                table: "SchedulerEventParticipant",
                type: "int",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<string>(
                name: "ChangeGuid",
                table: "SchedulerEventChange",
                type: "nvarchar(64)",
                maxLength: 64,
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<bool>(
                name: "Federated",
                table: "SchedulerEventChange",
                type: "bit",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<long>(
                name: "ReadAtUtcMs",
                table: "SchedulerEventChange",
                type: "bigint",
                nullable: true,
                defaultValue: null);

            migrationBuilder.AddColumn<int>(
                name: "ScheduleVersion",
                table: "SchedulerEventChange",
                type: "int",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<bool>(
                name: "CancelledForEveryone",
                table: "SchedulerEvent",
                type: "bit",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<long>(
                name: "HandedOverToSchedulerParticipantModelId",
                table: "SchedulerEvent",
                type: "bigint",
                nullable: true,
                defaultValue: null);

            migrationBuilder.AddColumn<bool>(
                name: "IsLocked",
                table: "SchedulerEvent",
                type: "bit",
                nullable: false,
                defaultValue: false);

            migrationBuilder.CreateIndex(
                name: "IX_SchedulerEventChange_SchedulerEventModelId_ChangeGuid",
                table: "SchedulerEventChange",
                columns: new[] { "SchedulerEventModelId", "ChangeGuid" });
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_SchedulerEventChange_SchedulerEventModelId_ChangeGuid",
                table: "SchedulerEventChange");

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

            migrationBuilder.DropColumn(
                name: "HandedOverToSchedulerParticipantModelId",
                table: "SchedulerEvent");

            migrationBuilder.DropColumn(
                name: "IsLocked",
                table: "SchedulerEvent");

            migrationBuilder.CreateIndex(
                name: "IX_SchedulerEventChange_SchedulerEventModelId",
                table: "SchedulerEventChange",
                column: "SchedulerEventModelId");
        }
    }
}
