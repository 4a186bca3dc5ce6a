/*
 * An EF Core migration that adds a nullable PublicIpAddress text column to SchedulerEventCore on
 * upgrade and drops it on rollback.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261126175529_AddSchedulerEventCorePublicIp")]
    public partial class AddSchedulerEventCorePublicIp : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing rows need no value; 45 characters fits the longest textual
            // IPv6 form.
            migrationBuilder.AddColumn<string>("PublicIpAddress", "SchedulerEventCore", type: "TEXT", maxLength: 45, nullable: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Any stored addresses are lost on rollback.
            migrationBuilder.DropColumn("PublicIpAddress", "SchedulerEventCore");
        }
    }
}
