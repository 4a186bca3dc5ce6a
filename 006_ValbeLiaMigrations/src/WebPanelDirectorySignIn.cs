using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    public partial class WebPanelDirectorySignIn : Migration
    {
        /// <summary>
        /// Reverses this migration, removing the directory tables and the per-user sign-in source
        /// column.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(name: "WebPanelDirectory");
            migrationBuilder.DropTable(name: "WebPanelDirectoryGroup");
            // Each user's recorded sign-in source is lost here and is not restored if the
            // migration is reapplied.
            migrationBuilder.DropColumn(name: "AuthSource", table: "WebPanelUser");
        }
    }
}
