namespace ValbeLia.Migrations.MySql.Migrations
{
    using Microsoft.EntityFrameworkCore.Migrations;

    public partial class AddTranscribers : Migration
    {
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Drop TranscriberKeyword before Transcriber, since a keyword table referencing
            // Transcriber would block dropping it first.
            migrationBuilder.DropTable(
                name: "TranscriberKeyword");

            migrationBuilder.DropTable(
                name: "Transcriber");
        }
    }
}
