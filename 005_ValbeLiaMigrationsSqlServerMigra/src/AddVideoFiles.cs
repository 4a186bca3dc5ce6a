using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    public partial class AddVideoFiles : Migration
    {
        /// <summary>
        /// Reverting deletes every stored video file and destination row.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Destinations go first, so a foreign key from them cannot block dropping VideoFile.
            migrationBuilder.DropTable("VideoFileDestination");
            migrationBuilder.DropTable("VideoFile");
        }
    }
}
