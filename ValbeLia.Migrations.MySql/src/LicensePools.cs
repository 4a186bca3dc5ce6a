using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations;

[DbContext(typeof(AppDbContext))]
[Migration("20261121184434_LicensePools")]
public partial class LicensePools : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // QUANTITIES and HEADROOM are nullable and capped at 1000 characters; UpdatedAt keeps
        // microseconds through datetime(6).
        migrationBuilder.CreateTable(
            name: "LicensePool",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                IntrameshClusterModelId = table.Column<long>(type: "bigint", nullable: false),
                QUANTITIES = table.Column<string>(type: "varchar(1000)", maxLength: 1000, nullable: true)
                    .Annotation("MySql:CharSet", "utf8mb4"),
                HEADROOM = table.Column<string>(type: "varchar(1000)", maxLength: 1000, nullable: true)
                    .Annotation("MySql:CharSet", "utf8mb4"),
                UpdatedAt = table.Column<DateTimeOffset>(type: "datetime(6)", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_LicensePool", x => x.Id);
                // Deleting a cluster deletes its pool.
                table.ForeignKey(
                    name: "FK_LicensePool_IntrameshCluster_IntrameshClusterModelId",
                    column: x => x.IntrameshClusterModelId,
                    principalTable: "IntrameshCluster",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade);
            })
            .Annotation("MySql:CharSet", "utf8mb4");

        // Unique, so each cluster has at most one pool; a second row for the same cluster is
        // rejected.
        migrationBuilder.CreateIndex(
            name: "IX_LicensePool_IntrameshClusterModelId",
            table: "LicensePool",
            column: "IntrameshClusterModelId",
            unique: true);
    }

    // No provider holds this migration's steps; the pool table is the one its name gives.
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Only the pool table goes; IntrameshCluster comes from the earlier IntrameshClusters
        // migration and stays.
        migrationBuilder.DropTable(
            name: "LicensePool");
    }
}
