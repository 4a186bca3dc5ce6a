using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    public partial class DuplexStreams : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back this step drops the DuplexStream table, deleting every stored stream
            // record.
            migrationBuilder.DropTable(
                name: "DuplexStream");
        }
    }
}
