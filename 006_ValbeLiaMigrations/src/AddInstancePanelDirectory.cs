#nullable disable

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

namespace ValbeLia.Migrations;

public partial class AddInstancePanelDirectory : Migration
{
    /// <summary>
    /// Reverts this migration; the table and all panel directory rows stored in it are lost.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Table name must match the one Up creates, or rollback fails.
        migrationBuilder.DropTable("WebPanelInstanceDirectory");
    }
}
