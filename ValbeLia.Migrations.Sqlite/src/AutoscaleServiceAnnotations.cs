/*
 * Schema change run by EF Core's migration runner: Up extends the AutoscalePolicy table and Down
 * undoes it, so the two must stay in step, while the Migration attribute id orders it among
 * AppDbContext's other migrations.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <summary>
    /// <see cref="DbContext"/> migration that adds the nullable
    /// <c>LoadBalancerClass</c> and <c>ServiceAnnotations</c> text columns
    /// to the <c>AutoscalePolicy</c> table.
    /// </summary>
    [DbContext(typeof(AppDbContext))]
    [Migration("20261206220327_AutoscaleServiceAnnotations")]
    public partial class AutoscaleServiceAnnotations : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Being nullable, the new column gives existing rows null, so no default value is
            // needed.
            migrationBuilder.AddColumn<string>(
                name: "LoadBalancerClass",
                table: "AutoscalePolicy",
                type: "TEXT",
                maxLength: 253,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "ServiceAnnotations",
                table: "AutoscalePolicy",
                type: "TEXT",
                maxLength: 4000,
                nullable: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Removes exactly the two columns Up added, discarding any values stored in them.
            migrationBuilder.DropColumn(
                name: "LoadBalancerClass",
                table: "AutoscalePolicy");

            migrationBuilder.DropColumn(
                name: "ServiceAnnotations",
                table: "AutoscalePolicy");
        }
    }
}
