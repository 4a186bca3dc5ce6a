/*
 * Adds the autoscaling schema to a SQL Server database through Entity Framework Core. Up creates
 * two tables: ScaleOperation, which has many rows per cluster id with nullable Reason, Error and
 * FinishedAt columns, and AutoscalePolicy, which holds at most one settings row per
 * IntrameshCluster. Down drops both tables, reversing Up. The IntrameshCluster table must already
 * exist before Up runs, because AutoscalePolicy references it.
 */
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using AppDbContext = ValbeLia.AppDbContext;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261121190840_Autoscaling")]
    /// <inheritdoc />
    public partial class Autoscaling : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // IntrameshClusterModelId here is a plain bigint with no foreign key declared in this
            // migration. Inserting a row therefore does not check the cluster id, and deleting a
            // cluster does not cascade to these rows.
            migrationBuilder.CreateTable(
                name: "ScaleOperation",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    IntrameshClusterModelId = table.Column<long>(type: "bigint", nullable: false),
                    PodName = table.Column<string>(type: "nvarchar(253)", maxLength: 253, nullable: false),
                    Ordinal = table.Column<int>(type: "int", nullable: false),
                    Step = table.Column<int>(type: "int", nullable: false),
                    AtherInstanceModelId = table.Column<long>(type: "bigint", nullable: true),
                    Reason = table.Column<string>(type: "nvarchar(500)", maxLength: 500, nullable: true),
                    Error = table.Column<string>(type: "nvarchar(1000)", maxLength: 1000, nullable: true),
                    StartedAt = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: false),
                    UpdatedAt = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: false),
                    FinishedAt = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: true)
                },
                constraints: table =>
                {
                    // Id is an identity column with seed 1 and step 1, so the database assigns 1,
                    // 2, 3 and so on. Inserts must leave Id unset.
                    table.PrimaryKey("PK_ScaleOperation", x => x.Id);
                });

            // The key order is cluster id first, then StartedAt. A query that filters on one
            // cluster and sorts or ranges by start time can seek on this index. A query filtering
            // on StartedAt alone cannot seek on it.
            migrationBuilder.CreateIndex(
                name: "IX_ScaleOperation_IntrameshClusterModelId_StartedAt",
                table: "ScaleOperation",
                columns: new[] { "IntrameshClusterModelId", "StartedAt" });

            // Every threshold, timing, replica and port setting is a non-null int. Each row must
            // supply them all. PublicHost and NewCoreLicence are the only nullable columns in this
            // table.
            migrationBuilder.CreateTable(
                name: "AutoscalePolicy",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    IntrameshClusterModelId = table.Column<long>(type: "bigint", nullable: false),
                    Enabled = table.Column<bool>(type: "bit", nullable: false),
                    CpuThresholdPercent = table.Column<int>(type: "int", nullable: false),
                    MemoryThresholdPercent = table.Column<int>(type: "int", nullable: false),
                    SustainSeconds = table.Column<int>(type: "int", nullable: false),
                    CooldownSeconds = table.Column<int>(type: "int", nullable: false),
                    MinReplicas = table.Column<int>(type: "int", nullable: false),
                    MaxReplicas = table.Column<int>(type: "int", nullable: false),
                    Namespace = table.Column<string>(type: "nvarchar(63)", maxLength: 63, nullable: false),
                    StatefulSetName = table.Column<string>(type: "nvarchar(63)", maxLength: 63, nullable: false),
                    HeadlessServiceName = table.Column<string>(type: "nvarchar(63)", maxLength: 63, nullable: false),
                    GrpcPort = table.Column<int>(type: "int", nullable: false),
                    WebPortBase = table.Column<int>(type: "int", nullable: false),
                    Exposure = table.Column<int>(type: "int", nullable: false),
                    PublicHost = table.Column<string>(type: "nvarchar(253)", maxLength: 253, nullable: true),
                    NewCoreLicence = table.Column<string>(type: "nvarchar(1000)", maxLength: 1000, nullable: true),
                    UpdatedAt = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: false)
                },
                constraints: table =>
                {
                    // This key is the same kind of 1, 1 identity used for ScaleOperation.
                    table.PrimaryKey("PK_AutoscalePolicy", x => x.Id);
                    // An insert fails unless its cluster id matches an existing
                    // IntrameshCluster.Id. With Cascade, deleting that cluster also deletes its
                    // policy row.
                    table.ForeignKey(
                        name: "FK_AutoscalePolicy_IntrameshCluster_IntrameshClusterModelId",
                        column: x => x.IntrameshClusterModelId,
                        principalTable: "IntrameshCluster",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Because this index is unique, a second policy for the same cluster is rejected,
            // which limits each cluster to at most one row. It also serves lookups of a policy by
            // cluster id.
            migrationBuilder.CreateIndex(
                name: "IX_AutoscalePolicy_IntrameshClusterModelId",
                table: "AutoscalePolicy",
                column: "IntrameshClusterModelId",
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping this table also removes its foreign key and unique index. The
            // IntrameshCluster table itself is left in place.
            migrationBuilder.DropTable(
                name: "AutoscalePolicy");

            // Neither new table references the other, so these two drops would succeed in either
            // order.
            migrationBuilder.DropTable(
                name: "ScaleOperation");
        }
    }
}
