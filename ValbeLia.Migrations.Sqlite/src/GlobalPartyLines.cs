/*
 * Migration that, on SQLite, adds a nullable IntrameshClusterModelId column and a required Uuid
 * column to PartyLine, runs SQL batches produced by GlobalPartyLinesSql, and then indexes both
 * columns. Down reverses this. It restores an IntrameshGlobal flag, runs the matching Down SQL,
 * drops the foreign key, indexes and columns, and makes
 * AtherInstanceAudioNetworkConfigurationModelId required again. Both directions depend on this
 * order, because the SQL runs while the added columns still exist.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.MigrationSql;

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261203041117_GlobalPartyLines")]
    public partial class GlobalPartyLines : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<long>(
                name: "IntrameshClusterModelId",
                table: "PartyLine",
                type: "INTEGER",
                nullable: true);

            migrationBuilder.AddColumn<Guid>(
                name: "Uuid",
                table: "PartyLine",
                type: "TEXT",
                nullable: false,
                defaultValue: new Guid("00000000-0000-0000-0000-000000000000"));

            // The column adds come first so that these statements can read and write both new
            // columns.
            foreach (var sql in GlobalPartyLinesSql.Up(SqlDialect.Sqlite))
            {
                migrationBuilder.Sql(sql);
            }

            // Each rebuild statement carries its own flag; when it is true, EF Core runs that
            // statement outside the migration transaction.
            foreach (var (sql, suppressTransaction) in GlobalPartyLinesSql.SqliteRebuild())
            {
                migrationBuilder.Sql(sql, suppressTransaction);
            }

            migrationBuilder.CreateIndex(
                name: "IX_PartyLine_IntrameshClusterModelId",
                table: "PartyLine",
                column: "IntrameshClusterModelId");

            // Every row present when Uuid was added took the same default, so this unique index is
            // only created after the SQL above has run.
            migrationBuilder.CreateIndex(
                name: "IX_PartyLine_Uuid",
                table: "PartyLine",
                column: "Uuid",
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The flag column is added before the Down SQL so that the statements can fill it
            // while IntrameshClusterModelId is still there.
            migrationBuilder.AddColumn<bool>(
                name: "IntrameshGlobal",
                table: "PartyLine",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            foreach (var sql in GlobalPartyLinesSql.Down(SqlDialect.Sqlite))
            {
                migrationBuilder.Sql(sql);
            }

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

            // The column becomes NOT NULL with a default of 0.
            migrationBuilder.AlterColumn<long>(
                name: "AtherInstanceAudioNetworkConfigurationModelId",
                table: "PartyLine",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0L,
                oldClrType: typeof(long),
                oldType: "INTEGER",
                oldNullable: true);
        }
    }
}
