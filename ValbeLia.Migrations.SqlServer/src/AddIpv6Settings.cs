using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261124054036_AddIpv6Settings")]
    public partial class AddIpv6Settings : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<bool>(
                name: "Ipv6Enabled",
                table: "SystemConfiguration",
                type: "bit",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<int>(
                name: "AddressFamilyPreference",
                table: "SystemConfiguration",
                type: "int",
                nullable: false,
                defaultValue: 0);
        }

        // The same steps as the SQLite migration of this name.
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "AddressFamilyPreference",
                table: "SystemConfiguration");

            migrationBuilder.DropColumn(
                name: "Ipv6Enabled",
                table: "SystemConfiguration");
        }
    }
}
