/*
 * EF Core schema migration for SQLite that adds three columns to the AdminIdentity table in Up and
 * removes the same three in Down, so applying and then reverting leaves the table's column set as
 * it was.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261121223249_LicenseSigning")]
    /// <inheritdoc />
    public partial class LicenseSigning : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so rows already in the table need a value; each one gets
            // 0.
            migrationBuilder.AddColumn<long>(
                name: "LicenseSigningKeyCreatedUnixMs",
                table: "AdminIdentity",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0L);

            // The column is nullable with no default, so existing rows hold NULL until something
            // writes it.
            migrationBuilder.AddColumn<string>(
                name: "LicenseSigningKeyPem",
                table: "AdminIdentity",
                type: "TEXT",
                maxLength: 4000,
                nullable: true);

            // Same shape as the column above, and also NULL for existing rows.
            migrationBuilder.AddColumn<string>(
                name: "PreviousLicenseSigningKeyPem",
                table: "AdminIdentity",
                type: "TEXT",
                maxLength: 4000,
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Reverting discards whatever these columns hold; running Up again restores only 0 and
            // NULL.
            migrationBuilder.DropColumn(
                name: "LicenseSigningKeyCreatedUnixMs",
                table: "AdminIdentity");

            migrationBuilder.DropColumn(
                name: "LicenseSigningKeyPem",
                table: "AdminIdentity");

            migrationBuilder.DropColumn(
                name: "PreviousLicenseSigningKeyPem",
                table: "AdminIdentity");
        }
    }
}
