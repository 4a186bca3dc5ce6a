/*
 * Reshapes the PanelConfiguration table. Up removes the two suffixed stream-link columns along
 * with their indexes and foreign keys. It turns InboundStreamModelId and OutboundStreamModelId
 * into nullable long links to InboundStream and OutboundStream, and it adds four unsigned
 * counters. Down undoes the same steps in reverse order. In each direction, a constraint is
 * removed before the index and column it covers, and is created only after its column exists.
 * BuildTargetModel in the partial class records the schema that Up leaves behind.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    public partial class ChangePanelConfig : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The foreign keys and indexes on the suffixed columns are removed first, so that
            // nothing still refers to those columns when they are dropped.
            migrationBuilder.DropForeignKey(
                name: "FK_PanelConfiguration_InboundStream_InboundStreamModelId1",
                table: "PanelConfiguration");

            migrationBuilder.DropForeignKey(
                name: "FK_PanelConfiguration_OutboundStream_OutboundStreamModelId1",
                table: "PanelConfiguration");

            migrationBuilder.DropIndex(
                name: "IX_PanelConfiguration_InboundStreamModelId1",
                table: "PanelConfiguration");

            migrationBuilder.DropIndex(
                name: "IX_PanelConfiguration_OutboundStreamModelId1",
                table: "PanelConfiguration");

            // Dropping these two columns discards any links they held; Down re-creates them but
            // does not bring those values back.
            migrationBuilder.DropColumn(
                name: "InboundStreamModelId1",
                table: "PanelConfiguration");

            migrationBuilder.DropColumn(
                name: "OutboundStreamModelId1",
                table: "PanelConfiguration");

            // Both columns stay SQLite INTEGER, so stored values carry over unchanged. Only the
            // CLR type widens from int to long and NULL becomes allowed, which lets a panel exist
            // without a stream. For example, a row holding 5 still holds 5 afterwards.
            migrationBuilder.AlterColumn<long>(
                name: "OutboundStreamModelId",
                table: "PanelConfiguration",
                type: "INTEGER",
                nullable: true,
                oldClrType: typeof(int),
                oldType: "INTEGER");

            migrationBuilder.AlterColumn<long>(
                name: "InboundStreamModelId",
                table: "PanelConfiguration",
                type: "INTEGER",
                nullable: true,
                oldClrType: typeof(int),
                oldType: "INTEGER");

            // Each of the four new non-nullable columns needs a default so that rows already in
            // the table get a value. A panel saved before this migration reads back with
            // ListenChannelCount, ListenSessionId, TalkChannelCount and TalkSessionId all equal to
            // 0.
            migrationBuilder.AddColumn<uint>(
                name: "ListenChannelCount",
                table: "PanelConfiguration",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0u);

            migrationBuilder.AddColumn<uint>(
                name: "ListenSessionId",
                table: "PanelConfiguration",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0u);

            migrationBuilder.AddColumn<uint>(
                name: "TalkChannelCount",
                table: "PanelConfiguration",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0u);

            migrationBuilder.AddColumn<uint>(
                name: "TalkSessionId",
                table: "PanelConfiguration",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0u);

            // The indexes are created only after both columns have been altered, and the foreign
            // keys after that. No onDelete is passed, so deleting a referenced stream is not
            // cascaded to its panels.
            migrationBuilder.CreateIndex(
                name: "IX_PanelConfiguration_InboundStreamModelId",
                table: "PanelConfiguration",
                column: "InboundStreamModelId");

            migrationBuilder.CreateIndex(
                name: "IX_PanelConfiguration_OutboundStreamModelId",
                table: "PanelConfiguration",
                column: "OutboundStreamModelId");

            migrationBuilder.AddForeignKey(
                name: "FK_PanelConfiguration_InboundStream_InboundStreamModelId",
                table: "PanelConfiguration",
                column: "InboundStreamModelId",
                principalTable: "InboundStream",
                principalColumn: "Id");

            migrationBuilder.AddForeignKey(
                name: "FK_PanelConfiguration_OutboundStream_OutboundStreamModelId",
                table: "PanelConfiguration",
                column: "OutboundStreamModelId",
                principalTable: "OutboundStream",
                principalColumn: "Id");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The new foreign keys and indexes are removed before the columns they cover. After
            // that the four counters are dropped, and their values are lost.
            migrationBuilder.DropForeignKey(
                name: "FK_PanelConfiguration_InboundStream_InboundStreamModelId",
                table: "PanelConfiguration");

            migrationBuilder.DropForeignKey(
                name: "FK_PanelConfiguration_OutboundStream_OutboundStreamModelId",
                table: "PanelConfiguration");

            migrationBuilder.DropIndex(
                name: "IX_PanelConfiguration_InboundStreamModelId",
                table: "PanelConfiguration");

            migrationBuilder.DropIndex(
                name: "IX_PanelConfiguration_OutboundStreamModelId",
                table: "PanelConfiguration");

            migrationBuilder.DropColumn(
                name: "ListenChannelCount",
                table: "PanelConfiguration");

            migrationBuilder.DropColumn(
                name: "ListenSessionId",
                table: "PanelConfiguration");

            migrationBuilder.DropColumn(
                name: "TalkChannelCount",
                table: "PanelConfiguration");

            migrationBuilder.DropColumn(
                name: "TalkSessionId",
                table: "PanelConfiguration");

            // Going back to a non-nullable int column requires a default value, here 0. SQLite
            // keeps the INTEGER storage, so only the CLR type and the nullability change.
            migrationBuilder.AlterColumn<int>(
                name: "OutboundStreamModelId",
                table: "PanelConfiguration",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0,
                oldClrType: typeof(long),
                oldType: "INTEGER",
                oldNullable: true);

            migrationBuilder.AlterColumn<int>(
                name: "InboundStreamModelId",
                table: "PanelConfiguration",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0,
                oldClrType: typeof(long),
                oldType: "INTEGER",
                oldNullable: true);

            // The suffixed columns come back nullable with no default, so every existing row reads
            // NULL in them.
            migrationBuilder.AddColumn<long>(
                name: "InboundStreamModelId1",
                table: "PanelConfiguration",
                type: "INTEGER",
                nullable: true);

            migrationBuilder.AddColumn<long>(
                name: "OutboundStreamModelId1",
                table: "PanelConfiguration",
                type: "INTEGER",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_PanelConfiguration_InboundStreamModelId1",
                table: "PanelConfiguration",
                column: "InboundStreamModelId1");

            migrationBuilder.CreateIndex(
                name: "IX_PanelConfiguration_OutboundStreamModelId1",
                table: "PanelConfiguration",
                column: "OutboundStreamModelId1");

            // Like the keys in Up, these point at each stream table's Id column and pass no
            // onDelete, so the relationship stays optional with no cascading delete.
            migrationBuilder.AddForeignKey(
                name: "FK_PanelConfiguration_InboundStream_InboundStreamModelId1",
                table: "PanelConfiguration",
                column: "InboundStreamModelId1",
                principalTable: "InboundStream",
                principalColumn: "Id");

            migrationBuilder.AddForeignKey(
                name: "FK_PanelConfiguration_OutboundStream_OutboundStreamModelId1",
                table: "PanelConfiguration",
                column: "OutboundStreamModelId1",
                principalTable: "OutboundStream",
                principalColumn: "Id");
        }
    }
}
