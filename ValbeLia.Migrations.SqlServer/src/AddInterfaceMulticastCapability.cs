/*
 * Entity Framework Core migration for SQL Server that adds two nullable columns: a bit on network
 * interface rows and a 20-character string on instance rows. Down drops both, discarding any data
 * stored in them.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

#pragma warning disable SA1505 // Opening braces should not be followed by blank line

#pragma warning disable SA1507 // Code should not contain multiple blank lines in a row

#pragma warning disable SA1513 // Closing brace should be followed by blank line

namespace ValbeLia.Migrations.SqlServer.Migrations;
/// <inheritdoc />
[DbContext(typeof(AppDbContext))]
[Migration("20261206201319_AddInterfaceMulticastCapability")]
public partial class AddInterfaceMulticastCapability : Migration {
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder) {
        // Nullable, so existing rows get NULL here and need no default value.
        migrationBuilder.AddColumn<bool>(
            name: "MulticastCapable",
            table: "AtherInstanceNetworkInterface",
            type: "bit",
            nullable: true);

        // The column is capped at 20 characters, so longer values fail on write.
        migrationBuilder.AddColumn<string>(
            name: "CloudPlatform",
            table: "AtherInstance",
            type: "nvarchar(20)",
            maxLength: 20,
            nullable: true);
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder) {
        // The data in this column is lost and cannot be restored by reapplying Up.
        migrationBuilder.DropColumn(
            name: "MulticastCapable",
            table: "AtherInstanceNetworkInterface");

        migrationBuilder.DropColumn(
            name: "CloudPlatform",
            table: "AtherInstance");
    }
}
