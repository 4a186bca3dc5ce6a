using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <inheritdoc />
    public partial class AddWebPanelExposureAndAcme : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down reverses this migration; dropping a table deletes all its rows, so stored ACME
            // accounts and web panel exposure settings are lost.
            migrationBuilder.DropTable(
                name: "AcmeAccount");

            migrationBuilder.DropTable(
                name: "InstanceWebPanel");
        }
    }
}
