using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using AppDbContext = ValbeLia.AppDbContext;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261121190840_Autoscaling")]
    /// <inheritdoc />
    public partial class Autoscaling : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back deletes the stored autoscale policies, and their data is lost; the
            // order matters only if a foreign key ties these tables together.
            migrationBuilder.DropTable(
                name: "AutoscalePolicy");

            // The scale operation records are dropped too, so their history cannot be recovered
            // after a rollback.
            migrationBuilder.DropTable(
                name: "ScaleOperation");
        }
    }
}
