/*
 * Moves the SQLite schema off the PartyLineCategory table and back again, using statements that
 * PartyLineTagsSql builds for the SQLite dialect. Up runs those statements while PartyLineCategory
 * still exists and then drops it. Down rebuilds the table and its unique index first, then runs
 * the reverse statements against them.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia;
using ValbeLia.MigrationSql;
#nullable disable

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261129175541_PartyLineTags")]
    public partial class PartyLineTags : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Statements run in the order returned, each inside the migration transaction because
            // suppressTransaction is false.
            foreach (var sql in PartyLineTagsSql.Up(SqlDialect.Sqlite))
                migrationBuilder.Sql(sql, suppressTransaction: false);

            // Dropped only after the dialect SQL has run, so the table is still present while
            // those statements execute.
            migrationBuilder.DropTable(
                name: "PartyLineCategory");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Each row's PartyLineModelId references PartyLine.Id, and deleting a PartyLine
            // cascades to its category rows.
            migrationBuilder.CreateTable(
                name: "PartyLineCategory",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PartyLineModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    Category = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false)
                },
                constraints: table => { table.PrimaryKey("PK_PartyLineCategory", x => x.Id); table.ForeignKey(name: "FK_PartyLineCategory_PartyLine_PartyLineModelId", column: x => x.PartyLineModelId, principalTable: "PartyLine", principalColumn: "Id", onDelete: ReferentialAction.Cascade); });

            // Unique pair: inserting (5, "x") twice for PartyLineModelId 5 fails on the second
            // insert.
            migrationBuilder.CreateIndex(
                name: "IX_PartyLineCategory_PartyLineModelId_Category",
                table: "PartyLineCategory",
                columns: new[] { "PartyLineModelId", "Category" },
                unique: true);

            // Runs once the table and index exist again, so these statements can write into them
            // under the unique rule.
            foreach (var sql in PartyLineTagsSql.Down(SqlDialect.Sqlite))
                migrationBuilder.Sql(sql, suppressTransaction: false);
        }
    }
}
