/*
 * Extends the SystemConfiguration table with two onboarding columns when this EF Core migration is
 * applied on SQLite, and removes them again on rollback.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261121221310_AddOnboardingState")]
    public partial class AddOnboardingState : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable, so rows that already exist get NULL, which leaves them with
            // no completion time recorded.
            migrationBuilder.AddColumn<DateTimeOffset>(
                name: "OnboardingCompletedAt",
                table: "SystemConfiguration",
                type: "TEXT",
                nullable: true);

            // The column is non-nullable, so existing rows need the false default to be filled in.
            migrationBuilder.AddColumn<bool>(
                name: "OnboardingSkipped",
                table: "SystemConfiguration",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back drops both columns, and whatever onboarding data they held is lost.
            migrationBuilder.DropColumn(
                name: "OnboardingCompletedAt",
                table: "SystemConfiguration");

            migrationBuilder.DropColumn(
                name: "OnboardingSkipped",
                table: "SystemConfiguration");
        }
    }
}
