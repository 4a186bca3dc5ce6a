/*
 * Entity Framework Core migration for MySQL that adds a required boolean ShowInPanel column to
 * SchedulerEventPartyLine and removes it on rollback.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261119223658_AddSchedulerFeedShowInPanel")]
    public partial class AddSchedulerFeedShowInPanel : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The false default fills existing rows, so the column can be non-nullable on a
            // populated table; tinyint(1) is MySQL's usual boolean storage.
            migrationBuilder.AddColumn<bool>(
                name: "ShowInPanel",
                table: "SchedulerEventPartyLine",
                type: "tinyint(1)",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards stored ShowInPanel values; running Up again resets
            // every row to false.
            migrationBuilder.DropColumn(
                name: "ShowInPanel",
                table: "SchedulerEventPartyLine");
        }
    }
}
