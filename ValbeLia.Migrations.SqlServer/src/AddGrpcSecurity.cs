using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261104211542_AddGrpcSecurity")]
    public partial class AddGrpcSecurity : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable, so existing instances start with no certificate authority.
            // Its foreign key is added last, once the CertificateAuthority table exists.
            migrationBuilder.AddColumn<long>(
                name: "CertificateAuthorityId",
                table: "AtherInstance",
                type: "bigint",
                nullable: true);

            // This index serves lookups by authority, including clearing references when an
            // authority is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_AtherInstance_CertificateAuthorityId",
                table: "AtherInstance",
                column: "CertificateAuthorityId");

            // The PEM columns are nvarchar(max). The 32000 limit is not part of the column type,
            // so the database itself stores longer text. PrivateKeyPem may be NULL. Times are Unix
            // milliseconds in bigint. Nothing in the schema limits how many rows have IsDefault
            // set.
            migrationBuilder.CreateTable(
                name: "CertificateAuthority",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false),
                    CertificatePem = table.Column<string>(type: "nvarchar(max)", maxLength: 32000, nullable: false),
                    PrivateKeyPem = table.Column<string>(type: "nvarchar(max)", maxLength: 32000, nullable: true),
                    NotAfterUnixMs = table.Column<long>(type: "bigint", nullable: false),
                    CreatedUnixMs = table.Column<long>(type: "bigint", nullable: false),
                    IsDefault = table.Column<bool>(type: "bit", nullable: false),
                    Subject = table.Column<string>(type: "nvarchar(500)", maxLength: 500, nullable: false),
                    Sha256Fingerprint = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CertificateAuthority", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "GrpcCredential",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    OwnerKind = table.Column<int>(type: "int", nullable: false),
                    OwnerName = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false),
                    Source = table.Column<int>(type: "int", nullable: false),
                    Role = table.Column<int>(type: "int", nullable: false),
                    CertificateAuthorityId = table.Column<long>(type: "bigint", nullable: true),
                    CertificatePem = table.Column<string>(type: "nvarchar(max)", maxLength: 32000, nullable: true),
                    PrivateKeyPem = table.Column<string>(type: "nvarchar(max)", maxLength: 32000, nullable: true),
                    NotAfterUnixMs = table.Column<long>(type: "bigint", nullable: false),
                    Subject = table.Column<string>(type: "nvarchar(500)", maxLength: 500, nullable: false),
                    SerialNumber = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    Sha256Fingerprint = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false),
                    CreatedUnixMs = table.Column<long>(type: "bigint", nullable: false),
                    RevokedUnixMs = table.Column<long>(type: "bigint", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_GrpcCredential", x => x.Id);
                    // No onDelete is given, so the constraint takes no action. An authority still
                    // referenced by a credential cannot be deleted, unlike the SET NULL used for
                    // instances.
                    table.ForeignKey(
                        name: "FK_GrpcCredential_CertificateAuthority_CertificateAuthorityId",
                        column: x => x.CertificateAuthorityId,
                        principalTable: "CertificateAuthority",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateIndex(
                name: "IX_GrpcCredential_CertificateAuthorityId",
                table: "GrpcCredential",
                column: "CertificateAuthorityId");

            // This index is not unique, so one owner may hold several credentials.
            migrationBuilder.CreateIndex(
                name: "IX_GrpcCredential_OwnerKind_OwnerName",
                table: "GrpcCredential",
                columns: new[] { "OwnerKind", "OwnerName" });

            migrationBuilder.CreateTable(
                name: "GrpcCredentialAccess",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    GrpcCredentialModelId = table.Column<long>(type: "bigint", nullable: false),
                    AtherInstanceModelId = table.Column<long>(type: "bigint", nullable: false),
                    Allowed = table.Column<bool>(type: "bit", nullable: false),
                    ApiKey = table.Column<string>(type: "nvarchar(1000)", maxLength: 1000, nullable: true),
                    ApiKeyId = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: true),
                    ProvisionedUnixMs = table.Column<long>(type: "bigint", nullable: true),
                    LastError = table.Column<string>(type: "nvarchar(1000)", maxLength: 1000, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_GrpcCredentialAccess", x => x.Id);
                    // Deleting an instance or a credential deletes its access rows.
                    table.ForeignKey(
                        name: "FK_GrpcCredentialAccess_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_GrpcCredentialAccess_GrpcCredential_GrpcCredentialModelId",
                        column: x => x.GrpcCredentialModelId,
                        principalTable: "GrpcCredential",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Only the instance column gets its own index; lookups by credential alone can use the
            // leading column of the unique index below.
            migrationBuilder.CreateIndex(
                name: "IX_GrpcCredentialAccess_AtherInstanceModelId",
                table: "GrpcCredentialAccess",
                column: "AtherInstanceModelId");

            // There is at most one access row per credential and instance, and a duplicate pair
            // fails to insert.
            migrationBuilder.CreateIndex(
                name: "IX_GrpcCredentialAccess_GrpcCredentialModelId_AtherInstanceModelId",
                table: "GrpcCredentialAccess",
                columns: new[] { "GrpcCredentialModelId", "AtherInstanceModelId" },
                unique: true);

            // Deleting an authority sets CertificateAuthorityId to NULL on its instances instead
            // of deleting them.
            migrationBuilder.AddForeignKey(
                name: "FK_AtherInstance_CertificateAuthority_CertificateAuthorityId",
                table: "AtherInstance",
                column: "CertificateAuthorityId",
                principalTable: "CertificateAuthority",
                principalColumn: "Id",
                onDelete: ReferentialAction.SetNull);
        }

        // The same steps as the SQLite migration of this name.
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // This constraint must go before CertificateAuthority can be dropped.
            migrationBuilder.DropForeignKey(
                name: "FK_AtherInstance_CertificateAuthority_CertificateAuthorityId",
                table: "AtherInstance");

            // Tables go child first, because access rows reference credentials and credentials
            // reference authorities.
            migrationBuilder.DropTable(
                name: "GrpcCredentialAccess");

            migrationBuilder.DropTable(
                name: "GrpcCredential");

            migrationBuilder.DropTable(
                name: "CertificateAuthority");

            // SQL Server will not drop a column that an index still uses, so the index goes first.
            migrationBuilder.DropIndex(
                name: "IX_AtherInstance_CertificateAuthorityId",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "CertificateAuthorityId",
                table: "AtherInstance");
        }
    }
}
