/*
 * Entity Framework Core migration that adds an optional PublicIpAddress text column to the
 * SchedulerEventCore table when applied, and removes it when rolled back.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    /// <inheritdoc />
    public partial class AddSchedulerEventCorePublicIp : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable, so existing rows get NULL and need no default value. 45
            // characters fits the longest textual IPv6 form, which has an embedded IPv4 part.
            migrationBuilder.AddColumn<string>(
                name: "PublicIpAddress",
                table: "SchedulerEventCore",
                type: "nvarchar(45)",
                maxLength: 45,
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards any stored addresses.
            migrationBuilder.DropColumn(
                name: "PublicIpAddress",
                table: "SchedulerEventCore");
        }
    }
}
