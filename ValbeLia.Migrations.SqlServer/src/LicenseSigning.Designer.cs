using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261121223301_LicenseSigning")]
    public partial class LicenseSigning : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<string>(
                name: "PreviousLicenseSigningKeyPem",
                table: "AdminIdentity",
                type: "nvarchar(4000)",
                maxLength: 4000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "LicenseSigningKeyPem",
                table: "AdminIdentity",
                type: "nvarchar(4000)",
                maxLength: 4000,
                nullable: true);

            migrationBuilder.AddColumn<long>(
                name: "LicenseSigningKeyCreatedUnixMs",
                table: "AdminIdentity",
                type: "bigint",
                nullable: false,
                defaultValue: 0L);
        }

        // The same steps as the SQLite migration of this name.
        protected override void Down(MigrationBuilder migrationBuilder)
        {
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
