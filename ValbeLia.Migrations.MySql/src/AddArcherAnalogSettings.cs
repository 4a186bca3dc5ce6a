using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261202010010_AddArcherAnalogSettings")]
    public partial class AddArcherAnalogSettings : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable, so existing instances get NULL and no default is needed.
            // With utf8mb4, 4000 characters can take up to 16000 bytes.
            migrationBuilder.AddColumn<string>(
                name: "ArcherAnalogSettings",
                table: "AtherInstance",
                type: "varchar(4000)",
                maxLength: 4000,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");
        }

        // The same steps as the SQLite migration of this name (AddArcherAnalogSettings.cs there).
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards every stored value in it.
            migrationBuilder.DropColumn(
                name: "ArcherAnalogSettings",
                table: "AtherInstance");
        }
    }
}
