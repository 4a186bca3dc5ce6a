using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations;

/// <inheritdoc />
[DbContext(typeof(AppDbContext))]
[Migration("20261121184415_LicensePools")]
public partial class LicensePools : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // One licence pool per intramesh cluster; it goes with its cluster.
        migrationBuilder.CreateTable(
            name: "LicensePool",
            columns: table => new
            {
                Id = table.Column<long>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                IntrameshClusterModelId = table.Column<long>(type: "INTEGER", nullable: false),
                QUANTITIES = table.Column<string>(type: "TEXT", maxLength: 1000, nullable: true),
                HEADROOM = table.Column<string>(type: "TEXT", maxLength: 1000, nullable: true),
                UpdatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_LicensePool", x => x.Id);
                table.ForeignKey(
                    name: "FK_LicensePool_IntrameshCluster_IntrameshClusterModelId",
                    column: x => x.IntrameshClusterModelId,
                    principalTable: "IntrameshCluster",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade);
            });

        // This unique index is what enforces one pool per cluster, so a second pool for the same
        // cluster fails on insert.
        migrationBuilder.CreateIndex(
            name: "IX_LicensePool_IntrameshClusterModelId",
            table: "LicensePool",
            column: "IntrameshClusterModelId",
            unique: true);
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Dropping the table removes its index and foreign key with it, and every stored pool is
        // lost.
        migrationBuilder.DropTable(
            name: "LicensePool");
    }
}
