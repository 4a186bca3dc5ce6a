/*
 * Adds a LicensePool table in SQL Server, linked to IntrameshCluster rows, and removes it again.
 * Entity Framework Core runs Up when this migration is applied and Down when it is reverted, so
 * Down undoes exactly what Up creates.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261121184425_LicensePools")]
    public partial class LicensePools : Migration
    {
        public LicensePools()
        {
        }

        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The database assigns Id values on insert, starting at 1 and rising by 1. QUANTITIES
            // and HEADROOM hold up to 1000 characters of text and may be null.
            migrationBuilder.CreateTable(
                name: "LicensePool",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    IntrameshClusterModelId = table.Column<long>(type: "bigint", nullable: false),
                    QUANTITIES = table.Column<string>(type: "nvarchar(1000)", maxLength: 1000, nullable: true),
                    HEADROOM = table.Column<string>(type: "nvarchar(1000)", maxLength: 1000, nullable: true),
                    UpdatedAt = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LicensePool", x => x.Id);
                    // Because of the cascade, deleting an IntrameshCluster row also deletes its
                    // LicensePool row.
                    table.ForeignKey(
                        name: "FK_LicensePool_IntrameshCluster_IntrameshClusterModelId",
                        column: x => x.IntrameshClusterModelId,
                        principalTable: "IntrameshCluster",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The unique index allows at most one pool per cluster, so a second row with the same
            // IntrameshClusterModelId fails to insert.
            migrationBuilder.CreateIndex(
                name: "IX_LicensePool_IntrameshClusterModelId",
                table: "LicensePool",
                column: "IntrameshClusterModelId",
                unique: true);
        }

        // No provider holds this migration's steps; the pool table is the one its name gives.
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also removes its key, foreign key and index, so no separate steps
            // are needed.
            migrationBuilder.DropTable(
                name: "LicensePool");
        }
    }
}
