using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261115072942_LicensingProfiles")]
    public partial class LicensingProfiles : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing AudioNetworkConfiguration rows take NULL and the column needs
            // no default. A configuration with NULL here is tied to no profile.
            migrationBuilder.AddColumn<long>(
                name: "LicenseProfileModelId",
                table: "AudioNetworkConfiguration",
                type: "bigint",
                nullable: true);

            // This indexes the column used by the foreign key added at the end of Up. The index
            // needs only the column, so it can be created before LicenseProfile exists.
            migrationBuilder.CreateIndex(
                name: "IX_AudioNetworkConfiguration_LicenseProfileModelId",
                table: "AudioNetworkConfiguration",
                column: "LicenseProfileModelId");

            // Nothing here limits how many profiles have IsActive set. Name has no unique index,
            // so two profiles may share a name. ActiveConfigurationId carries no foreign key
            // constraint, so the database does not check it.
            migrationBuilder.CreateTable(
                name: "LicenseProfile",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false),
                    IsActive = table.Column<bool>(type: "bit", nullable: false),
                    ActiveConfigurationId = table.Column<long>(type: "bigint", nullable: true),
                    ActivatedAt = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: true),
                    CreatedAt = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: false),
                    UpdatedAt = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LicenseProfile", x => x.Id);
                });

            // Each row allocates one profile to one instance; the unique index below allows each
            // pair only once. QUANTITIES has the same nvarchar(1000) limit as on AssignedLicense
            // and MasterLicense, so a value fits in any of the three.
            migrationBuilder.CreateTable(
                name: "LicenseProfileAllocation",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    LicenseProfileModelId = table.Column<long>(type: "bigint", nullable: false),
                    AtherInstanceModelId = table.Column<long>(type: "bigint", nullable: false),
                    QUANTITIES = table.Column<string>(type: "nvarchar(1000)", maxLength: 1000, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LicenseProfileAllocation", x => x.Id);
                    // Deleting an instance or a profile deletes its allocations. The two cascades
                    // start from different tables, which SQL Server accepts.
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
                });

            migrationBuilder.CreateIndex(
                name: "IX_LicenseProfileAllocation_AtherInstanceModelId",
                table: "LicenseProfileAllocation",
                column: "AtherInstanceModelId");

            // Inserting a second allocation of the same profile to the same instance fails.
            // LicenseProfileModelId is the leading column, so lookups by it alone use this index
            // and it needs no index of its own.
            migrationBuilder.CreateIndex(
                name: "IX_LicenseProfileAllocation_LicenseProfileModelId_AtherInstanceModelId",
                table: "LicenseProfileAllocation",
                columns: new[] { "LicenseProfileModelId", "AtherInstanceModelId" },
                unique: true);

            // This comes after CreateTable because the referenced table must exist first. Restrict
            // means a profile cannot be deleted while a configuration still references it; clear
            // those LicenseProfileModelId values first. Deleting a configuration leaves its
            // profile.
            migrationBuilder.AddForeignKey(
                name: "FK_AudioNetworkConfiguration_LicenseProfile_LicenseProfileModelId",
                table: "AudioNetworkConfiguration",
                column: "LicenseProfileModelId",
                principalTable: "LicenseProfile",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        // The same steps as the SQLite migration of this name.
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropped first, because SQL Server refuses to drop LicenseProfile while this
            // constraint references it.
            migrationBuilder.DropForeignKey(
                name: "FK_AudioNetworkConfiguration_LicenseProfile_LicenseProfileModelId",
                table: "AudioNetworkConfiguration");

            // Dropped before LicenseProfile, whose Id its foreign key references.
            migrationBuilder.DropTable(
                name: "LicenseProfileAllocation");

            migrationBuilder.DropTable(
                name: "LicenseProfile");

            // The index goes before the column, because SQL Server refuses to drop a column that
            // an index still uses.
            migrationBuilder.DropIndex(
                name: "IX_AudioNetworkConfiguration_LicenseProfileModelId",
                table: "AudioNetworkConfiguration");

            migrationBuilder.DropColumn(
                name: "LicenseProfileModelId",
                table: "AudioNetworkConfiguration");
        }
    }
}
