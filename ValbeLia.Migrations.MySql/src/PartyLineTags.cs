using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;
using ValbeLia.MigrationSql;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <summary>
    /// The MySQL steps of the SQLite and SQL Server migrations of this name: party line categories
    /// become tags.
    /// </summary>
    [DbContext(typeof(AppDbContext))]
    [Migration("20261129175605_PartyLineTags")]
    public partial class PartyLineTags : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Each statement from the shared builder runs as its own step, in the order Up yields
            // them. All of them run before PartyLineCategory is dropped at 261.
            foreach (var sql in PartyLineTagsSql.Up(SqlDialect.MySql))
            {
                migrationBuilder.Sql(sql);
            }

            migrationBuilder.DropTable(
                name: "PartyLineCategory");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The table is rebuilt in its former shape, so it exists when the Down statements at
            // 296 run.
            migrationBuilder.CreateTable(
                name: "PartyLineCategory",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    PartyLineModelId = table.Column<long>(type: "bigint", nullable: false),
                    Category = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PartyLineCategory", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PartyLineCategory_PartyLine_PartyLineModelId",
                        column: x => x.PartyLineModelId,
                        principalTable: "PartyLine",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // A party line holds each category at most once, and inserting a duplicate pair fails.
            // Because PartyLineModelId leads this index, the index also serves the foreign key.
            migrationBuilder.CreateIndex(
                name: "IX_PartyLineCategory_PartyLineModelId_Category",
                table: "PartyLineCategory",
                columns: new[] { "PartyLineModelId", "Category" },
                unique: true);

            foreach (var sql in PartyLineTagsSql.Down(SqlDialect.MySql))
            {
                migrationBuilder.Sql(sql);
            }
        }
    }
}
