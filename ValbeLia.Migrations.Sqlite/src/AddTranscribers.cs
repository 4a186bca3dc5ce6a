/*
 * An Entity Framework Core migration for SQLite that adds two tables: Transcriber, one row of
 * settings per transcriber, and TranscriberKeyword, a list of phrases that each belong to one
 * transcriber. Up creates both tables with their keys and foreign keys, then adds the indexes.
 * Down drops the tables in the opposite order of dependency. Every flag is stored as an INTEGER
 * column and every float as REAL, because those are the SQLite storage classes.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    public partial class AddTranscribers : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The inverse of Down: the transcriber table first, then its keywords, which point at it.
            migrationBuilder.CreateTable(
                name: "Transcriber",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    SessionId = table.Column<long>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    Enabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    ModelId = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    Language = table.Column<string>(type: "TEXT", maxLength: 16, nullable: false),
                    SourceAudioEntityModelId = table.Column<long>(type: "INTEGER", nullable: true),
                    VadEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    VadThreshold = table.Column<float>(type: "REAL", nullable: false),
                    VadMinSilenceMs = table.Column<int>(type: "INTEGER", nullable: false),
                    VadMinSpeechMs = table.Column<int>(type: "INTEGER", nullable: false),
                    VadMaxSegmentMs = table.Column<int>(type: "INTEGER", nullable: false),
                    VadPaddingMs = table.Column<int>(type: "INTEGER", nullable: false),
                    Engine = table.Column<int>(type: "INTEGER", nullable: false),
                    SpotterModelId = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    Threads = table.Column<int>(type: "INTEGER", nullable: false),
                    BeamSize = table.Column<int>(type: "INTEGER", nullable: false),
                    HotwordBoost = table.Column<float>(type: "REAL", nullable: false),
                    Hotwords = table.Column<string>(type: "TEXT", nullable: false),
                    InitialPrompt = table.Column<string>(type: "TEXT", maxLength: 1000, nullable: false),
                    KeywordMode = table.Column<int>(type: "INTEGER", nullable: false),
                    KeywordMatchPartials = table.Column<bool>(type: "INTEGER", nullable: false),
                    MinConfidence = table.Column<float>(type: "REAL", nullable: false),
                    PartialResults = table.Column<bool>(type: "INTEGER", nullable: false),
                    WordTimestamps = table.Column<bool>(type: "INTEGER", nullable: false),
                    TranslateToEnglish = table.Column<bool>(type: "INTEGER", nullable: false),
                    PunctuationModelId = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    SaveToDisk = table.Column<bool>(type: "INTEGER", nullable: false),
                    OutputDirectory = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    FileFormats = table.Column<string>(type: "TEXT", nullable: false),
                    SplitDurationSeconds = table.Column<long>(type: "INTEGER", nullable: false),
                    RetentionDays = table.Column<int>(type: "INTEGER", nullable: false),
                    MaxTotalBytes = table.Column<long>(type: "INTEGER", nullable: false),
                    IncludePartialsInFiles = table.Column<bool>(type: "INTEGER", nullable: false),
                    AutoStart = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The Sqlite:Autoincrement annotation on Id makes SQLite assign the key with
                    // AUTOINCREMENT, so inserts leave Id unset and get a new number back.
                    table.PrimaryKey("PK_Transcriber", x => x.Id);
                    // SetNull keeps a transcriber when its source AudioEntity row is deleted and
                    // just clears SourceAudioEntityModelId. This is why that column is the only
                    // nullable key column in the table.
                    table.ForeignKey(
                        name: "FK_Transcriber_AudioEntity_SourceAudioEntityModelId",
                        column: x => x.SourceAudioEntityModelId,
                        principalTable: "AudioEntity",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                });

            // Every keyword column is non-nullable, so an insert must supply a phrase, debounce,
            // sensitivity and edit distance together with its owning transcriber's Id.
            migrationBuilder.CreateTable(
                name: "TranscriberKeyword",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    TranscriberModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    Phrase = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    DebounceMs = table.Column<int>(type: "INTEGER", nullable: false),
                    Sensitivity = table.Column<float>(type: "REAL", nullable: false),
                    MaxEditDistance = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Keyword Ids come from their own autoincrement sequence, separate from the
                    // Transcriber Ids.
                    table.PrimaryKey("PK_TranscriberKeyword", x => x.Id);
                    // Cascade deletes a transcriber's keyword rows together with the transcriber,
                    // so no keyword is left pointing at a missing row.
                    table.ForeignKey(
                        name: "FK_TranscriberKeyword_Transcriber_TranscriberModelId",
                        column: x => x.TranscriberModelId,
                        principalTable: "Transcriber",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // This unique pair allows at most one transcriber per
            // AtherInstanceAudioNetworkConfigurationModelId and SessionId. For example, rows (1,
            // 5) and (1, 6) can coexist, but a second (1, 5) insert fails. In this migration that
            // column has only this index and no foreign key.
            migrationBuilder.CreateIndex(
                name: "IX_Transcriber_AtherInstanceAudioNetworkConfigurationModelId_SessionId",
                table: "Transcriber",
                columns: new[] { "AtherInstanceAudioNetworkConfigurationModelId", "SessionId" },
                unique: true);

            // This index covers the nullable foreign key, so finding the transcribers to clear
            // when an AudioEntity row is deleted does not scan the whole table.
            migrationBuilder.CreateIndex(
                name: "IX_Transcriber_SourceAudioEntityModelId",
                table: "Transcriber",
                column: "SourceAudioEntityModelId");

            // This index serves both loading a transcriber's keywords and the cascade delete that
            // finds them.
            migrationBuilder.CreateIndex(
                name: "IX_TranscriberKeyword_TranscriberModelId",
                table: "TranscriberKeyword",
                column: "TranscriberModelId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The keyword table goes first because its rows reference Transcriber. Dropping a
            // table also removes its indexes, so Down needs no DropIndex calls.
            migrationBuilder.DropTable(
                name: "TranscriberKeyword");

            // All stored transcriber settings and keywords are lost. Running Up again recreates
            // the tables empty.
            migrationBuilder.DropTable(
                name: "Transcriber");
        }
    }
}
