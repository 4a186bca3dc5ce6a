using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Pomelo.EntityFrameworkCore.MySql.Metadata;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261130223841_AddSchedulerAudioAddress")]
    public partial class AddSchedulerAudioAddress : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is NOT NULL, so the default is what lets it be added while
            // SchedulerEventCore already holds rows; those rows take 0.
            migrationBuilder.AddColumn<int>(
                name: "AudioAddressSource",
                table: "SchedulerEventCore",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Nullable, so existing sites hold NULL. maxLength must stay equal to the varchar(45)
            // size.
            migrationBuilder.AddColumn<string>(
                name: "SchedulerAudioAddress",
                table: "SchedulerSite",
                type: "varchar(45)",
                maxLength: 45,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");
        }

        // The same steps as the SQLite migration of this name.
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Drops run in the reverse order of Up.
            migrationBuilder.DropColumn(
                name: "SchedulerAudioAddress",
                table: "SchedulerSite");

            migrationBuilder.DropColumn(
                name: "AudioAddressSource",
                table: "SchedulerEventCore");
        }
    }
}
