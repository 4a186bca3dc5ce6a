using Microsoft.EntityFrameworkCore.Migrations;

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    public partial class WebPanelDirectorySignIn : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down undoes the migration: both directory tables and the user AuthSource column are
            // dropped, so their data is lost on rollback.
            migrationBuilder.DropTable(
                name: "WebPanelDirectory");

            migrationBuilder.DropTable(
                name: "WebPanelDirectoryGroup");

            // Dropping AuthSource leaves users without a recorded sign-in source.
            migrationBuilder.DropColumn(
                name: "AuthSource",
                table: "WebPanelUser");
        }
    }
}
