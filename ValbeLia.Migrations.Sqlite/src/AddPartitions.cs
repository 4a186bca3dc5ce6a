using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.MigrationSql;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261129155807_AddPartitions")]
    public partial class AddPartitions : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing events and configurations land in partition 1, which is seeded below
            // before the foreign keys point at it.
            migrationBuilder.AddColumn<long>(
                name: "PartitionId",
                table: "SchedulerEvent",
                type: "INTEGER",
                nullable: false,
                defaultValue: 1L);

            // Nullable with no default, so existing CoreInstanceDefaults rows get null. The two
            // PartitionId columns instead start every existing row in partition 1.
            migrationBuilder.AddColumn<long>(
                name: "DefaultPartitionId",
                table: "CoreInstanceDefaults",
                type: "INTEGER",
                nullable: true);

            // The default of 1L must match the Id of the Partition row seeded below. The foreign
            // key to Partition is added only after that row exists, so existing rows never point
            // at a missing partition.
            migrationBuilder.AddColumn<long>(
                name: "PartitionId",
                table: "AudioNetworkConfiguration",
                type: "INTEGER",
                nullable: false,
                defaultValue: 1L);

            migrationBuilder.CreateTable(
                name: "Partition",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    IsEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsDefault = table.Column<bool>(type: "INTEGER", nullable: false),
                    ActiveConfigurationId = table.Column<long>(type: "INTEGER", nullable: true),
                    ActivatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    SortOrder = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Partition", x => x.Id);
                    // SetNull: deleting the active configuration leaves the partition with no
                    // active configuration rather than deleting the partition. With the Restrict
                    // key from AudioNetworkConfiguration back to Partition, the two tables point
                    // at each other.
                    table.ForeignKey(
                        name: "FK_Partition_AudioNetworkConfiguration_ActiveConfigurationId",
                        column: x => x.ActiveConfigurationId,
                        principalTable: "AudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                });

            migrationBuilder.CreateTable(
                name: "PartitionInstance",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PartitionId = table.Column<long>(type: "INTEGER", nullable: false),
                    AtherInstanceModelId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PartitionInstance", x => x.Id);
                    // Both keys cascade: removing either the instance or the partition removes the
                    // membership row.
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
                });

            // Id is given explicitly as 1 so that the column defaults above resolve to this row.
            // It is the only partition created here. It is enabled and marked IsDefault, and
            // starts with no active configuration until the SQL at the end of Up runs.
            migrationBuilder.InsertData(
                table: "Partition",
                columns: new[] { "Id", "ActivatedAt", "ActiveConfigurationId", "CreatedAt", "IsDefault", "IsEnabled", "Name", "SortOrder" },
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

            // Partition names are unique, so a new partition named "Default" conflicts with the
            // seeded row.
            migrationBuilder.CreateIndex(
                name: "IX_Partition_Name",
                table: "Partition",
                column: "Name",
                unique: true);

            // AtherInstanceModelId alone is not unique, so the schema lets one instance belong to
            // several partitions. This index covers lookups by instance, which the composite index
            // below cannot serve because it leads with PartitionId.
            migrationBuilder.CreateIndex(
                name: "IX_PartitionInstance_AtherInstanceModelId",
                table: "PartitionInstance",
                column: "AtherInstanceModelId");

            // Unique pair: an instance joins a given partition at most once.
            migrationBuilder.CreateIndex(
                name: "IX_PartitionInstance_PartitionId_AtherInstanceModelId",
                table: "PartitionInstance",
                columns: new[] { "PartitionId", "AtherInstanceModelId" },
                unique: true);

            // Restrict: a partition that still holds configurations cannot be deleted.
            migrationBuilder.AddForeignKey(
                name: "FK_AudioNetworkConfiguration_Partition_PartitionId",
                table: "AudioNetworkConfiguration",
                column: "PartitionId",
                principalTable: "Partition",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_CoreInstanceDefaults_Partition_DefaultPartitionId",
                table: "CoreInstanceDefaults",
                column: "DefaultPartitionId",
                principalTable: "Partition",
                principalColumn: "Id",
                onDelete: ReferentialAction.SetNull);

            // Restrict likewise blocks deleting a partition that still has scheduler events.
            migrationBuilder.AddForeignKey(
                name: "FK_SchedulerEvent_Partition_PartitionId",
                table: "SchedulerEvent",
                column: "PartitionId",
                principalTable: "Partition",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Every instance joins partition 1, which takes over the active licence configuration.
            foreach (var sql in PartitionsSql.Up(SqlDialect.Sqlite))
            {
                // Runs after the seed row, the new columns and all keys exist, so these statements
                // can rely on partition 1 and its links.
                migrationBuilder.Sql(sql);
            }
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The partition's licence configuration goes back to the active licence profile
            // before the partition tables are dropped.
            foreach (var sql in PartitionsSql.Down(SqlDialect.Sqlite))
            {
                migrationBuilder.Sql(sql);
            }

            // The keys that point into Partition are removed before the Partition table is
            // dropped.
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

            // SQLite refuses to drop a column that an index still uses, so each index goes before
            // its column.
            migrationBuilder.DropIndex(
                name: "IX_SchedulerEvent_PartitionId",
                table: "SchedulerEvent");

            migrationBuilder.DropIndex(
                name: "IX_CoreInstanceDefaults_DefaultPartitionId",
                table: "CoreInstanceDefaults");

            migrationBuilder.DropIndex(
                name: "IX_AudioNetworkConfiguration_PartitionId",
                table: "AudioNetworkConfiguration");

            // Every event's partition assignment is lost here. Running Up again puts every event
            // back in partition 1.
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
