using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using ValbeLia.Migrations.MySql;
using Pomelo.EntityFrameworkCore.MySql.Storage;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261126154842_AddWebPanelRoleVideo")]
    public partial class AddWebPanelRoleVideo : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing roles get NULL. Holds up to 4000 utf8mb4 characters.
            migrationBuilder.AddColumn<string>(
                name: "VideoSourcesJson",
                table: "WebPanelRole",
                type: "varchar(4000)",
                maxLength: 4000,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            // Non-null with a default of 0, so existing roles are written as 0 for both limits.
            migrationBuilder.AddColumn<int>(
                name: "MaxVideoWindows",
                table: "WebPanelRole",
                type: "int",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "MaxVideoKbps",
                table: "WebPanelRole",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Existing roles get false.
            migrationBuilder.AddColumn<bool>(
                name: "AllowCameraShare",
                table: "WebPanelRole",
                type: "tinyint(1)",
                nullable: false,
                defaultValue: false);
        }

        // The same steps as the SQL Server migration of this name.
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Columns drop in the reverse of Up's order, and the stored values are lost.
            migrationBuilder.DropColumn(
                name: "AllowCameraShare",
                table: "WebPanelRole");

            migrationBuilder.DropColumn(
                name: "MaxVideoKbps",
                table: "WebPanelRole");

            migrationBuilder.DropColumn(
                name: "MaxVideoWindows",
                table: "WebPanelRole");

            migrationBuilder.DropColumn(
                name: "VideoSourcesJson",
                table: "WebPanelRole");
        }
    }
}
