/*
 * Adds a nullable self-referencing link to the InboundStream table, so a row can point at another
 * InboundStream row by its Id. Up adds the column, then its index, then the foreign key; Down
 * undoes them in reverse order.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable
namespace ValbeLia.Migrations.MySql.Migrations {
    public partial class InboundRedundantLegs : Migration {

        protected override void Up(MigrationBuilder migrationBuilder) {
            // Nullable, so existing rows stay valid with null and only rows that reference another
            // stream set it.
            migrationBuilder.AddColumn<long>(
                name: "RedundantOfInboundStreamId",
                table: "InboundStream",
                type: "bigint",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_InboundStream_RedundantOfInboundStreamId",
                table: "InboundStream",
                column: "RedundantOfInboundStreamId");

            // NoAction means the database neither cascades nor nulls, so deleting a stream that
            // others still reference fails.
            migrationBuilder.AddForeignKey(
                name: "FK_InboundStream_InboundStream_RedundantOfInboundStreamId",
                table: "InboundStream",
                column: "RedundantOfInboundStreamId",
                principalTable: "InboundStream",
                principalColumn: "Id",
                onDelete: ReferentialAction.NoAction);
        }

        protected override void Down(MigrationBuilder migrationBuilder) {
            // The foreign key goes first because MySQL will not drop an index a foreign key still
            // uses.
            migrationBuilder.DropForeignKey(
                name: "FK_InboundStream_InboundStream_RedundantOfInboundStreamId",
                table: "InboundStream");

            migrationBuilder.DropIndex(
                name: "IX_InboundStream_RedundantOfInboundStreamId",
                table: "InboundStream");

            migrationBuilder.DropColumn(
                name: "RedundantOfInboundStreamId",
                table: "InboundStream");
        }
    }
}
