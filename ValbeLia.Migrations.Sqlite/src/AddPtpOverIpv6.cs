/*
 * Entity Framework Core migration that adds a nullable boolean column, PtpOverIpv6, to the
 * AtherInstance table as a SQLite INTEGER, and whose Down step removes it again.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261124070542_AddPtpOverIpv6")]
    public partial class AddPtpOverIpv6 : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable with no default, so rows that already exist get NULL here instead of a
            // false value.
            migrationBuilder.AddColumn<bool>(
                name: "PtpOverIpv6",
                table: "AtherInstance",
                type: "INTEGER",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any values stored in it, and running Up again brings it
            // back with NULL in every row.
            migrationBuilder.DropColumn(
                name: "PtpOverIpv6",
                table: "AtherInstance");
        }
    }
}
