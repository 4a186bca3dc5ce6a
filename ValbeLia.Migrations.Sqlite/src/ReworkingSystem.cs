/*
 * Moves the SQLite schema from per-instance AudioConfiguration rows and two direct network
 * configuration columns on AtherInstance to an AtherInstanceAudioNetworkConfiguration link table,
 * and re-points ten item tables at link rows; the designer partial's BuildTargetModel holds the
 * resulting model. Up runs as one ordered script. It snapshots the data it still needs into two
 * temp tables and turns foreign keys off. It then drops and renames, creates and fills the link
 * table, and rewrites each item's reference. Last, it drops the snapshots and turns foreign keys
 * back on. Down restores the earlier tables, columns, indexes and foreign keys but copies no rows
 * back, so AudioConfiguration comes back empty and the re-added AtherInstance columns hold 0 and
 * null.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    public partial class ReworkingSystem : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The direct link from an instance to a network configuration through
            // AudioNetworkConfigurationModelId1; its pairs are copied into a temp table further
            // down before the column itself goes.
            migrationBuilder.DropForeignKey(
                name: "FK_AtherInstance_AudioNetworkConfiguration_AudioNetworkConfigurationModelId1",
                table: "AtherInstance");

            // Each of the four stream and device tables referenced AudioConfiguration with a
            // cascading foreign key, and these drops let that table be removed.
            migrationBuilder.DropForeignKey(
                name: "FK_InboundStream_AudioConfiguration_AudioConfigurationModelId",
                table: "InboundStream");

            migrationBuilder.DropForeignKey(
                name: "FK_InputDeviceAudioStream_AudioConfiguration_AudioConfigurationModelId",
                table: "InputDeviceAudioStream");

            migrationBuilder.DropForeignKey(
                name: "FK_OutboundStream_AudioConfiguration_AudioConfigurationModelId",
                table: "OutboundStream");

            migrationBuilder.DropForeignKey(
                name: "FK_OutputDeviceAudio_AudioConfiguration_AudioConfigurationModelId",
                table: "OutputDeviceAudio");

            // SQLite applies the foreign key drops above only when it rebuilds those tables at the
            // end, so foreign keys stay off until the items are moved below: the drop would delete
            // the stream and device rows that still cascade from AudioConfiguration, and moving them
            // would fail on its missing table. Its rows are lost; only each row's instance is kept.
            migrationBuilder.Sql(
                "CREATE TEMP TABLE \"AudioConfigurationInstances\" AS SELECT \"Id\", \"AtherInstanceModelId\" FROM \"AudioConfiguration\";");

            migrationBuilder.Sql("PRAGMA foreign_keys = 0;", suppressTransaction: true);

            // After this drop, the pairing of each AudioConfiguration Id with its instance exists
            // only in the temp table made above, which the item rewrite near the end reads.
            migrationBuilder.DropTable(
                name: "AudioConfiguration");

            // The target model has no index on the renamed item columns, so the indexes on the old
            // columns are removed rather than carried along by the rename.
            migrationBuilder.DropIndex(
                name: "IX_OutputDeviceAudio_AudioConfigurationModelId",
                table: "OutputDeviceAudio");

            migrationBuilder.DropIndex(
                name: "IX_OutboundStream_AudioConfigurationModelId",
                table: "OutboundStream");

            migrationBuilder.DropIndex(
                name: "IX_InputDeviceAudioStream_AudioConfigurationModelId",
                table: "InputDeviceAudioStream");

            migrationBuilder.DropIndex(
                name: "IX_InboundStream_AudioConfigurationModelId",
                table: "InboundStream");

            // The column this index covers is dropped just below, so the index goes first.
            migrationBuilder.DropIndex(
                name: "IX_AtherInstance_AudioNetworkConfigurationModelId1",
                table: "AtherInstance");

            // Collects every instance and network configuration pair from both old columns while
            // they still exist. For instance 7 with AudioNetworkConfigurationModelId 3 and
            // AudioNetworkConfigurationModelId1 5 this yields (7,5) and (7,3); when both hold 3,
            // UNION keeps a single (7,3); a null in AudioNetworkConfigurationModelId1 adds no row.
            migrationBuilder.Sql(
                "CREATE TEMP TABLE \"AtherInstanceNetworkPairs\" AS " +
                "SELECT \"Id\" AS \"AtherInstanceModelId\", \"AudioNetworkConfigurationModelId1\" AS \"AudioNetworkConfigurationModelId\" " +
                "FROM \"AtherInstance\" WHERE \"AudioNetworkConfigurationModelId1\" IS NOT NULL " +
                "UNION SELECT \"Id\", \"AudioNetworkConfigurationModelId\" FROM \"AtherInstance\";");

            // Both old columns are dropped only after the pair snapshot above has read them.
            migrationBuilder.DropColumn(
                name: "AudioNetworkConfigurationModelId",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "AudioNetworkConfigurationModelId1",
                table: "AtherInstance");

            // Renaming keeps each existing value, so rows still hold ids from the dropped
            // AudioConfiguration table until they are moved onto their instance's link row below.
            // No foreign key is added, so nothing checks that the ids match.
            migrationBuilder.RenameColumn(
                name: "AudioConfigurationModelId",
                table: "ToneChannel",
                newName: "AtherInstanceAudioNetworkConfigurationModelId");

            migrationBuilder.RenameColumn(
                name: "AudioConfigurationModelId",
                table: "PartyLine",
                newName: "AtherInstanceAudioNetworkConfigurationModelId");

            migrationBuilder.RenameColumn(
                name: "AudioConfigurationModelId",
                table: "PanelConfiguration",
                newName: "AtherInstanceAudioNetworkConfigurationModelId");

            migrationBuilder.RenameColumn(
                name: "AudioConfigurationModelId",
                table: "OutputDeviceAudio",
                newName: "AtherInstanceAudioNetworkConfigurationModelId");

            migrationBuilder.RenameColumn(
                name: "AudioConfigurationModelId",
                table: "OutboundStream",
                newName: "AtherInstanceAudioNetworkConfigurationModelId");

            migrationBuilder.RenameColumn(
                name: "AudioConfigurationModelId",
                table: "InputDeviceAudioStream",
                newName: "AtherInstanceAudioNetworkConfigurationModelId");

            migrationBuilder.RenameColumn(
                name: "AudioConfigurationModelId",
                table: "InboundStream",
                newName: "AtherInstanceAudioNetworkConfigurationModelId");

            migrationBuilder.RenameColumn(
                name: "AudioConfigurationModelId",
                table: "AudioRecording",
                newName: "AtherInstanceAudioNetworkConfigurationModelId");

            migrationBuilder.RenameColumn(
                name: "AudioConfigurationModelId",
                table: "AudioFile",
                newName: "AtherInstanceAudioNetworkConfigurationModelId");

            // The unique index on SessionId, EntityType, ChannelIndex and AudioDirection does not
            // include this column, so the rename leaves that index as it is.
            migrationBuilder.RenameColumn(
                name: "AudioConfigurationModelId",
                table: "AudioEntity",
                newName: "AtherInstanceAudioNetworkConfigurationModelId");

            // Created while foreign keys are still off. Id uses SQLite autoincrement, so an id
            // handed out by the insert below is not handed out again after that row is deleted.
            migrationBuilder.CreateTable(
                name: "AtherInstanceAudioNetworkConfiguration",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AtherInstanceModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    AudioNetworkConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AtherInstanceAudioNetworkConfiguration", x => x.Id);
                    // Deleting an instance removes its link rows. The item tables have no foreign
                    // key to this table, so their rows stay and keep the removed link row's id.
                    table.ForeignKey(
                        name: "FK_AtherInstanceAudioNetworkConfiguration_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Likewise, deleting a network configuration removes every link row that uses
                    // it.
                    table.ForeignKey(
                        name: "FK_AtherInstanceAudioNetworkConfiguration_AudioNetworkConfiguration_AudioNetworkConfigurationModelId",
                        column: x => x.AudioNetworkConfigurationModelId,
                        principalTable: "AudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Only pairs whose network configuration still exists are inserted, so, even with
            // foreign keys off, no link row points at a missing configuration. A pair such as
            // (7,0) is skipped unless an AudioNetworkConfiguration row has Id 0.
            migrationBuilder.Sql(
                "INSERT INTO \"AtherInstanceAudioNetworkConfiguration\" (\"AtherInstanceModelId\", \"AudioNetworkConfigurationModelId\") " +
                "SELECT p.\"AtherInstanceModelId\", p.\"AudioNetworkConfigurationModelId\" FROM \"AtherInstanceNetworkPairs\" p " +
                "WHERE p.\"AudioNetworkConfigurationModelId\" IN (SELECT \"Id\" FROM \"AudioNetworkConfiguration\");");

            // Each item moves from its old configuration to its instance's first link row, or to 0
            // when that instance has none, so no old id is read as an unrelated link row's id.
            foreach (var table in new[] { "ToneChannel", "PartyLine", "PanelConfiguration", "OutputDeviceAudio", "OutboundStream",
                "InputDeviceAudioStream", "InboundStream", "AudioRecording", "AudioFile", "AudioEntity" })
            {
                // For a ToneChannel row holding 4, where the snapshot has (4,7) and instance 7 has
                // link rows 10 and 11, the value becomes 10. If 4 is absent from the snapshot, or
                // instance 7 got no link rows, the subquery is null and COALESCE yields 0. The
                // correlated subquery reads the row's value from before the update.
                migrationBuilder.Sql(
                    $"UPDATE \"{table}\" SET \"AtherInstanceAudioNetworkConfigurationModelId\" = COALESCE((SELECT MIN(l.\"Id\") " +
                    "FROM \"AtherInstanceAudioNetworkConfiguration\" l JOIN \"AudioConfigurationInstances\" c ON c.\"AtherInstanceModelId\" = l.\"AtherInstanceModelId\" " +
                    $"WHERE c.\"Id\" = \"{table}\".\"AtherInstanceAudioNetworkConfigurationModelId\"), 0);");
            }

            // The temp tables are dropped only after every item table has been rewritten from
            // them.
            migrationBuilder.Sql("DROP TABLE \"AtherInstanceNetworkPairs\";");

            migrationBuilder.Sql("DROP TABLE \"AudioConfigurationInstances\";");

            // Restored outside a transaction for the same reason it was turned off, and only once
            // the temp tables are gone, so every step that moves data has run with foreign keys
            // off.
            migrationBuilder.Sql("PRAGMA foreign_keys = 1;", suppressTransaction: true);

            // These two indexes back the link table's foreign keys and match the HasIndex calls in
            // the target model.
            migrationBuilder.CreateIndex(
                name: "IX_AtherInstanceAudioNetworkConfiguration_AtherInstanceModelId",
                table: "AtherInstanceAudioNetworkConfiguration",
                column: "AtherInstanceModelId");

            migrationBuilder.CreateIndex(
                name: "IX_AtherInstanceAudioNetworkConfiguration_AudioNetworkConfigurationModelId",
                table: "AtherInstanceAudioNetworkConfiguration",
                column: "AudioNetworkConfigurationModelId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down starts with the link table. Dropping it discards every instance and network
            // configuration pair, and nothing writes those pairs back into the columns re-added
            // below.
            migrationBuilder.DropTable(
                name: "AtherInstanceAudioNetworkConfiguration");

            // The item columns get their old names back but keep their values, which after Up are
            // link-row ids or 0, not AudioConfiguration ids.
            migrationBuilder.RenameColumn(
                name: "AtherInstanceAudioNetworkConfigurationModelId",
                table: "ToneChannel",
                newName: "AudioConfigurationModelId");

            migrationBuilder.RenameColumn(
                name: "AtherInstanceAudioNetworkConfigurationModelId",
                table: "PartyLine",
                newName: "AudioConfigurationModelId");

            migrationBuilder.RenameColumn(
                name: "AtherInstanceAudioNetworkConfigurationModelId",
                table: "PanelConfiguration",
                newName: "AudioConfigurationModelId");

            migrationBuilder.RenameColumn(
                name: "AtherInstanceAudioNetworkConfigurationModelId",
                table: "OutputDeviceAudio",
                newName: "AudioConfigurationModelId");

            migrationBuilder.RenameColumn(
                name: "AtherInstanceAudioNetworkConfigurationModelId",
                table: "OutboundStream",
                newName: "AudioConfigurationModelId");

            migrationBuilder.RenameColumn(
                name: "AtherInstanceAudioNetworkConfigurationModelId",
                table: "InputDeviceAudioStream",
                newName: "AudioConfigurationModelId");

            migrationBuilder.RenameColumn(
                name: "AtherInstanceAudioNetworkConfigurationModelId",
                table: "InboundStream",
                newName: "AudioConfigurationModelId");

            migrationBuilder.RenameColumn(
                name: "AtherInstanceAudioNetworkConfigurationModelId",
                table: "AudioRecording",
                newName: "AudioConfigurationModelId");

            migrationBuilder.RenameColumn(
                name: "AtherInstanceAudioNetworkConfigurationModelId",
                table: "AudioFile",
                newName: "AudioConfigurationModelId");

            migrationBuilder.RenameColumn(
                name: "AtherInstanceAudioNetworkConfigurationModelId",
                table: "AudioEntity",
                newName: "AudioConfigurationModelId");

            // Non-null, so every existing instance gets the default 0 here.
            migrationBuilder.AddColumn<long>(
                name: "AudioNetworkConfigurationModelId",
                table: "AtherInstance",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0L);

            // Nullable, so every existing instance gets null here.
            migrationBuilder.AddColumn<int>(
                name: "AudioNetworkConfigurationModelId1",
                table: "AtherInstance",
                type: "INTEGER",
                nullable: true);

            // Recreated empty. The rows Up dropped, with their Name, FirstChannel and Type values,
            // are not restored.
            migrationBuilder.CreateTable(
                name: "AudioConfiguration",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AtherInstanceModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    FirstChannel = table.Column<int>(type: "INTEGER", nullable: false),
                    Type = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AudioConfiguration", x => x.Id);
                    // Deleting an instance cascades to its AudioConfiguration rows and, through
                    // the foreign keys added below, on to their streams and devices.
                    table.ForeignKey(
                        name: "FK_AudioConfiguration_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateIndex(
                name: "IX_OutputDeviceAudio_AudioConfigurationModelId",
                table: "OutputDeviceAudio",
                column: "AudioConfigurationModelId");

            migrationBuilder.CreateIndex(
                name: "IX_OutboundStream_AudioConfigurationModelId",
                table: "OutboundStream",
                column: "AudioConfigurationModelId");

            migrationBuilder.CreateIndex(
                name: "IX_InputDeviceAudioStream_AudioConfigurationModelId",
                table: "InputDeviceAudioStream",
                column: "AudioConfigurationModelId");

            migrationBuilder.CreateIndex(
                name: "IX_InboundStream_AudioConfigurationModelId",
                table: "InboundStream",
                column: "AudioConfigurationModelId");

            migrationBuilder.CreateIndex(
                name: "IX_AtherInstance_AudioNetworkConfigurationModelId1",
                table: "AtherInstance",
                column: "AudioNetworkConfigurationModelId1");

            migrationBuilder.CreateIndex(
                name: "IX_AudioConfiguration_AtherInstanceModelId",
                table: "AudioConfiguration",
                column: "AtherInstanceModelId");

            // No referential action is given, so deleting a network configuration does not remove
            // the instances that point at it through this column.
            migrationBuilder.AddForeignKey(
                name: "FK_AtherInstance_AudioNetworkConfiguration_AudioNetworkConfigurationModelId1",
                table: "AtherInstance",
                column: "AudioNetworkConfigurationModelId1",
                principalTable: "AudioNetworkConfiguration",
                principalColumn: "Id");

            // Only four of the ten item tables regain a cascading foreign key to
            // AudioConfiguration; the other six keep plain columns with no foreign key, as they
            // had before Up.
            migrationBuilder.AddForeignKey(
                name: "FK_InboundStream_AudioConfiguration_AudioConfigurationModelId",
                table: "InboundStream",
                column: "AudioConfigurationModelId",
                principalTable: "AudioConfiguration",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_InputDeviceAudioStream_AudioConfiguration_AudioConfigurationModelId",
                table: "InputDeviceAudioStream",
                column: "AudioConfigurationModelId",
                principalTable: "AudioConfiguration",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_OutboundStream_AudioConfiguration_AudioConfigurationModelId",
                table: "OutboundStream",
                column: "AudioConfigurationModelId",
                principalTable: "AudioConfiguration",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_OutputDeviceAudio_AudioConfiguration_AudioConfigurationModelId",
                table: "OutputDeviceAudio",
                column: "AudioConfigurationModelId",
                principalTable: "AudioConfiguration",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }
    }
}
