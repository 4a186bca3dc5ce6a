/*
 * Adds the VideoRecording table through an Entity Framework Core migration, with each row tied to
 * one AtherInstanceAudioNetworkConfiguration row. Up creates the table, then a unique index over
 * the configuration and session columns. Down drops the table, undoing both steps.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations;

/// <inheritdoc />
public partial class AddVideoRecordings : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Id is an identity column that starts at 1 and grows by 1. Every column is non-nullable,
        // so each insert must supply every value. The nvarchar lengths are hard limits: a
        // RecordingName longer than 100 characters is rejected by the database.
        migrationBuilder.CreateTable(
            name: "VideoRecording",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("SqlServer:Identity", "1, 1"),
                AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                SessionId = table.Column<long>(type: "bigint", nullable: false),
                RecordingName = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                Enabled = table.Column<bool>(type: "bit", nullable: false),
                SourceKind = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: false),
                SourceSessionId = table.Column<long>(type: "bigint", nullable: false),
                Container = table.Column<string>(type: "nvarchar(10)", maxLength: 10, nullable: false),
                Codec = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: false),
                Width = table.Column<int>(type: "int", nullable: false),
                Height = table.Column<int>(type: "int", nullable: false),
                FpsNum = table.Column<int>(type: "int", nullable: false),
                FpsDen = table.Column<int>(type: "int", nullable: false),
                BitrateKbps = table.Column<int>(type: "int", nullable: false),
                Gop = table.Column<int>(type: "int", nullable: false),
                AutoStart = table.Column<bool>(type: "bit", nullable: false),
                SplitMinutes = table.Column<int>(type: "int", nullable: false),
                SplitMegabytes = table.Column<int>(type: "int", nullable: false),
                ProvisionedAt = table.Column<long>(type: "bigint", nullable: false)
            },
            constraints: table =>
            {
                // The primary key is on the generated Id alone, so the session pairing is enforced
                // separately by the index below.
                table.PrimaryKey("PK_VideoRecording", x => x.Id);
                // The AtherInstanceAudioNetworkConfiguration table must already exist when this
                // runs. With Cascade, deleting a configuration row also deletes all of its
                // recordings.
                table.ForeignKey(
                    name: "FK_VideoRecording_AtherInstanceAudioNetworkConfiguration_AtherInstanceAudioNetworkConfigurationModelId",
                    column: x => x.AtherInstanceAudioNetworkConfigurationModelId,
                    principalTable: "AtherInstanceAudioNetworkConfiguration",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade);
            });

        // No configuration can hold two recordings with the same SessionId. Inserting (5, 2) twice
        // fails, while (5, 2) and (6, 2) can coexist.
        migrationBuilder.CreateIndex(
            name: "IX_VideoRecording_AtherInstanceAudioNetworkConfigurationModelId_SessionId",
            table: "VideoRecording",
            columns: new[] { "AtherInstanceAudioNetworkConfigurationModelId", "SessionId" },
            unique: true);
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Dropping the table also removes its index, its foreign key and all recording rows.
        migrationBuilder.DropTable(
            name: "VideoRecording");
    }
}
