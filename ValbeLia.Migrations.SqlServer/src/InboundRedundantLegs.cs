/*
 * Adds a nullable self-reference to InboundStream, so one row can point at another row's Id in the
 * same table, and Down removes it in the reverse order of Up.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    /// <inheritdoc />
    [global::Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(AppDbContext))]
    [global::Microsoft.EntityFrameworkCore.Migrations.Migration("20261203132524_InboundRedundantLegs")]
    public partial class InboundRedundantLegs : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing rows get NULL and no default value is needed.
            migrationBuilder.AddColumn<long>(
                name: "RedundantOfInboundStreamId",
                table: "InboundStream",
                type: "bigint",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_InboundStream_RedundantOfInboundStreamId",
                table: "InboundStream",
                column: "RedundantOfInboundStreamId");

            // Self-referencing key: any non-null value must match an existing Id in the same
            // table.
            migrationBuilder.AddForeignKey(
                name: "FK_InboundStream_InboundStream_RedundantOfInboundStreamId",
                table: "InboundStream",
                column: "RedundantOfInboundStreamId",
                principalTable: "InboundStream",
                principalColumn: "Id");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The constraint goes first because the column cannot be dropped while the constraint
            // still references it.
            migrationBuilder.DropForeignKey(
                name: "FK_InboundStream_InboundStream_RedundantOfInboundStreamId",
                table: "InboundStream");

            migrationBuilder.DropIndex(
                name: "IX_InboundStream_RedundantOfInboundStreamId",
                table: "InboundStream");

            // Dropped last, once nothing depends on it.
            migrationBuilder.DropColumn(
                name: "RedundantOfInboundStreamId",
                table: "InboundStream");
        }
    }
}
