/*
 * Adds a non-null boolean WriteTimeReference column to the AudioRecording table and drops it on
 * rollback; the paired target model declares the same property, so both must stay in step.
 */
namespace ValbeLia.Migrations
{
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;
    using Microsoft.EntityFrameworkCore.Metadata;
    using ValbeLia;
    using ValbeLia.Models;

    public partial class AddRecordingTimeReference : Migration
    {
        /// <inheritdoc />
        protected override void Up( MigrationBuilder migrationBuilder )
        {
            // Existing rows get false, because SQLite cannot add a NOT NULL column without a
            // default.
            migrationBuilder.AddColumn<bool>(
                name: "WriteTimeReference",
                table: "AudioRecording",
                type: "INTEGER",
                nullable: false,
                defaultValue: false );
        }

        /// <inheritdoc />
        protected override void Down( MigrationBuilder migrationBuilder )
        {
            // Rolling back discards every stored flag, and re-applying resets them all to false.
            migrationBuilder.DropColumn(
                name: "WriteTimeReference",
                table: "AudioRecording" );
        }
    }
}
