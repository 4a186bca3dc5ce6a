/*
 * Entity Framework Core migration that adds a nullable bigint PartnerResourceId column to
 * SchedulerSiteResource when applied and removes it when reverted.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261120205019_AddSchedulerResourcePairing")]
    public partial class AddSchedulerResourcePairing : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing rows take NULL and no default value is needed.
            migrationBuilder.AddColumn<long>(
                name: "PartnerResourceId",
                table: "SchedulerSiteResource",
                type: "bigint",
                nullable: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Reverting discards any partner IDs already stored in this column.
            migrationBuilder.DropColumn(
                name: "PartnerResourceId",
                table: "SchedulerSiteResource");
        }
    }
}
