/*
 * Adds a table of per-instance web panel directory settings, each row tied to one AtherInstance
 * row. Up creates the table with its primary key and foreign key, then adds a unique index on the
 * instance column. The index must come after the table because it names it. Down reverses this by
 * dropping the table.
 */
#nullable disable

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

namespace ValbeLia.Migrations;

public partial class AddInstancePanelDirectory : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // The inverse of Down: an instance may override the configuration's directory
        // setting with its own.
        migrationBuilder.CreateTable(
            name: "WebPanelInstanceDirectory",
            columns: table => new
            {
                Id = table.Column<long>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                AtherInstanceModelId = table.Column<long>(type: "INTEGER", nullable: false),
                Enabled = table.Column<bool>(type: "INTEGER", nullable: false),
                Kind = table.Column<int>(type: "INTEGER", nullable: false),
                Port = table.Column<int>(type: "INTEGER", nullable: false),
                Transport = table.Column<int>(type: "INTEGER", nullable: false),
                CaCertificatePem = table.Column<string>(type: "TEXT", nullable: true),
                Domain = table.Column<string>(type: "TEXT", maxLength: 253, nullable: false),
                Host = table.Column<string>(type: "TEXT", maxLength: 253, nullable: false),
                BaseDn = table.Column<string>(type: "TEXT", maxLength: 500, nullable: false),
                BindFormat = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true),
                UserFilter = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true),
                NestedGroups = table.Column<bool>(type: "INTEGER", nullable: false),
                SessionHours = table.Column<int>(type: "INTEGER", nullable: false),
                EntraEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                EntraTenantId = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                EntraClientId = table.Column<string>(type: "TEXT", maxLength: 64, nullable: true),
                EntraAuthorityHost = table.Column<string>(type: "TEXT", maxLength: 253, nullable: true),
                EntraSessionHours = table.Column<int>(type: "INTEGER", nullable: false)
            },
            constraints: table =>
            {
                // Id is the key. SQLite accepts the Autoincrement annotation on the Id column only
                // because that column is the INTEGER primary key.
                table.PrimaryKey("PK_WebPanelInstanceDirectory", x => x.Id);
                // With Cascade, deleting an AtherInstance row also deletes its settings row.
                // Without it, such a delete would be blocked or would leave an orphan row pointing
                // at a missing instance.
                table.ForeignKey(
                    name: "FK_WebPanelInstanceDirectory_AtherInstance_AtherInstanceModelId",
                    column: x => x.AtherInstanceModelId,
                    principalTable: "AtherInstance",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade);
            });

        // Because the index is unique, each instance can have at most one settings row. Inserting
        // a second row with the same AtherInstanceModelId fails with a constraint violation.
        migrationBuilder.CreateIndex(
            name: "IX_WebPanelInstanceDirectory_AtherInstanceModelId",
            table: "WebPanelInstanceDirectory",
            column: "AtherInstanceModelId",
            unique: true);
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Dropping the table also removes its index and foreign key, so no separate DropIndex is
        // needed. Any stored settings rows are lost.
        migrationBuilder.DropTable("WebPanelInstanceDirectory");
    }
}
