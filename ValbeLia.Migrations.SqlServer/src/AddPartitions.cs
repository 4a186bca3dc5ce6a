/*
 * Adds partitions to the SQL Server schema as an Entity Framework Core migration. It first adds
 * partition columns to three existing tables. It then creates the Partition table and the
 * PartitionInstance link table, and seeds one default partition with Id 1. Indexes and foreign
 * keys come after that, and shared SQL scripts run last. The order matters: existing rows take
 * PartitionId 1 from the column default, and the foreign keys to Partition are added only after
 * row 1 exists, so their checks on existing data pass.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    /// <inheritdoc />
    public partial class AddPartitions : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Every existing SchedulerEvent row receives 1 here, which points at the partition
            // seeded further down.
            migrationBuilder.AddColumn<long>(
                name: "PartitionId",
                table: "SchedulerEvent",
                type: "bigint",
                nullable: false,
                defaultValue: 1L);

            // Nullable with no default, so existing rows start with no default partition and
            // nothing has to be seeded for this column.
            migrationBuilder.AddColumn<long>(
                name: "DefaultPartitionId",
                table: "CoreInstanceDefaults",
                type: "bigint",
                nullable: true);

            // As with SchedulerEvent, existing rows get 1, which is valid only because the seeded
            // partition keeps that Id.
            migrationBuilder.AddColumn<long>(
                name: "PartitionId",
                table: "AudioNetworkConfiguration",
                type: "bigint",
                nullable: false,
                defaultValue: 1L);

            // Partition and AudioNetworkConfiguration end up referencing each other: a partition
            // points at one active configuration, and each configuration carries a required
            // PartitionId.
            migrationBuilder.CreateTable(
                name: "Partition",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false),
                    IsDefault = table.Column<bool>(type: "bit", nullable: false),
                    IsEnabled = table.Column<bool>(type: "bit", nullable: false),
                    ActiveConfigurationId = table.Column<long>(type: "bigint", nullable: true),
                    ActivatedAt = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: true),
                    SortOrder = table.Column<int>(type: "int", nullable: false),
                    CreatedAt = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: false)
                },
                constraints: table =>
                {
                    // The Id identity starts at 1 and steps by 1, the same value the seed row
                    // takes explicitly.
                    table.PrimaryKey("PK_Partition", x => x.Id);
                    // Deleting the active configuration clears ActiveConfigurationId and leaves
                    // the partition in place.
                    table.ForeignKey(
                        name: "FK_Partition_AudioNetworkConfiguration_ActiveConfigurationId",
                        column: x => x.ActiveConfigurationId,
                        principalTable: "AudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                });

            // Link table between partitions and AtherInstance rows, one row per pairing.
            migrationBuilder.CreateTable(
                name: "PartitionInstance",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    PartitionId = table.Column<long>(type: "bigint", nullable: false),
                    AtherInstanceModelId = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PartitionInstance", x => x.Id);
                    // Both keys cascade, so deleting either an instance or a partition removes its
                    // link rows.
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

            // Sets Id 1 explicitly into the identity column; for such values the SQL Server
            // provider enables IDENTITY_INSERT around the insert. CreatedAt is a fixed timestamp
            // at offset zero, so the seed is the same on every database. Both IsDefault and
            // IsEnabled are true.
            migrationBuilder.InsertData(
                table: "Partition",
                columns: new[] { "Id", "ActivatedAt", "ActiveConfigurationId", "CreatedAt", "IsDefault", "IsEnabled", "Name", "SortOrder" },
                columnTypes: new[] { "bigint", "datetimeoffset", "bigint", "datetimeoffset", "bit", "bit", "nvarchar(200)", "int" },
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

            // Names must be unique, so a second partition called Default would be rejected.
            migrationBuilder.CreateIndex(
                name: "IX_Partition_Name",
                table: "Partition",
                column: "Name",
                unique: true);

            // The composite key below leads with PartitionId, so this separate index serves
            // lookups by instance alone.
            migrationBuilder.CreateIndex(
                name: "IX_PartitionInstance_AtherInstanceModelId",
                table: "PartitionInstance",
                column: "AtherInstanceModelId");

            // Stops the same instance from being linked to the same partition twice, while still
            // letting one instance belong to several partitions.
            migrationBuilder.CreateIndex(
                name: "IX_PartitionInstance_PartitionId_AtherInstanceModelId",
                table: "PartitionInstance",
                columns: new[] { "PartitionId", "AtherInstanceModelId" },
                unique: true);

            // Restrict means a partition still referenced by any configuration cannot be deleted;
            // with the SetNull key in the other direction, this avoids a cascade cycle.
            migrationBuilder.AddForeignKey(
                name: "FK_AudioNetworkConfiguration_Partition_PartitionId",
                table: "AudioNetworkConfiguration",
                column: "PartitionId",
                principalTable: "Partition",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Deleting a partition only clears this optional default instead of removing the
            // defaults row.
            migrationBuilder.AddForeignKey(
                name: "FK_CoreInstanceDefaults_Partition_DefaultPartitionId",
                table: "CoreInstanceDefaults",
                column: "DefaultPartitionId",
                principalTable: "Partition",
                principalColumn: "Id",
                onDelete: ReferentialAction.SetNull);

            // A partition with scheduler events cannot be deleted until those events are moved or
            // removed.
            migrationBuilder.AddForeignKey(
                name: "FK_SchedulerEvent_Partition_PartitionId",
                table: "SchedulerEvent",
                column: "PartitionId",
                principalTable: "Partition",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // The scripts run in the order returned, after every table, index and key above
            // exists. LicenseProfile keeps ActiveConfigurationId, which the model still has.
            foreach (var sql in ValbeLia.MigrationSql.PartitionsSql.Up(ValbeLia.MigrationSql.SqlDialect.SqlServer))
                migrationBuilder.Sql(sql);
        }
    }
}
