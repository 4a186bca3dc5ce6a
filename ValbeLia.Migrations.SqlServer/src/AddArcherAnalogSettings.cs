using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261202010005_AddArcherAnalogSettings")]
    public partial class AddArcherAnalogSettings : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable, so existing instances read NULL. 4000 is the longest fixed
            // nvarchar length; anything larger needs nvarchar(max).
            migrationBuilder.AddColumn<string>(
                name: "ArcherAnalogSettings",
                table: "AtherInstance",
                type: "nvarchar(4000)",
                maxLength: 4000,
                nullable: true);
        }

        // The same steps as the MySQL migration and the SQLite AddArcherAnalogSettings.cs of this name.
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Any stored analog settings are lost on rollback.
            migrationBuilder.DropColumn(
                name: "ArcherAnalogSettings",
                table: "AtherInstance");
        }
    }
}
