using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261119150010_AddWebPanelRoleKeyPriority")]
    public partial class AddWebPanelRoleKeyPriority : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Rows that existed earlier all get Priority 0 and tie until a value is set.
            migrationBuilder.AddColumn<int>(
                name: "Priority",
                table: "WebPanelRoleKey",
                type: "int",
                nullable: false,
                defaultValue: 0);
        }

        // No provider holds this migration's steps; the column is the one its name gives.
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column loses every stored priority. Reapplying Up resets all rows to 0.
            migrationBuilder.DropColumn(
                name: "Priority",
                table: "WebPanelRoleKey");
        }
    }
}
