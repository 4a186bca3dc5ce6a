/*
 * Adds two onboarding columns to the SystemConfiguration table on MySQL, and Down drops them again
 * on rollback.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <inheritdoc />
    public partial class AddOnboardingState : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so rows that already exist get NULL here; datetime(6) keeps microsecond
            // precision.
            migrationBuilder.AddColumn<DateTimeOffset>(
                name: "OnboardingCompletedAt",
                table: "SystemConfiguration",
                type: "datetime(6)",
                nullable: true);

            // Non-nullable, so the false default is needed to fill rows that already exist;
            // tinyint(1) holds the bool.
            migrationBuilder.AddColumn<bool>(
                name: "OnboardingSkipped",
                table: "SystemConfiguration",
                type: "tinyint(1)",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping loses any stored onboarding values; running Up again resets them to NULL
            // and false.
            migrationBuilder.DropColumn(
                name: "OnboardingCompletedAt",
                table: "SystemConfiguration");

            migrationBuilder.DropColumn(
                name: "OnboardingSkipped",
                table: "SystemConfiguration");
        }
    }
}
