#nullable disable

using Microsoft.EntityFrameworkCore.Migrations;

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <inheritdoc />
    public partial class AddWebPanelRoleKeysAndPush : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The foreign key must go before its index and column are dropped, since MySQL will
            // not drop an index or column a foreign key still uses.
            migrationBuilder.DropForeignKey(
                name: "FK_WebPanelUser_AtherInstanceAudioNetworkConfiguration_AtherIns~",
                table: "WebPanelUser");

            // Target rows are dropped before WebPanelRoleKey, presumably because they reference
            // it, so the parent table is never dropped while a child still points at it.
            migrationBuilder.DropTable(
                name: "WebPanelRoleKeyTarget");

            migrationBuilder.DropTable(
                name: "WebPanelRoleKey");

            migrationBuilder.DropTable(
                name: "WebPanelRolePage");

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
