using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    /// <summary>
    /// The SQL Server steps of the MySQL and SQLite migrations of this name. The onboarding
    /// baseline looks for a pending migration whose id ends with _AddOnboardingState.
    /// </summary>
    [DbContext(typeof(AppDbContext))]
    [Migration("20261121221318_AddOnboardingState")]
    public partial class AddOnboardingState : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<bool>(
                name: "OnboardingSkipped",
                table: "SystemConfiguration",
                type: "bit",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<DateTimeOffset>(
                name: "OnboardingCompletedAt",
                table: "SystemConfiguration",
                type: "datetimeoffset",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "OnboardingCompletedAt",
                table: "SystemConfiguration");

            migrationBuilder.DropColumn(
                name: "OnboardingSkipped",
                table: "SystemConfiguration");
        }
    }
}
