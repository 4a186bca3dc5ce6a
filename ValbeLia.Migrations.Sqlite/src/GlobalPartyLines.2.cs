/*
 * Migration that renames duplicate PartyLines callsigns and then adds a unique index on Callsign.
 * Down only drops the index, so renamed callsigns keep their new values.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261203041117_GlobalPartyLines")]
    public partial class GlobalPartyLines : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Within each Callsign, the row with the latest LastSeenAt keeps its name. Ties fall
            // to FirstSeenAt, then PartyLineId. Each other row is passed to
            // MS.GetTempPartyCallsign with suffix rank minus one. With three rows sharing a
            // callsign, the two older rows get suffixes 1 and 2.
            migrationBuilder.Sql(
                """
                WITH ranked_party_lines AS (
                    SELECT PartyLineId,
                           ROW_NUMBER() OVER (
                               PARTITION BY Callsign
                               ORDER BY LastSeenAt DESC, FirstSeenAt DESC, PartyLineId DESC
                           ) AS DuplicateRank
                    FROM PartyLines
                ),
                duplicate_party_lines AS (
                    SELECT PartyLineId, DuplicateRank - 1 AS Suffix
                    FROM ranked_party_lines
                    WHERE DuplicateRank > 1
                )
                UPDATE PartyLines
                SET Callsign = MS.GetTempPartyCallsign(
                    Callsign,
                    (SELECT Suffix FROM duplicate_party_lines WHERE duplicate_party_lines.PartyLineId = PartyLines.PartyLineId)
                )
                WHERE PartyLineId IN (SELECT PartyLineId FROM duplicate_party_lines);
                """);

            // This must run after the rename, because creating a unique index fails while
            // duplicate callsigns remain.
            migrationBuilder.CreateIndex(
                name: "IX_PartyLines_Callsign",
                table: "PartyLines",
                column: "Callsign",
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_PartyLines_Callsign",
                table: "PartyLines");
        }
    }
}
