using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    /// <inheritdoc />
    public partial class AddScheduler : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Tables are dropped in dependency order: tables holding foreign keys go before the
            // tables they reference, because SQL Server refuses to drop a table that a foreign key
            // still points at. Keep that order when adding or moving drops.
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

            // SchedulerEventCore is dropped after every event child table above, and the tables
            // below come last since others reference them.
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

            migrationBuilder.DropTable(
                name: "SchedulerEvent");

            migrationBuilder.DropTable(
                name: "SchedulerParticipant");

            // The port range columns are dropped only after all scheduler tables have been
            // removed.
            migrationBuilder.DropColumn(
                name: "SchedulerPortRangeEnd",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "SchedulerPortRangeStart",
                table: "AtherInstance");
        }
    }
}
