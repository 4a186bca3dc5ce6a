/*
 * An Entity Framework Core migration for MySQL that adds two tables. InstanceWebPanel holds one
 * row per AtherInstance with its internet exposure settings, a pending ACME DNS TXT challenge
 * (order URL, record name and value, created and expiry times), the last issued certificate, and
 * the last error. AcmeAccount stores the ACME account key PEM and account URL, separately for
 * staging and production. Up creates each table before its index, and Down drops both tables in
 * reverse order. All times are Unix milliseconds in bigint columns, and every text column uses
 * utf8mb4.
 */
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <inheritdoc />
    public partial class AddWebPanelExposureAndAcme : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The hostname columns are varchar(253), the longest a full DNS name can be. The
            // Pending* columns are nullable, so they can be cleared once a challenge completes or
            // is abandoned. The three bool flags are non-nullable tinyint(1).
            migrationBuilder.CreateTable(
                name: "InstanceWebPanel",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AtherInstanceModelId = table.Column<long>(type: "bigint", nullable: false),
                    ExposedToInternet = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    PublicHostname = table.Column<string>(type: "varchar(253)", maxLength: 253, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    LetsEncryptStaging = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    PendingOrderUrl = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    PendingHostname = table.Column<string>(type: "varchar(253)", maxLength: 253, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    PendingTxtName = table.Column<string>(type: "varchar(300)", maxLength: 300, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    PendingTxtValue = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    PendingCreatedUnixMs = table.Column<long>(type: "bigint", nullable: true),
                    PendingExpiresUnixMs = table.Column<long>(type: "bigint", nullable: true),
                    IssuedFingerprint = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    IssuedHostname = table.Column<string>(type: "varchar(253)", maxLength: 253, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    IssuedNotAfterUnixMs = table.Column<long>(type: "bigint", nullable: true),
                    IssuedUnixMs = table.Column<long>(type: "bigint", nullable: true),
                    IssuedStaging = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    LastError = table.Column<string>(type: "varchar(2000)", maxLength: 2000, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    LastErrorUnixMs = table.Column<long>(type: "bigint", nullable: true)
                },
                constraints: table =>
                {
                    // Id is an auto-increment identity column, so inserts leave it unset and MySQL
                    // assigns it.
                    table.PrimaryKey("PK_InstanceWebPanel", x => x.Id);
                    // Cascade delete means that removing an AtherInstance row also removes its web
                    // panel row, including any issued or pending certificate state.
                    table.ForeignKey(
                        name: "FK_InstanceWebPanel_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // A unique index on the foreign key makes the link one-to-one, so a second panel row
            // for the same instance is rejected.
            migrationBuilder.CreateIndex(
                name: "IX_InstanceWebPanel_AtherInstanceModelId",
                table: "InstanceWebPanel",
                column: "AtherInstanceModelId",
                unique: true);

            // This table has no foreign key, so accounts are shared rather than tied to an
            // instance. AccountKeyPem is longtext, while its 32000 maxLength only constrains the
            // model.
            migrationBuilder.CreateTable(
                name: "AcmeAccount",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Staging = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    Email = table.Column<string>(type: "varchar(320)", maxLength: 320, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    AccountKeyPem = table.Column<string>(type: "longtext", maxLength: 32000, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    AccountUrl = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    CreatedUnixMs = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AcmeAccount", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // A unique index on a bool column allows at most two rows, one with Staging true and
            // one with it false, giving one account per ACME environment.
            migrationBuilder.CreateIndex(
                name: "IX_AcmeAccount_Staging",
                table: "AcmeAccount",
                column: "Staging",
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The two tables have no foreign key between them, so either drop order works; this
            // one reverses the order of creation.
            migrationBuilder.DropTable(
                name: "AcmeAccount");

            // Dropping the table also drops its unique index and its foreign key, leaving
            // AtherInstance unchanged.
            migrationBuilder.DropTable(
                name: "InstanceWebPanel");
        }
    }
}
