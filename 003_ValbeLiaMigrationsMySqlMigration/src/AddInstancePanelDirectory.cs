using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

namespace ValbeLia.Migrations.MySql.Migrations
{
    public partial class AddInstancePanelDirectory : Migration
    {
        /// <summary>
        /// Rolling back drops the whole table, so every stored panel directory row is lost.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Table name must match the one the forward step creates, or the drop fails.
            migrationBuilder.DropTable(
                name: "WebPanelInstanceDirectory");
        }
    }
}
