using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    public partial class Autoscaling : Migration
    {
        /// <summary>
        /// Rollback for this migration; drops both autoscaling tables, returning the schema to its
        /// prior state.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Drop order matters only if one table references the other; keep it consistent with
            // Up.
            migrationBuilder.DropTable("AutoscalePolicy");

            migrationBuilder.DropTable("ScaleOperation");
        }
    }
}
