/*
 * Schema migration for SQLite that adds two required columns to the SystemConfiguration table in
 * Up and removes them again in Down, so rolling back restores the earlier schema.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261124054005_AddIpv6Settings")]
    public partial class AddIpv6Settings : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The default of 0 fills this non-null column for rows that already exist, so the
            // column can be added without failing on them.
            migrationBuilder.AddColumn<int>(
                name: "AddressFamilyPreference",
                table: "SystemConfiguration",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            // SQLite has no boolean type, so the flag is stored as INTEGER, and existing rows
            // start as false.
            migrationBuilder.AddColumn<bool>(
                name: "Ipv6Enabled",
                table: "SystemConfiguration",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the columns also discards any values stored in them since Up ran.
            migrationBuilder.DropColumn(
                name: "AddressFamilyPreference",
                table: "SystemConfiguration");

            migrationBuilder.DropColumn(
                name: "Ipv6Enabled",
                table: "SystemConfiguration");
        }
    }
}
