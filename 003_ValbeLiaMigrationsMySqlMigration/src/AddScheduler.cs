using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <inheritdoc />
    public partial class AddScheduler : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Tables are dropped child-first. A table that other tables may reference through
            // foreign keys, such as SchedulerEvent, SchedulerSite or SchedulerParticipant, comes
            // after the tables that point to it. When adding a table, keep it ahead of anything it
            // references.
            migrationBuilder.DropTable(
                name: "SchedulerEventChange");

            migrationBuilder.DropTable(
                name: "SchedulerEventFeed");

            migrationBuilder.DropTable(
                name: "SchedulerEventPartyLine");

            migrationBuilder.DropTable(
                name: "SchedulerEventPartyLineRole");

            migrationBuilder.DropTable(
                name: "SchedulerEventReceive");

            migrationBuilder.DropTable(
                name: "SchedulerEventResourceBinding");

            migrationBuilder.DropTable(
                name: "SchedulerEventSite");

            migrationBuilder.DropTable(
                name: "SchedulerGroupResource");

            migrationBuilder.DropTable(
                name: "SchedulerEventCore");

            migrationBuilder.DropTable(
                name: "SchedulerGroup");

            migrationBuilder.DropTable(
                name: "SchedulerSiteResource");

            migrationBuilder.DropTable(
                name: "SchedulerEventParticipant");

            migrationBuilder.DropTable(
                name: "SchedulerSite");

            // SchedulerEvent and SchedulerParticipant go last because the event and participant
            // tables above are dropped before them.
            migrationBuilder.DropTable(
                name: "SchedulerEvent");

            migrationBuilder.DropTable(
                name: "SchedulerParticipant");

            // Dropping these columns loses the stored port ranges. Running Up again does not
            // restore them.
            migrationBuilder.DropColumn(
                name: "SchedulerPortRangeEnd",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "SchedulerPortRangeStart",
                table: "AtherInstance");
        }
    }
}
