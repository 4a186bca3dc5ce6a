/*
 * Adds a nullable bigint column NameConfirmedAtUtcMs to the SchedulerParticipant table on upgrade,
 * and removes it on downgrade.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    /// <inheritdoc />
    public partial class AddParticipantNameConfirmedAt : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing rows get NULL and the column needs no default value.
            migrationBuilder.AddColumn<long>(
                name: "NameConfirmedAtUtcMs",
                table: "SchedulerParticipant",
                type: "bigint",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards every value stored in it, so a later Up starts with all
            // NULLs.
            migrationBuilder.DropColumn(
                name: "NameConfirmedAtUtcMs",
                table: "SchedulerParticipant");
        }
    }
}
