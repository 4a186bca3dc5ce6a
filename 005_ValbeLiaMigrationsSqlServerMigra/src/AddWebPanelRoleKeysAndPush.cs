using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    /// <inheritdoc />
    public partial class AddWebPanelRoleKeysAndPush : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The foreign key must go before its index and column, because SQL Server refuses to
            // drop a column or index that a constraint still uses.
            migrationBuilder.DropForeignKey(
                name: "FK_WebPanelUser_AtherInstanceAudioNetworkConfiguration_AtherInstanceAudioNetworkConfigurationModelId",
                table: "WebPanelUser");

            // Key targets are dropped before role keys, since each table removes its dependents
            // first so no foreign key blocks a drop.
            migrationBuilder.DropTable(
                name: "WebPanelRoleKeyTarget");

            migrationBuilder.DropTable(
                name: "WebPanelRoleKey");

            migrationBuilder.DropTable(
                name: "WebPanelRolePage");

            // The index is dropped before its column, because SQL Server won't drop an indexed
            // column.
            migrationBuilder.DropIndex(
                name: "IX_WebPanelUser_AtherInstanceAudioNetworkConfigurationModelId",
                table: "WebPanelUser");

            migrationBuilder.DropColumn(
                name: "IsDefault",
                table: "WebPanelUserRole");

            migrationBuilder.DropColumn(
                name: "AtherInstanceAudioNetworkConfigurationModelId",
                table: "WebPanelUser");

            migrationBuilder.DropColumn(
                name: "AllowedKeyTargetTypes",
                table: "InstanceWebPanel");
        }
    }
}
