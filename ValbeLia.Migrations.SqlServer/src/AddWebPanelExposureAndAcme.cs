/*
 * An Entity Framework Core migration for SQL Server that adds two tables. InstanceWebPanel holds
 * at most one row per AtherInstance, and that row is removed when its instance is deleted.
 * AcmeAccount is standalone, holding at most one row per value of its Staging flag. Up creates
 * each table and then its unique index, and Down drops both tables again.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using ValbeLia.Data;
namespace ValbeLia.Migrations.SqlServer.Migrations
{
    public partial class AddWebPanelExposureAndAcme : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Every Unix-ms column is a nullable bigint except in AcmeAccount, so a null means
            // that timestamp was never set. Each boolean is non-null bit, and inserts must supply
            // it.
            migrationBuilder.CreateTable(
                name: "InstanceWebPanel",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AtherInstanceModelId = table.Column<long>(type: "bigint", nullable: false),
                    ExposedToInternet = table.Column<bool>(type: "bit", nullable: false),
                    PublicHostname = table.Column<string>(type: "nvarchar(253)", maxLength: 253, nullable: true),
                    LetsEncryptStaging = table.Column<bool>(type: "bit", nullable: false),
                    PendingOrderUrl = table.Column<string>(type: "nvarchar(500)", maxLength: 500, nullable: true),
                    PendingHostname = table.Column<string>(type: "nvarchar(253)", maxLength: 253, nullable: true),
                    PendingTxtName = table.Column<string>(type: "nvarchar(300)", maxLength: 300, nullable: true),
                    PendingTxtValue = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: true),
                    PendingCreatedUnixMs = table.Column<long>(type: "bigint", nullable: true),
                    PendingExpiresUnixMs = table.Column<long>(type: "bigint", nullable: true),
                    IssuedFingerprint = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: true),
                    IssuedHostname = table.Column<string>(type: "nvarchar(253)", maxLength: 253, nullable: true),
                    IssuedNotAfterUnixMs = table.Column<long>(type: "bigint", nullable: true),
                    IssuedUnixMs = table.Column<long>(type: "bigint", nullable: true),
                    IssuedStaging = table.Column<bool>(type: "bit", nullable: false),
                    LastError = table.Column<string>(type: "nvarchar(2000)", maxLength: 2000, nullable: true),
                    LastErrorUnixMs = table.Column<long>(type: "bigint", nullable: true)
                },
                constraints: table =>
                {
                    // Id is an identity column starting at 1 and stepping by 1, so the database
                    // assigns keys and inserts must not supply them.
                    table.PrimaryKey("PK_InstanceWebPanel", x => x.Id);
                    // AtherInstance with an Id column must already exist when this runs. Deleting
                    // an instance row deletes its web panel row in the same statement.
                    table.ForeignKey(
                        name: "FK_InstanceWebPanel_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Being unique on the foreign key makes the link one-to-one. A second row for the same
            // instance fails with a duplicate-key error.
            migrationBuilder.CreateIndex(
                name: "IX_InstanceWebPanel_AtherInstanceModelId",
                table: "InstanceWebPanel",
                column: "AtherInstanceModelId",
                unique: true);

            // AcmeAccount has no foreign keys. The AccountKeyPem column is nvarchar(max), so its
            // 32000 length exists only in the EF model and the column itself does not enforce it.
            migrationBuilder.CreateTable(
                name: "AcmeAccount",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Staging = table.Column<bool>(type: "bit", nullable: false),
                    Email = table.Column<string>(type: "nvarchar(320)", maxLength: 320, nullable: true),
                    AccountKeyPem = table.Column<string>(type: "nvarchar(max)", maxLength: 32000, nullable: true),
                    AccountUrl = table.Column<string>(type: "nvarchar(500)", maxLength: 500, nullable: true),
                    CreatedUnixMs = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AcmeAccount", x => x.Id);
                });

            // A unique index on a bit column allows at most two rows, one with Staging 0 and one
            // with 1. A third insert fails.
            migrationBuilder.CreateIndex(
                name: "IX_AcmeAccount_Staging",
                table: "AcmeAccount",
                column: "Staging",
                unique: true);
        }

        /// <summary>
        /// Down reverses Up and discards every row in both tables.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Neither table references the other, so this order is not forced. Dropping
            // InstanceWebPanel also drops its foreign key and index but leaves AtherInstance in
            // place.
            migrationBuilder.DropTable("AcmeAccount");
            migrationBuilder.DropTable("InstanceWebPanel");
        }
    }
}
