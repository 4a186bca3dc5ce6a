#pragma warning disable 1591

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;
    using ValbeLia.Migrations.SqlServer;

    [DbContext(typeof(AppDbContext))]
    [Migration("20261130223830_AddSchedulerAudioAddress")]
    public partial class AddSchedulerAudioAddress : Migration {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Non-nullable, so adding the column writes the default 0 into every existing
            // SchedulerEventCore row.
            migrationBuilder.AddColumn<int>(
                name: "AudioAddressSource",
                table: "SchedulerEventCore",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Nullable, so existing SchedulerSite rows get NULL and no default is needed.
            migrationBuilder.AddColumn<string>(
                name: "SchedulerAudioAddress",
                table: "SchedulerSite",
                type: "nvarchar(45)",
                maxLength: 45,
                nullable: true);
        }

        // The same steps as the SQLite migration of this name.
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Drops run in the reverse of Up's order, and any values stored in these columns are
            // lost.
            migrationBuilder.DropColumn(
                name: "SchedulerAudioAddress",
                table: "SchedulerSite");

            migrationBuilder.DropColumn(
                name: "AudioAddressSource",
                table: "SchedulerEventCore");
        }
    }
}
