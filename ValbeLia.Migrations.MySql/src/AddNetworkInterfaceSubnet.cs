/*
 * Adds two nullable columns, a prefix length and a gateway string, to the
 * AtherInstanceNetworkInterface table in MySQL, and removes them on rollback. EF Core runs Up when
 * migrating past this migration's id and Down when rolling back below it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using ValbeLia.Data;
using System.Linq.Expressions;
using System.Text.Json;


#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261128081422_AddNetworkInterfaceSubnet")]
    public partial class AddNetworkInterfaceSubnet : Migration
    {
        public AddNetworkInterfaceSubnet()
        {
        }

        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing rows need no default value and read as null until set.
            migrationBuilder.AddColumn<int>(
                name: "PrefixLength",
                table: "AtherInstanceNetworkInterface",
                type: "int",
                nullable: true);

            // The annotation sets this column's MySQL character set to utf8mb4, with values
            // limited to 100 characters.
            migrationBuilder.AddColumn<string>(
                name: "Gateway",
                table: "AtherInstanceNetworkInterface",
                type: "varchar(100)",
                maxLength: 100,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");
        }

        // The same steps as the SQLite migration of this name.
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Columns are dropped in reverse order of Up, and any data stored in them is lost.
            migrationBuilder.DropColumn(
                name: "Gateway",
                table: "AtherInstanceNetworkInterface");

            migrationBuilder.DropColumn(
                name: "PrefixLength",
                table: "AtherInstanceNetworkInterface");
        }
    }
}
