using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    public partial class DuplexStreams : Migration
    {
        /// <summary>
        /// Rolling back this step drops the DuplexStream table, so every stored duplex stream
        /// record is lost.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // DropTable removes the table together with its rows.
            migrationBuilder.DropTable(
                name: "DuplexStream");
        }
    }
}
