using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    public partial class AddScheduler : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Undoes the scheduler schema: every scheduler table is dropped, then the two
            // port-range columns on AtherInstance. Tables are dropped in an order where tables
            // that can refer to others come first, so SQLite foreign keys don't block a drop.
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

            // SchedulerEventCore and SchedulerGroup are dropped only after the event and group
            // link tables above have gone.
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

            // SchedulerEvent and SchedulerParticipant come last because the other scheduler tables
            // point at them.
            migrationBuilder.DropTable(
                name: "SchedulerEvent");

            migrationBuilder.DropTable(
                name: "SchedulerParticipant");

            // SQLite has limited ALTER TABLE support, so EF Core may carry out each column drop by
            // rebuilding AtherInstance.
            migrationBuilder.DropColumn(
                name: "SchedulerPortRangeEnd",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "SchedulerPortRangeStart",
                table: "AtherInstance");
        }
    }
}
