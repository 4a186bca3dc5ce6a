/*
 * Adds a nullable bigint column NameConfirmedAtUtcMs to the SchedulerParticipant table when
 * applied, and removes it again when rolled back.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations;

public partial class AddParticipantNameConfirmedAt : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Nullable, so existing rows get null and need no default value.
        migrationBuilder.AddColumn<long>(
            name: "NameConfirmedAtUtcMs",
            table: "SchedulerParticipant",
            type: "bigint",
            nullable: true);
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Dropping the column loses any values already stored in it.
        migrationBuilder.DropColumn(
            name: "NameConfirmedAtUtcMs",
            table: "SchedulerParticipant");
    }
}
