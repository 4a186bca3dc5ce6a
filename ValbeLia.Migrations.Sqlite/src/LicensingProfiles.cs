/*
 * EF Core migration for SQLite that adds license profiles, their per-instance allocations and an
 * optional profile link on AudioNetworkConfiguration. Up adds the nullable link column, creates
 * the LicenseProfile and LicenseProfileAllocation tables with their keys, builds indexes, and only
 * then adds the link's foreign key, because its principal table must already exist. Down undoes
 * these steps in reverse dependency order, removing references before the tables they point to.
 */
#nullable disable

#pragma warning disable CA1014 // Mark assemblies with CLSCompliant

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    [global::Microsoft.EntityFrameworkCore.Infrastructure.DbContextAttribute(typeof(AppDbContext))]
    [global::Microsoft.EntityFrameworkCore.Migrations.MigrationAttribute("20261115072934_LicensingProfiles")]
    public partial class LicensingProfiles : global::Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        /// <inheritdoc />
        protected override void Up(global::Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder)
        {
            // Nullable, so rows that already exist get NULL and need no default or backfill.
            migrationBuilder.AddColumn<long>(
                name: "LicenseProfileModelId",
                table: "AudioNetworkConfiguration",
                type: "INTEGER",
                nullable: true);

            // The Sqlite:Autoincrement annotation emits AUTOINCREMENT, so ids of deleted profiles
            // are not handed out again. SQLite has no native bool or DateTimeOffset type, which is
            // why IsActive is stored as INTEGER and the timestamps as TEXT.
            migrationBuilder.CreateTable(
                name: "LicenseProfile",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    IsActive = table.Column<bool>(type: "INTEGER", nullable: false),
                    ActiveConfigurationId = table.Column<long>(type: "INTEGER", nullable: true),
                    ActivatedAt = table.Column<System.DateTimeOffset>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<System.DateTimeOffset>(type: "TEXT", nullable: false),
                    UpdatedAt = table.Column<System.DateTimeOffset>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LicenseProfile", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "LicenseProfileAllocation",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    LicenseProfileModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    AtherInstanceModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    QUANTITIES = table.Column<string>(type: "TEXT", maxLength: 1000, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LicenseProfileAllocation", x => x.Id);
                    // Cascade: deleting an AtherInstance row also deletes every allocation row
                    // that points to it.
                    table.ForeignKey(
                        name: "FK_LicenseProfileAllocation_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: global::Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.Cascade);
                    // Cascade: deleting a profile removes all of its allocation rows, which lets a
                    // profile go without cleaning up allocations first.
                    table.ForeignKey(
                        name: "FK_LicenseProfileAllocation_LicenseProfile_LicenseProfileModelId",
                        column: x => x.LicenseProfileModelId,
                        principalTable: "LicenseProfile",
                        principalColumn: "Id",
                        onDelete: global::Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.Cascade);
                });

            migrationBuilder.CreateIndex(
                name: "IX_AudioNetworkConfiguration_LicenseProfileModelId",
                table: "AudioNetworkConfiguration",
                column: "LicenseProfileModelId");

            // Lookups by AtherInstanceModelId alone need this index, because the composite index
            // below leads with LicenseProfileModelId. That leading column is why no separate index
            // is built for LicenseProfileModelId.
            migrationBuilder.CreateIndex(
                name: "IX_LicenseProfileAllocation_AtherInstanceModelId",
                table: "LicenseProfileAllocation",
                column: "AtherInstanceModelId");

            // Unique pair: a profile can hold at most one allocation row per instance, so a second
            // insert for the same pair fails.
            migrationBuilder.CreateIndex(
                name: "IX_LicenseProfileAllocation_LicenseProfileModelId_AtherInstanceModelId",
                table: "LicenseProfileAllocation",
                columns: new[] { "LicenseProfileModelId", "AtherInstanceModelId" },
                unique: true);

            // Restrict: deleting a profile that any configuration still references fails instead
            // of clearing or deleting that configuration.
            migrationBuilder.AddForeignKey(
                name: "FK_AudioNetworkConfiguration_LicenseProfile_LicenseProfileModelId",
                table: "AudioNetworkConfiguration",
                column: "LicenseProfileModelId",
                principalTable: "LicenseProfile",
                principalColumn: "Id",
                onDelete: global::Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.Restrict);
        }

        /// <inheritdoc />
        protected override void Down(global::Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder)
        {
            // Dropped first so that LicenseProfile is no longer referenced when it is dropped
            // below.
            migrationBuilder.DropForeignKey(
                name: "FK_AudioNetworkConfiguration_LicenseProfile_LicenseProfileModelId",
                table: "AudioNetworkConfiguration");

            // The allocation table goes before LicenseProfile because its foreign key references
            // LicenseProfile.
            migrationBuilder.DropTable(
                name: "LicenseProfileAllocation");

            migrationBuilder.DropTable(
                name: "LicenseProfile");

            // The index is removed before its column is dropped.
            migrationBuilder.DropIndex(
                name: "IX_AudioNetworkConfiguration_LicenseProfileModelId",
                table: "AudioNetworkConfiguration");

            migrationBuilder.DropColumn(
                name: "LicenseProfileModelId",
                table: "AudioNetworkConfiguration");
        }
    }
}
