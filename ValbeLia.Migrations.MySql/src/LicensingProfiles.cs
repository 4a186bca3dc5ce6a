using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261115072950_LicensingProfiles")]
    public partial class LicensingProfiles : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing configurations need no profile. Its foreign key is added at
            // the end of Up, once LicenseProfile exists to be referenced.
            migrationBuilder.AddColumn<long>(
                name: "LicenseProfileModelId",
                table: "AudioNetworkConfiguration",
                type: "bigint",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_AudioNetworkConfiguration_LicenseProfileModelId",
                table: "AudioNetworkConfiguration",
                column: "LicenseProfileModelId");

            migrationBuilder.CreateTable(
                name: "LicenseProfile",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Name = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    IsActive = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    ActiveConfigurationId = table.Column<long>(type: "bigint", nullable: true),
                    ActivatedAt = table.Column<DateTimeOffset>(type: "datetime(6)", nullable: true),
                    CreatedAt = table.Column<DateTimeOffset>(type: "datetime(6)", nullable: false),
                    UpdatedAt = table.Column<DateTimeOffset>(type: "datetime(6)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LicenseProfile", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Both foreign keys cascade, so deleting either an instance or a profile removes the
            // allocation rows that name it.
            migrationBuilder.CreateTable(
                name: "LicenseProfileAllocation",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    LicenseProfileModelId = table.Column<long>(type: "bigint", nullable: false),
                    AtherInstanceModelId = table.Column<long>(type: "bigint", nullable: false),
                    QUANTITIES = table.Column<string>(type: "varchar(1000)", maxLength: 1000, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LicenseProfileAllocation", x => x.Id);
                    table.ForeignKey(
                        name: "FK_LicenseProfileAllocation_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_LicenseProfileAllocation_LicenseProfile_LicenseProfileModelId",
                        column: x => x.LicenseProfileModelId,
                        principalTable: "LicenseProfile",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.CreateIndex(
                name: "IX_LicenseProfileAllocation_AtherInstanceModelId",
                table: "LicenseProfileAllocation",
                column: "AtherInstanceModelId");

            // One allocation row per profile and instance pair; inserting a duplicate pair fails.
            // The name is cut with "~" to fit MySQL's 64-character identifier limit, and any later
            // drop must use the same cut string.
            migrationBuilder.CreateIndex(
                name: "IX_LicenseProfileAllocation_LicenseProfileModelId_AtherInstance~",
                table: "LicenseProfileAllocation",
                columns: new[] { "LicenseProfileModelId", "AtherInstanceModelId" },
                unique: true);

            // Restrict: a profile cannot be deleted while any configuration still points at it.
            migrationBuilder.AddForeignKey(
                name: "FK_AudioNetworkConfiguration_LicenseProfile_LicenseProfileModel~",
                table: "AudioNetworkConfiguration",
                column: "LicenseProfileModelId",
                principalTable: "LicenseProfile",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        // The same steps as the SQLite migration of this name.
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Goes first. LicenseProfile cannot be dropped while this key references it, and MySQL
            // will not drop the index below while a foreign key relies on it.
            migrationBuilder.DropForeignKey(
                name: "FK_AudioNetworkConfiguration_LicenseProfile_LicenseProfileModel~",
                table: "AudioNetworkConfiguration");

            // Allocations before profiles, because allocations hold a foreign key to
            // LicenseProfile.
            migrationBuilder.DropTable(
                name: "LicenseProfileAllocation");

            migrationBuilder.DropTable(
                name: "LicenseProfile");

            migrationBuilder.DropIndex(
                name: "IX_AudioNetworkConfiguration_LicenseProfileModelId",
                table: "AudioNetworkConfiguration");

            migrationBuilder.DropColumn(
                name: "LicenseProfileModelId",
                table: "AudioNetworkConfiguration");
        }
    }
}
