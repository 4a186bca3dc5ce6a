/*
 * EF Core migration for MySQL that adds two nullable columns, MulticastCapable on
 * AtherInstanceNetworkInterface and CloudPlatform on AtherInstance, while Down removes the same
 * two columns.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261206201330_AddInterfaceMulticastCapability")]
    public partial class AddInterfaceMulticastCapability : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // MySQL stores the bool as tinyint(1), and because the column is nullable with no
            // default, rows that already exist get NULL.
            migrationBuilder.AddColumn<bool>(
                name: "MulticastCapable",
                table: "AtherInstanceNetworkInterface",
                type: "tinyint(1)",
                nullable: true);

            // Values may be up to 20 characters, and the annotation gives this column the utf8mb4
            // character set.
            migrationBuilder.AddColumn<string>(
                name: "CloudPlatform",
                table: "AtherInstance",
                type: "varchar(20)",
                maxLength: 20,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the columns discards any values written to them since Up ran.
            migrationBuilder.DropColumn(
                name: "MulticastCapable",
                table: "AtherInstanceNetworkInterface");

            migrationBuilder.DropColumn(
                name: "CloudPlatform",
                table: "AtherInstance");
        }
    }
}
