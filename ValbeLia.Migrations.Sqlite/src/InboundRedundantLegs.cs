/*
 * Adds a nullable column to InboundStream that references another row of the same table by its Id,
 * backed by an index and a foreign key, and Down removes all three again.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261203132458_InboundRedundantLegs")]
    public partial class InboundRedundantLegs : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing rows receive null and need no default value; null means the
            // row references no other row.
            migrationBuilder.AddColumn<long>(
                name: "RedundantOfInboundStreamId",
                table: "InboundStream",
                type: "INTEGER",
                nullable: true);

            // Indexes the new column so that rows pointing at a given Id can be found without
            // scanning the table.
            migrationBuilder.CreateIndex(
                name: "IX_InboundStream_RedundantOfInboundStreamId",
                table: "InboundStream",
                column: "RedundantOfInboundStreamId");

            // With NoAction, deleting a referenced row neither cascades to nor nulls the rows that
            // point at it.
            migrationBuilder.AddForeignKey(
                name: "FK_InboundStream_InboundStream_RedundantOfInboundStreamId",
                table: "InboundStream",
                column: "RedundantOfInboundStreamId",
                principalTable: "InboundStream",
                principalColumn: "Id",
                onDelete: ReferentialAction.NoAction);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Steps run in reverse of Up, because the key and the index both depend on the column
            // dropped last.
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
