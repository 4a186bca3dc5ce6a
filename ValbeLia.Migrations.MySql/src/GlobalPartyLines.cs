/*
 * Reshapes the PartyLine table on MySQL. Up makes the audio network configuration reference
 * optional, adds a nullable IntrameshCluster reference and a required Uuid column, runs the MySql
 * statements from GlobalPartyLinesSql, then drops the IntrameshGlobal flag and adds indexes and a
 * foreign key. Down undoes these steps in reverse. In both directions the SQL batch runs while
 * IntrameshGlobal and the new columns exist together, so its statements can refer to both.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;
using ValbeLia.MigrationSql;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <inheritdoc />
    public partial class GlobalPartyLines : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        protected override void Up(Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder)
        {
            // Drops the NOT NULL rule so a row may lack this reference; Down makes it required
            // again.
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

            // Every existing row receives the same default value here.
            migrationBuilder.AddColumn<Guid>(
                name: "Uuid",
                table: "PartyLine",
                type: "char(36)",
                nullable: false,
                defaultValue: new Guid("00000000-0000-0000-0000-000000000000"),
                collation: "ascii_general_ci");

            // Runs after the new columns are added and before IntrameshGlobal is dropped, so both
            // are present for these statements.
            foreach (var sql in GlobalPartyLinesSql.Up(SqlDialect.MySql))
            {
                migrationBuilder.Sql(sql);
            }

            migrationBuilder.DropColumn(
                name: "IntrameshGlobal",
                table: "PartyLine");

            migrationBuilder.CreateIndex(
                name: "IX_PartyLine_IntrameshClusterModelId",
                table: "PartyLine",
                column: "IntrameshClusterModelId");

            // Created after the SQL batch; with several rows it succeeds only if their Uuid values
            // are distinct by then.
            migrationBuilder.CreateIndex(
                name: "IX_PartyLine_Uuid",
                table: "PartyLine",
                column: "Uuid",
                unique: true);

            // Restrict makes MySQL refuse to delete an IntrameshCluster row that any PartyLine
            // still references.
            migrationBuilder.AddForeignKey(
                name: "FK_PartyLine_IntrameshCluster_IntrameshClusterModelId",
                table: "PartyLine",
                column: "IntrameshClusterModelId",
                principalTable: "IntrameshCluster",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        protected override void Down(Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder)
        {
            // Re-added before the SQL batch so its statements can use it; existing rows start as
            // false.
            migrationBuilder.AddColumn<bool>(
                name: "IntrameshGlobal",
                table: "PartyLine",
                type: "tinyint(1)",
                nullable: false,
                defaultValue: false);

            foreach (var sql in GlobalPartyLinesSql.Down(SqlDialect.MySql))
            {
                migrationBuilder.Sql(sql);
            }

            // MySQL will not drop an index that a foreign key still uses, so the key goes first.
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

            // Makes the column required again, with 0 as its default.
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
