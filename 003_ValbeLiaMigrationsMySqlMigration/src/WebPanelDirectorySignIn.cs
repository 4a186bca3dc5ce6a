using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <inheritdoc />
    public partial class WebPanelDirectorySignIn : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back removes directory sign-in: both directory tables go, so any directory
            // configuration and group rows stored in them are lost.
            migrationBuilder.DropTable(
                name: "WebPanelDirectory");

            migrationBuilder.DropTable(
                name: "WebPanelDirectoryGroup");

            // Dropping AuthSource erases each panel user's recorded authentication method.
            migrationBuilder.DropColumn(
                name: "AuthSource",
                table: "WebPanelUser");
        }
    }
}
