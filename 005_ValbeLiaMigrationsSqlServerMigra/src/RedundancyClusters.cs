using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261115171006_RedundancyClusters")]
    public partial class RedundancyClusters : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The database assigns Id starting at 1. Only LeaderKey may be null.
            migrationBuilder.CreateTable(
                name: "RedundancyCluster",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    UD = table.Column<long>(type: "bigint", nullable: false),
                    LeadingUserUD = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false),
                    Generation = table.Column<long>(type: "bigint", nullable: false),
                    UpdatedAt = table.Column<long>(type: "bigint", nullable: false),
                    AudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    LeaderKey = table.Column<string>(type: "nvarchar(64)", maxLength: 64, nullable: true),
                    Srv = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RedundancyCluster", x => x.Id);
                    // Cascade delete: removing an AudioNetworkConfiguration row also removes its
                    // clusters. A cluster can only reference an existing configuration Id.
                    table.ForeignKey(
                        name: "FK_RedundancyCluster_AudioNetworkConfiguration_AudioNetworkConfigurationModelId",
                        column: x => x.AudioNetworkConfigurationModelId,
                        principalTable: "AudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The index is not unique, so one configuration may have several clusters. It serves
            // lookups by configuration and the cascade delete.
            migrationBuilder.CreateIndex(
                name: "IX_RedundancyCluster_AudioNetworkConfigurationModelId",
                table: "RedundancyCluster",
                column: "AudioNetworkConfigurationModelId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also drops its keys and index, and all cluster rows are lost.
            migrationBuilder.DropTable(
                name: "RedundancyCluster");
        }
    }
}
