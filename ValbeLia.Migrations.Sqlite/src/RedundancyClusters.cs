/*
 * Creates, and on rollback drops, a SQLite table of redundancy cluster rows, each tied by a
 * cascading foreign key to an AudioNetworkConfiguration row. Up adds the table and an index on
 * that key column, and Down removes both.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace ValbeLia.Migrations;

/// <summary>
/// Adds the <c>RedundancyCluster</c> table.
/// </summary>
[DbContext(typeof(AppDbContext))]
[Migration("20261115171000_RedundancyClusters")]
public partial class RedundancyClusters : Microsoft.EntityFrameworkCore.Migrations.Migration
{
    /// <summary>
    /// SQLite does not enforce the maxLength values on the TEXT columns. Autoincrement keeps ids
    /// from deleted rows from being reused.
    /// </summary>
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // The active, standby and witness instance ids are required but carry no foreign key
        // here, so the database does not check what they point to.
        migrationBuilder.CreateTable(
            name: "RedundancyCluster",
            columns: table => new
            {
                Id = table.Column<long>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                AudioNetworkConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false),
                Name = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                ActiveInstanceId = table.Column<long>(type: "INTEGER", nullable: false),
                StandbyInstanceId = table.Column<long>(type: "INTEGER", nullable: false),
                WitnessInstanceId = table.Column<long>(type: "INTEGER", nullable: false),
                VirtualIp = table.Column<string>(type: "TEXT", maxLength: 64, nullable: true),
                HoldMs = table.Column<int>(type: "INTEGER", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_RedundancyCluster", x => x.Id);
                // With cascade, deleting a configuration row also deletes its clusters.
                table.ForeignKey(
                    name: "FK_RedundancyCluster_AudioNetworkConfiguration_AudioNetworkConfigurationModelId",
                    column: x => x.AudioNetworkConfigurationModelId,
                    principalTable: "AudioNetworkConfiguration",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade);
            });

        // The index is not unique, so one configuration may own several clusters. It speeds
        // lookups by configuration and the cascade's search for child rows.
        migrationBuilder.CreateIndex(
            name: "IX_RedundancyCluster_AudioNetworkConfigurationModelId",
            table: "RedundancyCluster",
            column: "AudioNetworkConfigurationModelId");
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Dropping the table also removes its index and deletes every stored cluster row.
        migrationBuilder.DropTable(name: "RedundancyCluster");
    }
}
