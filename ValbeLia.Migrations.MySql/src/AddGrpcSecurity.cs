using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261104211550_AddGrpcSecurity")]
    public partial class AddGrpcSecurity : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing instances start with no certificate authority.
            migrationBuilder.AddColumn<long>(
                name: "CertificateAuthorityId",
                table: "AtherInstance",
                type: "bigint",
                nullable: true);

            // This index is created before the foreign key added at the end of Up, which can then
            // use it.
            migrationBuilder.CreateIndex(
                name: "IX_AtherInstance_CertificateAuthorityId",
                table: "AtherInstance",
                column: "CertificateAuthorityId");

            // Only PrivateKeyPem may be NULL, so an authority can be stored from its certificate
            // alone. The longtext type itself accepts more than the 32000 recorded as the maximum
            // length.
            migrationBuilder.CreateTable(
                name: "CertificateAuthority",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Name = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    CertificatePem = table.Column<string>(type: "longtext", maxLength: 32000, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    PrivateKeyPem = table.Column<string>(type: "longtext", maxLength: 32000, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    NotAfterUnixMs = table.Column<long>(type: "bigint", nullable: false),
                    CreatedUnixMs = table.Column<long>(type: "bigint", nullable: false),
                    IsDefault = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    Subject = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Sha256Fingerprint = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CertificateAuthority", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // GrpcCredential is created after CertificateAuthority because its foreign key refers
            // to that table.
            migrationBuilder.CreateTable(
                name: "GrpcCredential",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    OwnerKind = table.Column<int>(type: "int", nullable: false),
                    OwnerName = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Source = table.Column<int>(type: "int", nullable: false),
                    Role = table.Column<int>(type: "int", nullable: false),
                    CertificateAuthorityId = table.Column<long>(type: "bigint", nullable: true),
                    CertificatePem = table.Column<string>(type: "longtext", maxLength: 32000, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    PrivateKeyPem = table.Column<string>(type: "longtext", maxLength: 32000, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    NotAfterUnixMs = table.Column<long>(type: "bigint", nullable: false),
                    Subject = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    SerialNumber = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Sha256Fingerprint = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    CreatedUnixMs = table.Column<long>(type: "bigint", nullable: false),
                    RevokedUnixMs = table.Column<long>(type: "bigint", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_GrpcCredential", x => x.Id);
                    // No delete action is given, so the database refuses to delete an authority
                    // that credentials still reference.
                    table.ForeignKey(
                        name: "FK_GrpcCredential_CertificateAuthority_CertificateAuthorityId",
                        column: x => x.CertificateAuthorityId,
                        principalTable: "CertificateAuthority",
                        principalColumn: "Id");
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.CreateIndex(
                name: "IX_GrpcCredential_CertificateAuthorityId",
                table: "GrpcCredential",
                column: "CertificateAuthorityId");

            // Non-unique, so one owner kind and name may hold several credentials.
            migrationBuilder.CreateIndex(
                name: "IX_GrpcCredential_OwnerKind_OwnerName",
                table: "GrpcCredential",
                columns: new[] { "OwnerKind", "OwnerName" });

            // Created after both AtherInstance and GrpcCredential exist, since both are
            // referenced.
            migrationBuilder.CreateTable(
                name: "GrpcCredentialAccess",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    GrpcCredentialModelId = table.Column<long>(type: "bigint", nullable: false),
                    AtherInstanceModelId = table.Column<long>(type: "bigint", nullable: false),
                    Allowed = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    ApiKey = table.Column<string>(type: "varchar(1000)", maxLength: 1000, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ApiKeyId = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ProvisionedUnixMs = table.Column<long>(type: "bigint", nullable: true),
                    LastError = table.Column<string>(type: "varchar(1000)", maxLength: 1000, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_GrpcCredentialAccess", x => x.Id);
                    // Deleting an instance deletes its access rows.
                    table.ForeignKey(
                        name: "FK_GrpcCredentialAccess_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a credential also deletes its access rows.
                    table.ForeignKey(
                        name: "FK_GrpcCredentialAccess_GrpcCredential_GrpcCredentialModelId",
                        column: x => x.GrpcCredentialModelId,
                        principalTable: "GrpcCredential",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // The unique index below starts with the credential column, so this separate index
            // serves lookups and the foreign key by instance.
            migrationBuilder.CreateIndex(
                name: "IX_GrpcCredentialAccess_AtherInstanceModelId",
                table: "GrpcCredentialAccess",
                column: "AtherInstanceModelId");

            // MySQL caps identifiers at 64 characters. The full name is longer and is cut to 63
            // characters plus "~", which gives exactly 64. Any later step must use this exact
            // name.
            migrationBuilder.CreateIndex(
                name: "IX_GrpcCredentialAccess_GrpcCredentialModelId_AtherInstanceMode~",
                table: "GrpcCredentialAccess",
                columns: new[] { "GrpcCredentialModelId", "AtherInstanceModelId" },
                unique: true);

            // Added last because CertificateAuthority must exist first. SetNull means deleting an
            // authority clears the link on its instances instead of deleting them.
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
            // Dropped first; otherwise the CertificateAuthority table could not be dropped while
            // AtherInstance still references it.
            migrationBuilder.DropForeignKey(
                name: "FK_AtherInstance_CertificateAuthority_CertificateAuthorityId",
                table: "AtherInstance");

            // Tables go in dependency order: access rows before credentials, and credentials
            // before authorities.
            migrationBuilder.DropTable(
                name: "GrpcCredentialAccess");

            migrationBuilder.DropTable(
                name: "GrpcCredential");

            migrationBuilder.DropTable(
                name: "CertificateAuthority");

            // The index goes only after its foreign key is gone, because MySQL will not drop an
            // index that a foreign key still needs.
            migrationBuilder.DropIndex(
                name: "IX_AtherInstance_CertificateAuthorityId",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "CertificateAuthorityId",
                table: "AtherInstance");
        }
    }
}
