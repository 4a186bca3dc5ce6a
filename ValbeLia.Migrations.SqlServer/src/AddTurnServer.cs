using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261201225303_AddTurnServer")]
    public partial class AddTurnServer : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Only the primary key constrains this table. There are no foreign keys or unique
            // indexes. TlsPort is the one nullable column, so a row can exist without a TLS port.
            // RelayPortMin and RelayPortMax are stored as two independent ints.
            migrationBuilder.CreateTable(
                name: "TurnServerSettings",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Enabled = table.Column<bool>(type: "bit", nullable: false),
                    ListeningAddress = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    ExternalAddress = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: false),
                    ListenPort = table.Column<int>(type: "int", nullable: false),
                    TlsPort = table.Column<int>(type: "int", nullable: true),
                    RelayPortMin = table.Column<int>(type: "int", nullable: false),
                    RelayPortMax = table.Column<int>(type: "int", nullable: false),
                    Realm = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    AllowPrivatePeers = table.Column<bool>(type: "bit", nullable: false),
                    MaxBandwidthKbps = table.Column<int>(type: "int", nullable: false),
                    AuthSecret = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false),
                    AuthSecretCreatedUnixMs = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TurnServerSettings", x => x.Id);
                });
        }

        // No provider holds this migration's steps; the settings table is the one its name gives.
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The stored AuthSecret and its creation time go with the rest of the row. Up
            // recreates the table empty.
            migrationBuilder.DropTable(
                name: "TurnServerSettings");
        }
    }
}
