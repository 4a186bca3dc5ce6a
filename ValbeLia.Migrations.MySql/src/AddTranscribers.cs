/*
 * Creates the MySQL schema for transcribers and their keyword phrases, and removes it again. Up
 * creates the Transcriber table and its indexes, then the TranscriberKeyword table that references
 * it. Down drops the two tables in the reverse order. The AudioEntity table must already exist
 * before Up runs, because Transcriber has a foreign key to it. The statements run in the order
 * written, so that order also satisfies the foreign keys.
 */
namespace ValbeLia.Migrations.MySql.Migrations
{
    using Microsoft.EntityFrameworkCore.Metadata;
    using Microsoft.EntityFrameworkCore.Migrations;

    public partial class AddTranscribers : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Each column is required except SourceAudioEntityModelId, which is the only nullable
            // column. Strings are stored as utf8mb4 varchar with fixed caps, such as 16 characters
            // for Language and 1000 for InitialPrompt. Hotwords and FileFormats use longtext, so
            // they have no length cap. Bool properties map to tinyint(1), and Id is an
            // auto-increment identity.
            migrationBuilder.CreateTable(
                name: "Transcriber",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    SessionId = table.Column<long>(type: "bigint", nullable: false),
                    Name = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Enabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    ModelId = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Language = table.Column<string>(type: "varchar(16)", maxLength: 16, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    SourceAudioEntityModelId = table.Column<long>(type: "bigint", nullable: true),
                    VadEnabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    VadThreshold = table.Column<float>(type: "float", nullable: false),
                    VadMinSilenceMs = table.Column<int>(type: "int", nullable: false),
                    VadMinSpeechMs = table.Column<int>(type: "int", nullable: false),
                    VadMaxSegmentMs = table.Column<int>(type: "int", nullable: false),
                    VadPaddingMs = table.Column<int>(type: "int", nullable: false),
                    Engine = table.Column<int>(type: "int", nullable: false),
                    SpotterModelId = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Threads = table.Column<int>(type: "int", nullable: false),
                    BeamSize = table.Column<int>(type: "int", nullable: false),
                    HotwordBoost = table.Column<float>(type: "float", nullable: false),
                    Hotwords = table.Column<string>(type: "longtext", nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    InitialPrompt = table.Column<string>(type: "varchar(1000)", maxLength: 1000, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    KeywordMode = table.Column<int>(type: "int", nullable: false),
                    KeywordMatchPartials = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    MinConfidence = table.Column<float>(type: "float", nullable: false),
                    PartialResults = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    WordTimestamps = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    TranslateToEnglish = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    PunctuationModelId = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    SaveToDisk = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    OutputDirectory = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    FileFormats = table.Column<string>(type: "longtext", nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    SplitDurationSeconds = table.Column<long>(type: "bigint", nullable: false),
                    RetentionDays = table.Column<int>(type: "int", nullable: false),
                    MaxTotalBytes = table.Column<long>(type: "bigint", nullable: false),
                    IncludePartialsInFiles = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    AutoStart = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key on Id is what the TranscriberKeyword foreign key points at
                    // further down.
                    table.PrimaryKey("PK_Transcriber", x => x.Id);
                    // With SetNull, deleting an AudioEntity row clears SourceAudioEntityModelId
                    // and keeps the transcriber. This only works because that column is nullable.
                    table.ForeignKey(
                        name: "FK_Transcriber_AudioEntity_SourceAudioEntityModelId",
                        column: x => x.SourceAudioEntityModelId,
                        principalTable: "AudioEntity",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // This unique index allows at most one transcriber row per pair of
            // AtherInstanceAudioNetworkConfigurationModelId and SessionId. Inserting a second row
            // with the same pair fails. The index name is exactly 64 characters, which is MySQL's
            // identifier limit, so it is cut short with a tilde and does not spell out both column
            // names.
            migrationBuilder.CreateIndex(
                name: "IX_Transcriber_AtherInstanceAudioNetworkConfigurationModelId_Se~",
                table: "Transcriber",
                columns: new[] { "AtherInstanceAudioNetworkConfigurationModelId", "SessionId" },
                unique: true);

            // This index backs the foreign key on SourceAudioEntityModelId. InnoDB needs an index
            // on a foreign key column, and this one also speeds up the null-setting lookup when an
            // AudioEntity row is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_Transcriber_SourceAudioEntityModelId",
                table: "Transcriber",
                column: "SourceAudioEntityModelId");

            // This table is created after Transcriber because its foreign key needs that table to
            // exist. Each row holds one phrase of up to 100 characters, along with its DebounceMs,
            // Sensitivity and MaxEditDistance settings.
            migrationBuilder.CreateTable(
                name: "TranscriberKeyword",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    TranscriberModelId = table.Column<long>(type: "bigint", nullable: false),
                    Phrase = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    DebounceMs = table.Column<int>(type: "int", nullable: false),
                    Sensitivity = table.Column<float>(type: "float", nullable: false),
                    MaxEditDistance = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // Id is again an identity key that is separate from the owning transcriber's
                    // id. Because no unique index is declared here, one transcriber can hold the
                    // same phrase more than once.
                    table.PrimaryKey("PK_TranscriberKeyword", x => x.Id);
                    // With Cascade, deleting a Transcriber row also deletes all of its keyword
                    // rows. No keyword can be left pointing at a transcriber that no longer
                    // exists.
                    table.ForeignKey(
                        name: "FK_TranscriberKeyword_Transcriber_TranscriberModelId",
                        column: x => x.TranscriberModelId,
                        principalTable: "Transcriber",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // This non-unique index lets the keywords of one transcriber be found, and cascaded,
            // without scanning the whole table.
            migrationBuilder.CreateIndex(
                name: "IX_TranscriberKeyword_TranscriberModelId",
                table: "TranscriberKeyword",
                column: "TranscriberModelId");
        }

        /// <summary>
        /// Down reverses Up. The keyword table must go first, because its foreign key still
        /// references Transcriber, and MySQL refuses to drop a table that another table's foreign
        /// key points to.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping TranscriberKeyword removes its index and its foreign key along with the
            // table.
            migrationBuilder.DropTable(
                name: "TranscriberKeyword");

            // Once the keyword table is gone, nothing references Transcriber any more, so it can
            // be dropped. Its unique index and its AudioEntity foreign key are removed with it.
            migrationBuilder.DropTable(
                name: "Transcriber");
        }
    }
}
