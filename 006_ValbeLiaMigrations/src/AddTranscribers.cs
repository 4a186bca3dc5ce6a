using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    public partial class AddTranscribers : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Drop the keyword table before the transcriber table so nothing still references
            // Transcriber when it is removed.
            migrationBuilder.DropTable(
                name: "TranscriberKeyword");

            migrationBuilder.DropTable(
                name: "Transcriber");
        }
    }
}
