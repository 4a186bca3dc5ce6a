using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using ValbeLia.Data;
namespace ValbeLia.Migrations.SqlServer.Migrations
{
    public partial class AddWebPanelExposureAndAcme : Migration
    {
        /// <summary>
        /// Reverting this migration deletes both tables outright, so every stored
        /// certificate-authority account and web panel exposure record is lost.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable("AcmeAccount");
            // Runs after the AcmeAccount drop.
            migrationBuilder.DropTable("InstanceWebPanel");
        }
    }
}
