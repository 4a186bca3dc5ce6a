/*
 * Adds transcriber storage to the SQL Server schema as an Entity Framework Core migration. Up
 * creates a Transcriber table holding per-transcriber settings and a TranscriberKeyword child
 * table holding keyword phrases, then adds their keys, foreign keys and indexes. Down removes both
 * tables in reverse dependency order, leaving the existing AudioEntity table untouched. The order
 * of steps matters: the parent table must exist before its child's foreign key can reference it,
 * and the child must be dropped before its parent.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    /// <inheritdoc />
    public partial class AddTranscribers : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Id is an identity column seeded at 1 and stepping by 1, so the database assigns it
            // on insert. Every column is non-nullable except SourceAudioEntityModelId, so inserts
            // must supply values for all the others, including the string settings.
            migrationBuilder.CreateTable(
                name: "Transcriber",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    SessionId = table.Column<long>(type: "bigint", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    Enabled = table.Column<bool>(type: "bit", nullable: false),
                    ModelId = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    Language = table.Column<string>(type: "nvarchar(16)", maxLength: 16, nullable: false),
                    SourceAudioEntityModelId = table.Column<long>(type: "bigint", nullable: true),
                    VadEnabled = table.Column<bool>(type: "bit", nullable: false),
                    VadThreshold = table.Column<float>(type: "real", nullable: false),
                    VadMinSilenceMs = table.Column<int>(type: "int", nullable: false),
                    VadMinSpeechMs = table.Column<int>(type: "int", nullable: false),
                    VadMaxSegmentMs = table.Column<int>(type: "int", nullable: false),
                    VadPaddingMs = table.Column<int>(type: "int", nullable: false),
                    Engine = table.Column<int>(type: "int", nullable: false),
                    SpotterModelId = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    Threads = table.Column<int>(type: "int", nullable: false),
                    BeamSize = table.Column<int>(type: "int", nullable: false),
                    HotwordBoost = table.Column<float>(type: "real", nullable: false),
                    Hotwords = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    InitialPrompt = table.Column<string>(type: "nvarchar(1000)", maxLength: 1000, nullable: false),
                    KeywordMode = table.Column<int>(type: "int", nullable: false),
                    KeywordMatchPartials = table.Column<bool>(type: "bit", nullable: false),
                    MinConfidence = table.Column<float>(type: "real", nullable: false),
                    PartialResults = table.Column<bool>(type: "bit", nullable: false),
                    WordTimestamps = table.Column<bool>(type: "bit", nullable: false),
                    TranslateToEnglish = table.Column<bool>(type: "bit", nullable: false),
                    PunctuationModelId = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    SaveToDisk = table.Column<bool>(type: "bit", nullable: false),
                    OutputDirectory = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false),
                    FileFormats = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    SplitDurationSeconds = table.Column<long>(type: "bigint", nullable: false),
                    RetentionDays = table.Column<int>(type: "int", nullable: false),
                    MaxTotalBytes = table.Column<long>(type: "bigint", nullable: false),
                    IncludePartialsInFiles = table.Column<bool>(type: "bit", nullable: false),
                    AutoStart = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key on Id is what the TranscriberKeyword foreign key points at
                    // further down.
                    table.PrimaryKey("PK_Transcriber", x => x.Id);
                    // With SetNull, deleting an AudioEntity row keeps its transcribers and only
                    // clears their SourceAudioEntityModelId. This depends on that column being the
                    // one nullable reference here.
                    table.ForeignKey(
                        name: "FK_Transcriber_AudioEntity_SourceAudioEntityModelId",
                        column: x => x.SourceAudioEntityModelId,
                        principalTable: "AudioEntity",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                });

            // The composite unique index allows at most one transcriber per pair of configuration
            // id and session id. For example, inserting a second row with the values 5 and 2 fails
            // if a row with 5 and 2 already exists. A row with 5 and 3 is still accepted.
            migrationBuilder.CreateIndex(
                name: "IX_Transcriber_AtherInstanceAudioNetworkConfigurationModelId_SessionId",
                table: "Transcriber",
                columns: new[] { "AtherInstanceAudioNetworkConfigurationModelId", "SessionId" },
                unique: true);

            // This plain index covers the nullable source column, so lookups by audio entity and
            // the SetNull updates can find matching rows without a table scan.
            migrationBuilder.CreateIndex(
                name: "IX_Transcriber_SourceAudioEntityModelId",
                table: "Transcriber",
                column: "SourceAudioEntityModelId");

            // This table is created after Transcriber because its foreign key needs the
            // Transcriber table and its primary key to exist already.
            migrationBuilder.CreateTable(
                name: "TranscriberKeyword",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    TranscriberModelId = table.Column<long>(type: "bigint", nullable: false),
                    Phrase = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    DebounceMs = table.Column<int>(type: "int", nullable: false),
                    Sensitivity = table.Column<float>(type: "real", nullable: false),
                    MaxEditDistance = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TranscriberKeyword", x => x.Id);
                    // With Cascade, deleting a Transcriber row also deletes all of its keyword
                    // rows, so no keyword is left without a parent.
                    table.ForeignKey(
                        name: "FK_TranscriberKeyword_Transcriber_TranscriberModelId",
                        column: x => x.TranscriberModelId,
                        principalTable: "Transcriber",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The index is not unique, so one transcriber can have many keywords. The same phrase
            // can also appear more than once for a single transcriber.
            migrationBuilder.CreateIndex(
                name: "IX_TranscriberKeyword_TranscriberModelId",
                table: "TranscriberKeyword",
                column: "TranscriberModelId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // TranscriberKeyword is dropped first because its foreign key to Transcriber would
            // block dropping the parent table while the child still exists.
            migrationBuilder.DropTable(
                name: "TranscriberKeyword");

            // Dropping Transcriber also removes its indexes and its foreign key to AudioEntity.
            // The AudioEntity table and its rows are not affected.
            migrationBuilder.DropTable(
                name: "Transcriber");
        }
    }
}
