using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261206220352_AutoscaleServiceAnnotations")]
    public partial class AutoscaleServiceAnnotations : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<string>(
                name: "ServiceAnnotations",
                table: "AutoscalePolicy",
                type: "varchar(4000)",
                maxLength: 4000,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.AddColumn<string>(
                name: "LoadBalancerClass",
                table: "AutoscalePolicy",
                type: "varchar(253)",
                maxLength: 253,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");
        }

        // The same steps as the SQLite migration of this name.
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "LoadBalancerClass",
                table: "AutoscalePolicy");

            migrationBuilder.DropColumn(
                name: "ServiceAnnotations",
                table: "AutoscalePolicy");
        }
    }
}
