using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    /// <inheritdoc />
    public partial class AddTranscribers : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // TranscriberKeyword goes first, since its rows likely reference Transcriber and SQL
            // Server rejects dropping a referenced table.
            migrationBuilder.DropTable(
                name: "TranscriberKeyword");

            migrationBuilder.DropTable(
                name: "Transcriber");
        }
    }
}
