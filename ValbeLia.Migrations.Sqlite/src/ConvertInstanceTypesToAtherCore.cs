/*
 * EF Core migration that overwrites InstanceType on every AtherInstance row via raw SQL, with one
 * fixed value on upgrade and another on rollback.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261117120046_ConvertInstanceTypesToAtherCore")]
    public partial class ConvertInstanceTypesToAtherCore : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // With no WHERE clause, every row gets 0, including rows that already hold it.
            migrationBuilder.Sql("UPDATE AtherInstance SET InstanceType = 0;");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Every row gets 3, whatever value it held before Up ran.
            migrationBuilder.Sql("UPDATE AtherInstance SET InstanceType = 3;");
        }
    }
}
