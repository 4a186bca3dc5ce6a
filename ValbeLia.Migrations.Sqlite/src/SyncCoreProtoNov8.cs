/*
 * Schema migration that rewrites AudioRecording Format values 2 and 3 to 1 and adds a nullable
 * SipPort column to AtherInstance.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    public partial class SyncCoreProtoNov8 : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Runs inside the migration's transaction, so a failure later in Up rolls these row
            // changes back too.
            migrationBuilder.Sql(
                "UPDATE \"AudioRecording\" SET \"Format\" = 1 WHERE \"Format\" IN (2, 3);",
                suppressTransaction: false);

            // Nullable, so existing rows get null without a default.
            migrationBuilder.AddColumn<int>(
                name: "SipPort",
                table: "AtherInstance",
                type: "INTEGER",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Only removes the column; rewritten Format values stay 1.
            migrationBuilder.DropColumn(
                name: "SipPort",
                table: "AtherInstance");
        }
    }
}
