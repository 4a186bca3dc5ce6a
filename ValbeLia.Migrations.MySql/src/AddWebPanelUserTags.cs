using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261120164926_AddWebPanelUserTags")]
    public partial class AddWebPanelUserTags : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing web panel users get NULL. Holds up to 2000 utf8mb4 characters.
            migrationBuilder.AddColumn<string>(
                name: "Tags",
                table: "WebPanelUser",
                type: "varchar(2000)",
                maxLength: 2000,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");
        }

        // The same steps as the SQL Server migration of this name.
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The stored tags are lost. Running Up again brings the column back as NULL.
            migrationBuilder.DropColumn(
                name: "Tags",
                table: "WebPanelUser");
        }
    }
}
