using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.MigrationSql;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261107000000_InitialPanelUsersToConfigurations")]
    public partial class InitialPanelUsersToConfigurations : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // A user name becomes unique per configuration, so the global index goes before the
            // SQL copies each user into every configuration.
            migrationBuilder.DropIndex(
                name: "IX_WebPanelUser_UserId",
                table: "WebPanelUser");

            // Configuration 0 marks the existing, unscoped rows until the SQL below scopes them.
            migrationBuilder.AddColumn<long>(
                name: "AudioNetworkConfigurationModelId",
                table: "WebPanelUser",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0L);

            migrationBuilder.AddColumn<long>(
                name: "AudioNetworkConfigurationModelId",
                table: "WebPanelRole",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0L);

            // A role may now belong to a configuration without an instance link.
            migrationBuilder.AlterColumn<long>(
                name: "AtherInstanceAudioNetworkConfigurationModelId",
                table: "WebPanelRole",
                type: "INTEGER",
                nullable: true,
                oldClrType: typeof(long),
                oldType: "INTEGER");

            // The new unique index is built only after this loop, so all the copies exist before
            // it checks them. A configuration left with two rows for one user name makes the index
            // creation fail.
            foreach (var sql in PanelUsersToConfigurationsSql.Up(SqlDialect.Sqlite))
            {
                migrationBuilder.Sql(sql);
            }

            migrationBuilder.CreateIndex(
                name: "IX_WebPanelUser_AudioNetworkConfigurationModelId_UserId",
                table: "WebPanelUser",
                columns: new[] { "AudioNetworkConfigurationModelId", "UserId" },
                unique: true);

            // Role names are grouped per configuration but are not unique, so one configuration
            // may still hold two roles with the same name.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRole_AudioNetworkConfigurationModelId_Name",
                table: "WebPanelRole",
                columns: new[] { "AudioNetworkConfigurationModelId", "Name" });

            // The foreign keys come after the SQL, once no row should still hold the placeholder
            // 0. Restrict means a configuration cannot be deleted while users or roles still point
            // at it.
            migrationBuilder.AddForeignKey(
                name: "FK_WebPanelRole_AudioNetworkConfiguration_AudioNetworkConfigurationModelId",
                table: "WebPanelRole",
                column: "AudioNetworkConfigurationModelId",
                principalTable: "AudioNetworkConfiguration",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_WebPanelUser_AudioNetworkConfiguration_AudioNetworkConfigurationModelId",
                table: "WebPanelUser",
                column: "AudioNetworkConfigurationModelId",
                principalTable: "AudioNetworkConfiguration",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The SQL folds the per-configuration copies back onto one row per user while the
            // configuration columns still exist.
            foreach (var sql in PanelUsersToConfigurationsSql.Down(SqlDialect.Sqlite))
            {
                migrationBuilder.Sql(sql);
            }

            migrationBuilder.DropForeignKey(
                name: "FK_WebPanelRole_AudioNetworkConfiguration_AudioNetworkConfigurationModelId",
                table: "WebPanelRole");

            migrationBuilder.DropForeignKey(
                name: "FK_WebPanelUser_AudioNetworkConfiguration_AudioNetworkConfigurationModelId",
                table: "WebPanelUser");

            migrationBuilder.DropIndex(
                name: "IX_WebPanelUser_AudioNetworkConfigurationModelId_UserId",
                table: "WebPanelUser");

            migrationBuilder.DropIndex(
                name: "IX_WebPanelRole_AudioNetworkConfigurationModelId_Name",
                table: "WebPanelRole");

            // Once these columns go, nothing records which configuration a row belonged to.
            migrationBuilder.DropColumn(
                name: "AudioNetworkConfigurationModelId",
                table: "WebPanelUser");

            migrationBuilder.DropColumn(
                name: "AudioNetworkConfigurationModelId",
                table: "WebPanelRole");

            migrationBuilder.AlterColumn<long>(
                name: "AtherInstanceAudioNetworkConfigurationModelId",
                table: "WebPanelRole",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0L,
                oldClrType: typeof(long),
                oldType: "INTEGER",
                oldNullable: true);

            // This unique index on the user name alone fails to build if the Down SQL leaves more
            // than one row with the same UserId.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelUser_UserId",
                table: "WebPanelUser",
                column: "UserId",
                unique: true);
        }
    }
}
