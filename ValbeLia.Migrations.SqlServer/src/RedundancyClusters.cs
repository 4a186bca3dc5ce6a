/*
 * Adds a RedundancyCluster table to SQL Server, with each row tied to one
 * AudioNetworkConfiguration row and indexed by it. Down reverses Up by dropping that table.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    /// <inheritdoc />
    public partial class RedundancyClusters : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The database assigns Id starting at 1. Only VirtualIp may be null. The columns are
            // the model's (active, standby and witness instances), as in the other providers.
            migrationBuilder.CreateTable(
                name: "RedundancyCluster",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false),
                    ActiveInstanceId = table.Column<long>(type: "bigint", nullable: false),
                    StandbyInstanceId = table.Column<long>(type: "bigint", nullable: false),
                    WitnessInstanceId = table.Column<long>(type: "bigint", nullable: false),
                    VirtualIp = table.Column<string>(type: "nvarchar(64)", maxLength: 64, nullable: true),
                    HoldMs = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // Id alone is the primary key, so two clusters may share a Name within one
                    // configuration unless other code prevents it.
                    table.PrimaryKey("PK_RedundancyCluster", x => x.Id);
                    // With Cascade, deleting an AudioNetworkConfiguration row also deletes its
                    // clusters. The three instance Id columns get no foreign key in this
                    // migration, so the database does not check what they refer to.
                    table.ForeignKey(
                        name: "FK_RedundancyCluster_AudioNetworkConfiguration_AudioNetworkConfigurationModelId",
                        column: x => x.AudioNetworkConfigurationModelId,
                        principalTable: "AudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The index is not unique, so one configuration can own many clusters. It serves
            // lookups and cascade deletes by configuration.
            migrationBuilder.CreateIndex(
                name: "IX_RedundancyCluster_AudioNetworkConfigurationModelId",
                table: "RedundancyCluster",
                column: "AudioNetworkConfigurationModelId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also removes its key, foreign key and index, and every stored
            // cluster row is lost.
            migrationBuilder.DropTable(
                name: "RedundancyCluster");
        }
    }
}
