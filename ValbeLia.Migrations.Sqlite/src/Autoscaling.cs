/*
 * Defines an Entity Framework Core migration for SQLite that adds autoscaling storage: one policy
 * table tied to the existing IntrameshCluster table and one table recording scale operations. Up
 * creates both tables and then their indexes, and Down drops both tables. Column types follow
 * SQLite storage classes: booleans and enum-like integers are stored as INTEGER, and
 * DateTimeOffset values are stored as TEXT.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261121190830_Autoscaling")]
    public partial class Autoscaling : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The inverse of Down: one autoscaling policy per intramesh cluster, and the log of
            // scale operations.
            migrationBuilder.CreateTable(
                name: "AutoscalePolicy",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    IntrameshClusterModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    Enabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    CpuThresholdPercent = table.Column<int>(type: "INTEGER", nullable: false),
                    MemoryThresholdPercent = table.Column<int>(type: "INTEGER", nullable: false),
                    SustainSeconds = table.Column<int>(type: "INTEGER", nullable: false),
                    CooldownSeconds = table.Column<int>(type: "INTEGER", nullable: false),
                    MinReplicas = table.Column<int>(type: "INTEGER", nullable: false),
                    MaxReplicas = table.Column<int>(type: "INTEGER", nullable: false),
                    Namespace = table.Column<string>(type: "TEXT", maxLength: 63, nullable: false),
                    StatefulSetName = table.Column<string>(type: "TEXT", maxLength: 63, nullable: false),
                    HeadlessServiceName = table.Column<string>(type: "TEXT", maxLength: 63, nullable: false),
                    GrpcPort = table.Column<int>(type: "INTEGER", nullable: false),
                    WebPortBase = table.Column<int>(type: "INTEGER", nullable: false),
                    Exposure = table.Column<int>(type: "INTEGER", nullable: false),
                    PublicHost = table.Column<string>(type: "TEXT", maxLength: 253, nullable: true),
                    NewCoreLicence = table.Column<string>(type: "TEXT", maxLength: 1000, nullable: true),
                    UpdatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // The Sqlite:Autoincrement annotation on Id makes SQLite hand out increasing
                    // keys and never reuse the key of a deleted policy.
                    table.PrimaryKey("PK_AutoscalePolicy", x => x.Id);
                    // With cascade delete, deleting an IntrameshCluster row also deletes its
                    // policy row, so a policy never outlives its cluster.
                    table.ForeignKey(
                        name: "FK_AutoscalePolicy_IntrameshCluster_IntrameshClusterModelId",
                        column: x => x.IntrameshClusterModelId,
                        principalTable: "IntrameshCluster",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // IntrameshClusterModelId and AtherInstanceModelId are plain integer columns here,
            // with no foreign key declared. Deleting a cluster or instance therefore leaves its
            // operation rows in place. AtherInstanceModelId may be null.
            migrationBuilder.CreateTable(
                name: "ScaleOperation",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    IntrameshClusterModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    PodName = table.Column<string>(type: "TEXT", maxLength: 253, nullable: false),
                    Ordinal = table.Column<int>(type: "INTEGER", nullable: false),
                    Step = table.Column<int>(type: "INTEGER", nullable: false),
                    AtherInstanceModelId = table.Column<long>(type: "INTEGER", nullable: true),
                    Reason = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true),
                    Error = table.Column<string>(type: "TEXT", maxLength: 1000, nullable: true),
                    StartedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    UpdatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    FinishedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // The primary key is the only constraint on this table, so nothing at the
                    // database level ties an operation row to a cluster.
                    table.PrimaryKey("PK_ScaleOperation", x => x.Id);
                });

            // Because the index is unique, each cluster has at most one policy. For example, a
            // second insert with IntrameshClusterModelId 7 fails while a row for 7 already exists.
            migrationBuilder.CreateIndex(
                name: "IX_AutoscalePolicy_IntrameshClusterModelId",
                table: "AutoscalePolicy",
                column: "IntrameshClusterModelId",
                unique: true);

            // The cluster id is the leading column and StartedAt comes second. Queries that filter
            // by one cluster and sort or range over start time can therefore read from the index
            // without scanning other clusters' rows.
            migrationBuilder.CreateIndex(
                name: "IX_ScaleOperation_IntrameshClusterModelId_StartedAt",
                table: "ScaleOperation",
                columns: new[] { "IntrameshClusterModelId", "StartedAt" });
        }

        /// <summary>
        /// Drops exactly what Up created and leaves the IntrameshCluster table untouched.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table in SQLite also removes its unique index and its foreign key to
            // IntrameshCluster.
            migrationBuilder.DropTable("AutoscalePolicy");

            // Neither new table references the other, so the two drops can run in either order.
            // This drop also removes the composite index.
            migrationBuilder.DropTable("ScaleOperation");
        }
    }
}
