#pragma warning disable CA1861
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace ValbeLia.Migrations.SqlServer.Migrations;

/// <inheritdoc />
[DbContext(typeof(AppDbContext))]
[Migration("20261126140000_AddWebcams")]
public partial class AddWebcams : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Each webcam belongs to one audio network configuration. ProvisionedAt is a bigint and
        // not a date type.
        migrationBuilder.CreateTable(
            name: "Webcam",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("SqlServer:Identity", "1, 1"),
                AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                SessionId = table.Column<long>(type: "bigint", nullable: false),
                Name = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                DeviceId = table.Column<string>(type: "nvarchar(512)", maxLength: 512, nullable: false),
                DeviceName = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false),
                Width = table.Column<int>(type: "int", nullable: false),
                Height = table.Column<int>(type: "int", nullable: false),
                FpsNum = table.Column<int>(type: "int", nullable: false),
                FpsDen = table.Column<int>(type: "int", nullable: false),
                Enabled = table.Column<bool>(type: "bit", nullable: false),
                ProvisionedAt = table.Column<long>(type: "bigint", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_Webcam", x => x.Id);
                // Deleting the configuration deletes its webcams.
                table.ForeignKey(
                    name: "FK_Webcam_AtherInstanceAudioNetworkConfiguration_AtherInstanceAudioNetworkConfigurationModelId",
                    column: x => x.AtherInstanceAudioNetworkConfigurationModelId,
                    principalTable: "AtherInstanceAudioNetworkConfiguration",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade);
            });

        // A SessionId may repeat across configurations but only once within a configuration; a
        // duplicate pair fails to insert.
        migrationBuilder.CreateIndex(
            name: "IX_Webcam_AtherInstanceAudioNetworkConfigurationModelId_SessionId",
            table: "Webcam",
            columns: new[] { "AtherInstanceAudioNetworkConfigurationModelId", "SessionId" },
            unique: true);
    }

    // No provider holds this migration's steps; the webcam table is the one its name gives.
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Dropping the table also drops its index and foreign key.
        migrationBuilder.DropTable(
            name: "Webcam");
    }
}
