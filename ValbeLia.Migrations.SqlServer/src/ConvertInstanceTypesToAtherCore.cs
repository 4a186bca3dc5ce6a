/*
 * Entity Framework Core migration that uses raw SQL to overwrite the InstanceType column on every
 * AtherInstance row, setting it to 0 when applied and to 3 when reverted.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    public partial class ConvertInstanceTypesToAtherCore : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.Sql(@"UPDATE AtherInstance SET InstanceType = 0;");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Every row becomes 3 regardless of the value it held before Up ran.
            migrationBuilder.Sql(@"UPDATE AtherInstance SET InstanceType = 3;");
        }
    }
}
