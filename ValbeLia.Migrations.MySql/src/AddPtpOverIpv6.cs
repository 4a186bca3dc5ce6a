/*
 * Migration that adds a nullable boolean PtpOverIpv6 column to AtherInstance when applied and
 * removes it when rolled back.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <inheritdoc />
    public partial class AddPtpOverIpv6 : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing rows get NULL and need no default; tinyint(1) is how MySQL
            // stores booleans.
            migrationBuilder.AddColumn<bool>(
                name: "PtpOverIpv6",
                table: "AtherInstance",
                type: "tinyint(1)",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Any values stored in the column are lost on rollback.
            migrationBuilder.DropColumn(
                name: "PtpOverIpv6",
                table: "AtherInstance");
        }
    }
}
