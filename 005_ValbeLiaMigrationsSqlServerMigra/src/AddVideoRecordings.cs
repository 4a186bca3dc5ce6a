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
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Rolling back drops the VideoRecording table, so any recordings stored in it are lost.
        migrationBuilder.DropTable(
            name: "VideoRecording");
    }
}
