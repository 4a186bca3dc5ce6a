/*
 * Reshapes the PartyLine table as an Entity Framework Core migration. It makes the audio network
 * configuration reference optional, adds a nullable cluster reference and a Uuid column, and then
 * runs SQL Server statements from GlobalPartyLinesSql. That SQL runs before the IntrameshGlobal
 * flag is dropped and before the new columns are indexed and constrained. Down undoes these steps
 * in roughly reverse order and runs its own generated SQL while both old and new columns exist.
 */
#nullable disable
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.MigrationSql;
using System;

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261203041128_GlobalPartyLines")]
    public partial class GlobalPartyLines : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Makes the audio network configuration reference optional. Down restores the non-null
            // constraint with 0 as its default.
            migrationBuilder.AlterColumn<long>(
                name: "AtherInstanceAudioNetworkConfigurationModelId",
                table: "PartyLine",
                type: "bigint",
                nullable: true,
                oldClrType: typeof(long),
                oldType: "bigint");

            migrationBuilder.AddColumn<long>(
                name: "IntrameshClusterModelId",
                table: "PartyLine",
                type: "bigint",
                nullable: true);

            // Added as non-nullable with a fixed default so existing rows satisfy the constraint
            // at once.
            migrationBuilder.AddColumn<Guid>(
                name: "Uuid",
                table: "PartyLine",
                type: "uniqueidentifier",
                nullable: false,
                defaultValue: new Guid("00000000-0000-0000-0000-000000000000"));

            // Runs after the new columns exist and before IntrameshGlobal is dropped, so these
            // statements can still read the old flag while filling the new columns.
            foreach (var line in GlobalPartyLinesSql.Up(SqlDialect.SqlServer))
            {
                migrationBuilder.Sql(line);
            }

            migrationBuilder.DropColumn(
                name: "IntrameshGlobal",
                table: "PartyLine");

            migrationBuilder.CreateIndex(
                name: "IX_PartyLine_IntrameshClusterModelId",
                table: "PartyLine",
                column: "IntrameshClusterModelId");

            // Created only after the SQL step, so by then every existing row must hold a distinct
            // Uuid or creating the index fails.
            migrationBuilder.CreateIndex(
                name: "IX_PartyLine_Uuid",
                table: "PartyLine",
                column: "Uuid",
                unique: true);

            // Restrict blocks deleting a cluster that a party line still references.
            migrationBuilder.AddForeignKey(
                name: "FK_PartyLine_IntrameshCluster_IntrameshClusterModelId",
                table: "PartyLine",
                column: "IntrameshClusterModelId",
                principalTable: "IntrameshCluster",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Re-added with default false so existing rows are valid before the down SQL runs
            // against it.
            migrationBuilder.AddColumn<bool>(
                name: "IntrameshGlobal",
                table: "PartyLine",
                type: "bit",
                nullable: false,
                defaultValue: false);

            foreach (var line in GlobalPartyLinesSql.Down(SqlDialect.SqlServer))
            {
                migrationBuilder.Sql(line);
            }

            // The foreign key and both indexes are removed first because SQL Server will not drop
            // columns they still reference.
            migrationBuilder.DropForeignKey(
                name: "FK_PartyLine_IntrameshCluster_IntrameshClusterModelId",
                table: "PartyLine");

            migrationBuilder.DropIndex(
                name: "IX_PartyLine_IntrameshClusterModelId",
                table: "PartyLine");

            migrationBuilder.DropIndex(
                name: "IX_PartyLine_Uuid",
                table: "PartyLine");

            migrationBuilder.DropColumn(
                name: "IntrameshClusterModelId",
                table: "PartyLine");

            migrationBuilder.DropColumn(
                name: "Uuid",
                table: "PartyLine");

            migrationBuilder.AlterColumn<long>(
                name: "AtherInstanceAudioNetworkConfigurationModelId",
                table: "PartyLine",
                type: "bigint",
                nullable: false,
                defaultValue: 0L,
                oldClrType: typeof(long),
                oldType: "bigint",
                oldNullable: true);
        }
    }
}
