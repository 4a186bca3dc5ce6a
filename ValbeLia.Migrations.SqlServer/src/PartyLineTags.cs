/*
 * Moves a SQL Server database between two ways of grouping party lines. Up runs the statements
 * that PartyLineTagsSql yields for the SqlServer dialect, then drops the PartyLineCategory table.
 * Down rebuilds that table with its identity key, cascading foreign key and unique index, then
 * runs the matching Down statements. In both directions the shared SQL runs while
 * PartyLineCategory exists.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;
using ValbeLia.MigrationSql;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    /// <inheritdoc />
    public partial class PartyLineTags : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            foreach (var sql in PartyLineTagsSql.Up(SqlDialect.SqlServer))
                migrationBuilder.Sql(sql);

            // The drop comes after the SQL above, so those statements can still reach
            // PartyLineCategory.
            migrationBuilder.DropTable(
                name: "PartyLineCategory");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "PartyLineCategory",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    PartyLineModelId = table.Column<long>(type: "bigint", nullable: false),
                    Category = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PartyLineCategory", x => x.Id);
                    // Cascade removes a party line's category rows together with its PartyLine
                    // row.
                    table.ForeignKey(
                        name: "FK_PartyLineCategory_PartyLine_PartyLineModelId",
                        column: x => x.PartyLineModelId,
                        principalTable: "PartyLine",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The unique pair stops one party line from holding the same Category twice, so an
            // insert that repeats a pair fails.
            migrationBuilder.CreateIndex(
                name: "IX_PartyLineCategory_PartyLineModelId_Category",
                table: "PartyLineCategory",
                columns: new[] { "PartyLineModelId", "Category" },
                unique: true);

            // These run after the table and index are rebuilt, so any statement aimed at
            // PartyLineCategory finds them.
            foreach (var sql in PartyLineTagsSql.Down(SqlDialect.SqlServer))
                migrationBuilder.Sql(sql);
        }
    }
}
