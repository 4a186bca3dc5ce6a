using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261201225253_AddTurnServer")]
    public partial class AddTurnServer : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The single row of the admin's own TURN relay settings.
            migrationBuilder.CreateTable(
                name: "TurnServerSettings",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Enabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    ListeningAddress = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    ExternalAddress = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false),
                    ListenPort = table.Column<int>(type: "INTEGER", nullable: false),
                    TlsPort = table.Column<int>(type: "INTEGER", nullable: true),
                    RelayPortMin = table.Column<int>(type: "INTEGER", nullable: false),
                    RelayPortMax = table.Column<int>(type: "INTEGER", nullable: false),
                    Realm = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    AllowPrivatePeers = table.Column<bool>(type: "INTEGER", nullable: false),
                    MaxBandwidthKbps = table.Column<int>(type: "INTEGER", nullable: false),
                    AuthSecret = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    AuthSecretCreatedUnixMs = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Id is Autoincrement, so SQLite never reuses the Id of a deleted row. The key
                    // is the only constraint, so the database itself does not hold the table to
                    // one row.
                    table.PrimaryKey("PK_TurnServerSettings", x => x.Id);
                });

            // Existing instances keep using the admin's TURN relay, as new ones do.
            migrationBuilder.AddColumn<bool>(
                name: "UseAdminTurn",
                table: "AtherInstance",
                type: "INTEGER",
                nullable: false,
                defaultValue: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back deletes every stored relay setting, AuthSecret included, so a reapply
            // starts from an empty table.
            migrationBuilder.DropTable(
                name: "TurnServerSettings");

            // Per-instance choices are lost here, and a reapply sets every existing instance back
            // to true through the column default.
            migrationBuilder.DropColumn(
                name: "UseAdminTurn",
                table: "AtherInstance");
        }
    }
}
