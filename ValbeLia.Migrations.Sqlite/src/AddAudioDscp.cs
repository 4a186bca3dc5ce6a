/*
 * Adds a required integer AudioDscp column, defaulting to 46, to the CoreInstanceDefaults and
 * AtherInstance tables, and drops both columns on rollback.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261130003023_AddAudioDscp")]
    public partial class AddAudioDscp : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Rows that already exist receive 46, because a non-nullable column needs a value for
            // every existing row.
            migrationBuilder.AddColumn<int>(
                name: "AudioDscp",
                table: "CoreInstanceDefaults",
                type: "INTEGER",
                nullable: false,
                defaultValue: 46);

            // Uses the same definition as above, so existing instances start with the same value
            // as the defaults table.
            migrationBuilder.AddColumn<int>(
                name: "AudioDscp",
                table: "AtherInstance",
                type: "INTEGER",
                nullable: false,
                defaultValue: 46);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the columns discards any values stored after Up; applying Up again resets
            // them to 46.
            migrationBuilder.DropColumn(
                name: "AudioDscp",
                table: "CoreInstanceDefaults");

            migrationBuilder.DropColumn(
                name: "AudioDscp",
                table: "AtherInstance");
        }
    }
}
