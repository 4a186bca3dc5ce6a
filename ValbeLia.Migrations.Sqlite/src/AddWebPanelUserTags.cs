/*
 * Entity Framework Core migration that adds an optional Tags text column to the WebPanelUser table
 * on upgrade and removes it on rollback.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261120164909_AddWebPanelUserTags")]
    public partial class AddWebPanelUserTags : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable, so existing rows need no default value; SQLite does not
            // enforce the 2000 length itself.
            migrationBuilder.AddColumn<string>(
                name: "Tags",
                table: "WebPanelUser",
                type: "TEXT",
                maxLength: 2000,
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any tags already stored, so rolling back loses that
            // data.
            migrationBuilder.DropColumn(
                name: "Tags",
                table: "WebPanelUser");
        }
    }
}
