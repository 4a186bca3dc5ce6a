using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    /// <summary>
    /// A panel key's audio rows relate to their key and audio entity through the declared
    /// PanelKeyModelId and AudioEntityModelId (typed as the principals' keys), which the code
    /// reads and writes, not through the shadow PanelKeyId and AudioEntityId columns; the shadow
    /// columns held the stored relations, so their values move over first. An output device's
    /// DeviceUid and SampleRatesJson may be null, as the inventory refresh stores them.
    /// </summary>
    [DbContext(typeof(AppDbContext))]
    [Migration("20261214100000_PanelKeyChannelKeysAndOutputDeviceUid")]
    public partial class PanelKeyChannelKeysAndOutputDeviceUid : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Both constraints and both indexes on the shadow columns go first, because SQL Server
            // refuses to drop a column that a foreign key or an index still uses.
            migrationBuilder.DropForeignKey(
                name: "FK_PanelKeyAudioEntity_AudioEntity_AudioEntityId",
                table: "PanelKeyAudioEntity");

            migrationBuilder.DropForeignKey(
                name: "FK_PanelKeyAudioEntity_PanelKey_PanelKeyId",
                table: "PanelKeyAudioEntity");

            migrationBuilder.DropIndex(
                name: "IX_PanelKeyAudioEntity_AudioEntityId",
                table: "PanelKeyAudioEntity");

            migrationBuilder.DropIndex(
                name: "IX_PanelKeyAudioEntity_PanelKeyId",
                table: "PanelKeyAudioEntity");

            // This must run while both pairs of columns exist, since the stored relations are held
            // only in PanelKeyId and AudioEntityId. One statement updates every row; on an empty
            // table it changes nothing.
            migrationBuilder.Sql("UPDATE PanelKeyAudioEntity SET PanelKeyModelId = PanelKeyId, AudioEntityModelId = AudioEntityId;");

            // Dropped only after the copy above.
            migrationBuilder.DropColumn(
                name: "AudioEntityId",
                table: "PanelKeyAudioEntity");

            migrationBuilder.DropColumn(
                name: "PanelKeyId",
                table: "PanelKeyAudioEntity");

            // SQL Server requires a foreign key column to have the same type as the key it
            // references. While these stay int, the constraints added at the end would fail.
            migrationBuilder.AlterColumn<long>(
                name: "PanelKeyModelId",
                table: "PanelKeyAudioEntity",
                type: "bigint",
                nullable: false,
                oldClrType: typeof(int),
                oldType: "int");

            migrationBuilder.AlterColumn<long>(
                name: "AudioEntityModelId",
                table: "PanelKeyAudioEntity",
                type: "bigint",
                nullable: false,
                oldClrType: typeof(int),
                oldType: "int");

            migrationBuilder.AlterColumn<string>(
                name: "SampleRatesJson",
                table: "AtherInstanceOutputAudioDevice",
                type: "nvarchar(2000)",
                maxLength: 2000,
                nullable: true,
                oldClrType: typeof(string),
                oldType: "nvarchar(2000)",
                oldMaxLength: 2000);

            migrationBuilder.AlterColumn<string>(
                name: "DeviceUid",
                table: "AtherInstanceOutputAudioDevice",
                type: "nvarchar(1000)",
                maxLength: 1000,
                nullable: true,
                oldClrType: typeof(string),
                oldType: "nvarchar(1000)",
                oldMaxLength: 1000);

            // New indexes on the declared columns replace the ones dropped above. They serve
            // lookups and cascades by panel key or audio entity.
            migrationBuilder.CreateIndex(
                name: "IX_PanelKeyAudioEntity_AudioEntityModelId",
                table: "PanelKeyAudioEntity",
                column: "AudioEntityModelId");

            migrationBuilder.CreateIndex(
                name: "IX_PanelKeyAudioEntity_PanelKeyModelId",
                table: "PanelKeyAudioEntity",
                column: "PanelKeyModelId");

            // Cascade, as on the shadow columns before: deleting an audio entity or a panel key
            // deletes its rows here.
            migrationBuilder.AddForeignKey(
                name: "FK_PanelKeyAudioEntity_AudioEntity_AudioEntityModelId",
                table: "PanelKeyAudioEntity",
                column: "AudioEntityModelId",
                principalTable: "AudioEntity",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_PanelKeyAudioEntity_PanelKey_PanelKeyModelId",
                table: "PanelKeyAudioEntity",
                column: "PanelKeyModelId",
                principalTable: "PanelKey",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down reverses Up. The new constraints and indexes must go before the columns are
            // narrowed back to int, because the constraints need bigint.
            migrationBuilder.DropForeignKey(
                name: "FK_PanelKeyAudioEntity_AudioEntity_AudioEntityModelId",
                table: "PanelKeyAudioEntity");

            migrationBuilder.DropForeignKey(
                name: "FK_PanelKeyAudioEntity_PanelKey_PanelKeyModelId",
                table: "PanelKeyAudioEntity");

            migrationBuilder.DropIndex(
                name: "IX_PanelKeyAudioEntity_AudioEntityModelId",
                table: "PanelKeyAudioEntity");

            migrationBuilder.DropIndex(
                name: "IX_PanelKeyAudioEntity_PanelKeyModelId",
                table: "PanelKeyAudioEntity");

            // Back to int, the type the initial migration gave these columns.
            migrationBuilder.AlterColumn<int>(
                name: "PanelKeyModelId",
                table: "PanelKeyAudioEntity",
                type: "int",
                nullable: false,
                oldClrType: typeof(long),
                oldType: "bigint");

            migrationBuilder.AlterColumn<int>(
                name: "AudioEntityModelId",
                table: "PanelKeyAudioEntity",
                type: "int",
                nullable: false,
                oldClrType: typeof(long),
                oldType: "bigint");

            // A NOT NULL column added to a table that may already hold rows needs a value for
            // them. The 0 default fills them until the update below copies the real values.
            migrationBuilder.AddColumn<long>(
                name: "AudioEntityId",
                table: "PanelKeyAudioEntity",
                type: "bigint",
                nullable: false,
                defaultValue: 0L);

            migrationBuilder.AddColumn<long>(
                name: "PanelKeyId",
                table: "PanelKeyAudioEntity",
                type: "bigint",
                nullable: false,
                defaultValue: 0L);

            // Copies the relations back before their foreign keys return, so each row references
            // its own panel key and audio entity and not the default Id 0.
            migrationBuilder.Sql("UPDATE PanelKeyAudioEntity SET PanelKeyId = PanelKeyModelId, AudioEntityId = AudioEntityModelId;");

            // Back to required, as the initial migration created it. The default covers inserts
            // that omit the column.
            migrationBuilder.AlterColumn<string>(
                name: "SampleRatesJson",
                table: "AtherInstanceOutputAudioDevice",
                type: "nvarchar(2000)",
                maxLength: 2000,
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "nvarchar(2000)",
                oldMaxLength: 2000,
                oldNullable: true);

            migrationBuilder.AlterColumn<string>(
                name: "DeviceUid",
                table: "AtherInstanceOutputAudioDevice",
                type: "nvarchar(1000)",
                maxLength: 1000,
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "nvarchar(1000)",
                oldMaxLength: 1000,
                oldNullable: true);

            // The indexes and constraints on the shadow columns come back last, once those columns
            // hold their values.
            migrationBuilder.CreateIndex(
                name: "IX_PanelKeyAudioEntity_AudioEntityId",
                table: "PanelKeyAudioEntity",
                column: "AudioEntityId");

            migrationBuilder.CreateIndex(
                name: "IX_PanelKeyAudioEntity_PanelKeyId",
                table: "PanelKeyAudioEntity",
                column: "PanelKeyId");

            migrationBuilder.AddForeignKey(
                name: "FK_PanelKeyAudioEntity_AudioEntity_AudioEntityId",
                table: "PanelKeyAudioEntity",
                column: "AudioEntityId",
                principalTable: "AudioEntity",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_PanelKeyAudioEntity_PanelKey_PanelKeyId",
                table: "PanelKeyAudioEntity",
                column: "PanelKeyId",
                principalTable: "PanelKey",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }
    }
}
