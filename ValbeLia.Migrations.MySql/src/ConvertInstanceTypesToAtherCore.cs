/*
 * EF Core migration for the MySQL provider that rewrites the InstanceType column of AtherInstance
 * with raw SQL: applying it sets every row to 0, and reverting it sets every row to 3.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261117120107_ConvertInstanceTypesToAtherCore")]
    public partial class ConvertInstanceTypesToAtherCore : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // There is no WHERE clause, so all rows become 0 whatever value they held before.
            migrationBuilder.Sql("UPDATE AtherInstance SET InstanceType = 0;");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Every row becomes 3, whatever value it held before Up ran.
            migrationBuilder.Sql("UPDATE AtherInstance SET InstanceType = 3;");
        }
    }
}
