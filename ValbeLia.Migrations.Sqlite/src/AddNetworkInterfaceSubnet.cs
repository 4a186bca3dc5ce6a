/*
 * EF Core schema migration that adds two optional columns to the AtherInstanceNetworkInterface
 * table in Up and removes them again in Down.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace ValbeLia.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261128081358_AddNetworkInterfaceSubnet")]
    public partial class AddNetworkInterfaceSubnet : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Both new columns are nullable, so rows that already exist just get NULL and no
            // default value has to be supplied.
            migrationBuilder.AddColumn<string>(
                name: "Gateway",
                table: "AtherInstanceNetworkInterface",
                type: "TEXT",
                maxLength: 100,
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "PrefixLength",
                table: "AtherInstanceNetworkInterface",
                type: "INTEGER",
                nullable: true);
        }

        /// <summary>
        /// Reverses Up by dropping both columns, and any values stored in them are lost.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "Gateway",
                table: "AtherInstanceNetworkInterface");

            migrationBuilder.DropColumn(
                name: "PrefixLength",
                table: "AtherInstanceNetworkInterface");
        }
    }
}
