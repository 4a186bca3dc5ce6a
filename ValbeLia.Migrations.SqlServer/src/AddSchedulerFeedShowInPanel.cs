/*
 * EF Core migration that adds the non-nullable bit column ShowInPanel to SchedulerEventPartyLine
 * when applied, and removes it again when rolled back.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    /// <summary>
    /// Fügt der Tabelle <c>SchedulerEventPartyLine</c> die Spalte <c>ShowInPanel</c> (bit, Default false) hinzu.
    /// </summary>
    public partial class AddSchedulerFeedShowInPanel : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is NOT NULL, so the default of false fills the rows that already exist.
            migrationBuilder.AddColumn<bool>(
                name: "ShowInPanel",
                table: "SchedulerEventPartyLine",
                type: "bit",
                nullable: false,
                defaultValue: false);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Undoes Up, and any stored ShowInPanel values are lost.
            migrationBuilder.DropColumn(
                name: "ShowInPanel",
                table: "SchedulerEventPartyLine");
        }
    }
}
