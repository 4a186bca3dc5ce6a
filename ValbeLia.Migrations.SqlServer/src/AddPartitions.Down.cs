/*
 * Reverses the AddPartitions migration on SQL Server by first running the SQL Server statements
 * from PartitionsSql.Down and then removing the partition tables and the partition columns that
 * three tables use to point at them. The steps are queued in order: foreign keys, then tables,
 * then indexes, then columns.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations;

public partial class AddPartitions : Migration
{
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Each raw statement is queued ahead of every schema operation below, in the order Down
        // returns it.
        foreach (var s in ValbeLia.MigrationSql.PartitionsSql.Down(ValbeLia.MigrationSql.SqlDialect.SqlServer))
            migrationBuilder.Sql(s);
        
        // The three foreign keys referencing Partition must go first, since SQL Server refuses to
        // drop a table that a foreign key still references.
        migrationBuilder.DropForeignKey(
            name: "FK_AudioNetworkConfiguration_Partition_PartitionId",
            table: "AudioNetworkConfiguration");

        migrationBuilder.DropForeignKey(
            name: "FK_CoreInstanceDefaults_Partition_DefaultPartitionId",
            table: "CoreInstanceDefaults");

        migrationBuilder.DropForeignKey(
            name: "FK_SchedulerEvent_Partition_PartitionId",
            table: "SchedulerEvent");

        migrationBuilder.DropTable(
            name: "PartitionInstance");

        migrationBuilder.DropTable(
            name: "Partition");

        migrationBuilder.DropIndex(
            name: "IX_SchedulerEvent_PartitionId",
            table: "SchedulerEvent");

        migrationBuilder.DropIndex(
            name: "IX_CoreInstanceDefaults_DefaultPartitionId",
            table: "CoreInstanceDefaults");

        migrationBuilder.DropIndex(
            name: "IX_AudioNetworkConfiguration_PartitionId",
            table: "AudioNetworkConfiguration");

        // Columns are dropped only after their indexes, because SQL Server rejects dropping a
        // column that an index still covers.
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
