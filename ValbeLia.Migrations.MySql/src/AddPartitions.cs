using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;
using ValbeLia.MigrationSql;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <summary>
    /// The MySQL steps of the SQL Server migration of this name: the Default partition (Id 1), its
    /// instance membership, and the partition columns of configurations, instance defaults and
    /// scheduler events. LicenseProfile keeps ActiveConfigurationId, which the model still has.
    /// </summary>
    [DbContext(typeof(AppDbContext))]
    [Migration("20261129155830_AddPartitions")]
    public partial class AddPartitions : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing scheduler events get PartitionId 1, the Default partition seeded below. The
            // foreign key is added only after that row exists.
            migrationBuilder.AddColumn<long>(
                name: "PartitionId",
                table: "SchedulerEvent",
                type: "bigint",
                nullable: false,
                defaultValue: 1L);

            // Nullable, with no default, so existing instance defaults start without a partition.
            migrationBuilder.AddColumn<long>(
                name: "DefaultPartitionId",
                table: "CoreInstanceDefaults",
                type: "bigint",
                nullable: true);

            // Existing configurations also get PartitionId 1, which has to match the Id of the
            // seeded row.
            migrationBuilder.AddColumn<long>(
                name: "PartitionId",
                table: "AudioNetworkConfiguration",
                type: "bigint",
                nullable: false,
                defaultValue: 1L);

            // Partition and AudioNetworkConfiguration point at each other, so the reverse foreign
            // key is added only after this table exists.
            migrationBuilder.CreateTable(
                name: "Partition",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Name = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    IsEnabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    IsDefault = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    ActiveConfigurationId = table.Column<long>(type: "bigint", nullable: true),
                    ActivatedAt = table.Column<DateTimeOffset>(type: "datetime(6)", nullable: true),
                    CreatedAt = table.Column<DateTimeOffset>(type: "datetime(6)", nullable: false),
                    SortOrder = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Partition", x => x.Id);
                    // Deleting the active configuration clears the link on its partition instead
                    // of deleting the partition.
                    table.ForeignKey(
                        name: "FK_Partition_AudioNetworkConfiguration_ActiveConfigurationId",
                        column: x => x.ActiveConfigurationId,
                        principalTable: "AudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Deleting either the instance or the partition deletes the membership row.
            migrationBuilder.CreateTable(
                name: "PartitionInstance",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    PartitionId = table.Column<long>(type: "bigint", nullable: false),
                    AtherInstanceModelId = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PartitionInstance", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PartitionInstance_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_PartitionInstance_Partition_PartitionId",
                        column: x => x.PartitionId,
                        principalTable: "Partition",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // The Id is inserted explicitly into the auto-increment column, so later partitions
            // start at 2. The row must exist before the foreign keys below, or existing rows
            // holding 1 would violate them.
            migrationBuilder.InsertData(
                table: "Partition",
                columns: new[] { "Id", "ActivatedAt", "ActiveConfigurationId", "CreatedAt", "IsDefault", "IsEnabled", "Name", "SortOrder" },
                columnTypes: new[] { "bigint", "datetime(6)", "bigint", "datetime(6)", "tinyint(1)", "tinyint(1)", "varchar(200)", "int" },
                values: new object[] { 1L, null, null, new DateTimeOffset(new DateTime(2026, 11, 29, 0, 0, 0, 0, DateTimeKind.Unspecified), new TimeSpan(0, 0, 0, 0, 0)), true, true, "Default", 0 });

            migrationBuilder.CreateIndex(
                name: "IX_SchedulerEvent_PartitionId",
                table: "SchedulerEvent",
                column: "PartitionId");

            migrationBuilder.CreateIndex(
                name: "IX_CoreInstanceDefaults_DefaultPartitionId",
                table: "CoreInstanceDefaults",
                column: "DefaultPartitionId");

            migrationBuilder.CreateIndex(
                name: "IX_AudioNetworkConfiguration_PartitionId",
                table: "AudioNetworkConfiguration",
                column: "PartitionId");

            migrationBuilder.CreateIndex(
                name: "IX_Partition_ActiveConfigurationId",
                table: "Partition",
                column: "ActiveConfigurationId");

            // Partition names are unique, and the seeded row already takes "Default".
            migrationBuilder.CreateIndex(
                name: "IX_Partition_Name",
                table: "Partition",
                column: "Name",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_PartitionInstance_AtherInstanceModelId",
                table: "PartitionInstance",
                column: "AtherInstanceModelId");

            // Unique, so an instance joins a given partition at most once.
            migrationBuilder.CreateIndex(
                name: "IX_PartitionInstance_PartitionId_AtherInstanceModelId",
                table: "PartitionInstance",
                columns: new[] { "PartitionId", "AtherInstanceModelId" },
                unique: true);

            // Restrict: a partition that still has configurations cannot be deleted.
            migrationBuilder.AddForeignKey(
                name: "FK_AudioNetworkConfiguration_Partition_PartitionId",
                table: "AudioNetworkConfiguration",
                column: "PartitionId",
                principalTable: "Partition",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Deleting a partition clears DefaultPartitionId on instance defaults instead of
            // deleting them.
            migrationBuilder.AddForeignKey(
                name: "FK_CoreInstanceDefaults_Partition_DefaultPartitionId",
                table: "CoreInstanceDefaults",
                column: "DefaultPartitionId",
                principalTable: "Partition",
                principalColumn: "Id",
                onDelete: ReferentialAction.SetNull);

            // Restrict: a partition that still has scheduler events cannot be deleted.
            migrationBuilder.AddForeignKey(
                name: "FK_SchedulerEvent_Partition_PartitionId",
                table: "SchedulerEvent",
                column: "PartitionId",
                principalTable: "Partition",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Runs last, after the seeded row, tables and foreign keys all exist, so its
            // statements can rely on them.
            foreach (var sql in PartitionsSql.Up(SqlDialect.MySql))
            {
                migrationBuilder.Sql(sql);
            }
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Runs first, while the partition tables and foreign keys still exist.
            foreach (var sql in PartitionsSql.Down(SqlDialect.MySql))
            {
                migrationBuilder.Sql(sql);
            }

            // The foreign keys into Partition must go before the Partition table is dropped.
            migrationBuilder.DropForeignKey(
                name: "FK_AudioNetworkConfiguration_Partition_PartitionId",
                table: "AudioNetworkConfiguration");

            migrationBuilder.DropForeignKey(
                name: "FK_CoreInstanceDefaults_Partition_DefaultPartitionId",
                table: "CoreInstanceDefaults");

            migrationBuilder.DropForeignKey(
                name: "FK_SchedulerEvent_Partition_PartitionId",
                table: "SchedulerEvent");

            // PartitionInstance references Partition, so it is dropped first.
            migrationBuilder.DropTable(
                name: "PartitionInstance");

            migrationBuilder.DropTable(
                name: "Partition");

            // Indexes are dropped before their columns, once the foreign keys using them are gone.
            migrationBuilder.DropIndex(
                name: "IX_SchedulerEvent_PartitionId",
                table: "SchedulerEvent");

            migrationBuilder.DropIndex(
                name: "IX_CoreInstanceDefaults_DefaultPartitionId",
                table: "CoreInstanceDefaults");

            migrationBuilder.DropIndex(
                name: "IX_AudioNetworkConfiguration_PartitionId",
                table: "AudioNetworkConfiguration");

            migrationBuilder.DropColumn(
                name: "PartitionId",
                table: "SchedulerEvent");

            migrationBuilder.DropColumn(
                name: "DefaultPartitionId",
                table: "CoreInstanceDefaults");

            migrationBuilder.DropColumn(
                name: "PartitionId",
                table: "AudioNetworkConfiguration");
        }
    }
}
