/*
 * Reworks AudioStreamChannelAssociation so that each row links a source AudioEntity to a
 * destination AudioEntity instead of pointing at an outbound stream and channel index. Up drops
 * the old outbound-stream foreign key, the RemoteChannelToOutputDeviceAudio table and the
 * AudioChannelId column. It then renames two columns so their stored values carry over, and adds
 * an index and two cascading foreign keys to AudioEntity. Down undoes these steps in reverse
 * order, but the dropped data does not come back: AudioChannelId returns as 0 on every row, and
 * the recreated table is empty.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    public partial class ChangedAudioAssociationLogic : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The old constraint has to go before its column is renamed and repointed; otherwise
            // SourceEntityId would still reference OutboundStream.
            migrationBuilder.DropForeignKey(
                name: "FK_AudioStreamChannelAssociation_OutboundStream_OutboundStreamModelId",
                table: "AudioStreamChannelAssociation");

            // Dropping the table discards its rows, and Down rebuilds only its structure.
            migrationBuilder.DropTable(
                name: "RemoteChannelToOutputDeviceAudio");

            migrationBuilder.DropColumn(
                name: "AudioChannelId",
                table: "AudioStreamChannelAssociation");

            // A rename rather than a drop and add keeps each row's stored value, so an old
            // OutboundStreamModelId of 5 becomes SourceEntityId 5.
            migrationBuilder.RenameColumn(
                name: "OutboundStreamModelId",
                table: "AudioStreamChannelAssociation",
                newName: "SourceEntityId");

            // Existing channel index values likewise become DestinationEntityId values unchanged.
            migrationBuilder.RenameColumn(
                name: "OutboundStreamChannelIndex",
                table: "AudioStreamChannelAssociation",
                newName: "DestinationEntityId");

            // Renaming keeps the index name in the IX_<table>_<column> form that the model
            // snapshot expects for SourceEntityId.
            migrationBuilder.RenameIndex(
                name: "IX_AudioStreamChannelAssociation_OutboundStreamModelId",
                table: "AudioStreamChannelAssociation",
                newName: "IX_AudioStreamChannelAssociation_SourceEntityId");

            // DestinationEntityId had no index before this step; the target model declares one.
            migrationBuilder.CreateIndex(
                name: "IX_AudioStreamChannelAssociation_DestinationEntityId",
                table: "AudioStreamChannelAssociation",
                column: "DestinationEntityId");

            // With cascade, deleting an AudioEntity also deletes every association that uses it as
            // the destination.
            migrationBuilder.AddForeignKey(
                name: "FK_AudioStreamChannelAssociation_AudioEntity_DestinationEntityId",
                table: "AudioStreamChannelAssociation",
                column: "DestinationEntityId",
                principalTable: "AudioEntity",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // The source side cascades the same way, so an entity that appears on either side
            // takes the association row with it.
            migrationBuilder.AddForeignKey(
                name: "FK_AudioStreamChannelAssociation_AudioEntity_SourceEntityId",
                table: "AudioStreamChannelAssociation",
                column: "SourceEntityId",
                principalTable: "AudioEntity",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down first removes the constraints that Up added last, so the columns can be renamed
            // back.
            migrationBuilder.DropForeignKey(
                name: "FK_AudioStreamChannelAssociation_AudioEntity_DestinationEntityId",
                table: "AudioStreamChannelAssociation");

            migrationBuilder.DropForeignKey(
                name: "FK_AudioStreamChannelAssociation_AudioEntity_SourceEntityId",
                table: "AudioStreamChannelAssociation");

            // This index was created rather than renamed by Up, so it is dropped outright.
            migrationBuilder.DropIndex(
                name: "IX_AudioStreamChannelAssociation_DestinationEntityId",
                table: "AudioStreamChannelAssociation");

            // The rename happens before the old foreign key is restored at the end, so that key
            // can bind to OutboundStreamModelId.
            migrationBuilder.RenameColumn(
                name: "SourceEntityId",
                table: "AudioStreamChannelAssociation",
                newName: "OutboundStreamModelId");

            migrationBuilder.RenameColumn(
                name: "DestinationEntityId",
                table: "AudioStreamChannelAssociation",
                newName: "OutboundStreamChannelIndex");

            migrationBuilder.RenameIndex(
                name: "IX_AudioStreamChannelAssociation_SourceEntityId",
                table: "AudioStreamChannelAssociation",
                newName: "IX_AudioStreamChannelAssociation_OutboundStreamModelId");

            // The column is NOT NULL, so existing rows need a default, and each one gets 0.
            migrationBuilder.AddColumn<long>(
                name: "AudioChannelId",
                table: "AudioStreamChannelAssociation",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0L);

            migrationBuilder.CreateTable(
                name: "RemoteChannelToOutputDeviceAudio",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AudioSessionId = table.Column<long>(type: "INTEGER", nullable: false),
                    ChannelIndex = table.Column<int>(type: "INTEGER", nullable: false),
                    OutputDeviceAudioModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    OutputDeviceChannelIndex = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RemoteChannelToOutputDeviceAudio", x => x.Id);
                    // Deleting an OutputDeviceAudio row cascades to its channel mappings in this
                    // table.
                    table.ForeignKey(
                        name: "FK_RemoteChannelToOutputDeviceAudio_OutputDeviceAudio_OutputDeviceAudioModelId",
                        column: x => x.OutputDeviceAudioModelId,
                        principalTable: "OutputDeviceAudio",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateIndex(
                name: "IX_RemoteChannelToOutputDeviceAudio_OutputDeviceAudioModelId",
                table: "RemoteChannelToOutputDeviceAudio",
                column: "OutputDeviceAudioModelId");

            // The original outbound-stream link is restored last, once the column has its old name
            // again.
            migrationBuilder.AddForeignKey(
                name: "FK_AudioStreamChannelAssociation_OutboundStream_OutboundStreamModelId",
                table: "AudioStreamChannelAssociation",
                column: "OutboundStreamModelId",
                principalTable: "OutboundStream",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }
    }
}
