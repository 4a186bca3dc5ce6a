/*
 * Defines a schema migration that adds storage for certificate authorities, per-owner gRPC
 * credentials and per-instance access grants to the SQLite database, and links existing
 * AtherInstance rows to an optional certificate authority. Up creates the tables in foreign-key
 * order (authority, credential, access), then their indexes, then extends AtherInstance. Down
 * undoes the same steps in reverse so that no table is dropped while something still references
 * it. The AtherInstance table must already exist from an earlier migration, because both Up and
 * Down alter it and the access table points at it.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations
{
    public partial class AddGrpcSecurity : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The inverse of Down: the certificate authority comes first, since credentials and
            // instances point at it.
            migrationBuilder.CreateTable(
                name: "CertificateAuthority",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    CertificatePem = table.Column<string>(type: "TEXT", maxLength: 32000, nullable: false),
                    PrivateKeyPem = table.Column<string>(type: "TEXT", maxLength: 32000, nullable: true),
                    NotAfterUnixMs = table.Column<long>(type: "INTEGER", nullable: false),
                    CreatedUnixMs = table.Column<long>(type: "INTEGER", nullable: false),
                    IsDefault = table.Column<bool>(type: "INTEGER", nullable: false),
                    Subject = table.Column<string>(type: "TEXT", maxLength: 500, nullable: false),
                    Sha256Fingerprint = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false)
                },
                constraints: table =>
                {
                    // Id autoincrements, so every certificate authority, credential and access row
                    // is referenced by a database-assigned key that is never reused.
                    table.PrimaryKey("PK_CertificateAuthority", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "GrpcCredential",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    OwnerKind = table.Column<int>(type: "INTEGER", nullable: false),
                    OwnerName = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    Source = table.Column<int>(type: "INTEGER", nullable: false),
                    Role = table.Column<int>(type: "INTEGER", nullable: false),
                    CertificateAuthorityId = table.Column<long>(type: "INTEGER", nullable: true),
                    CertificatePem = table.Column<string>(type: "TEXT", maxLength: 32000, nullable: true),
                    PrivateKeyPem = table.Column<string>(type: "TEXT", maxLength: 32000, nullable: true),
                    NotAfterUnixMs = table.Column<long>(type: "INTEGER", nullable: false),
                    Subject = table.Column<string>(type: "TEXT", maxLength: 500, nullable: false),
                    SerialNumber = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    Sha256Fingerprint = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    CreatedUnixMs = table.Column<long>(type: "INTEGER", nullable: false),
                    RevokedUnixMs = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_GrpcCredential", x => x.Id);
                    // No onDelete is given, so deleting an authority neither cascades nor clears
                    // CertificateAuthorityId here. While foreign keys are enforced, an authority
                    // that a credential still references cannot be deleted. A credential with a
                    // null CertificateAuthorityId has no authority link at all.
                    table.ForeignKey(
                        name: "FK_GrpcCredential_CertificateAuthority_CertificateAuthorityId",
                        column: x => x.CertificateAuthorityId,
                        principalTable: "CertificateAuthority",
                        principalColumn: "Id");
                });

            // Each row ties one credential to one instance and records whether access is allowed,
            // the provisioned API key and any provisioning error.
            migrationBuilder.CreateTable(
                name: "GrpcCredentialAccess",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    GrpcCredentialModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    AtherInstanceModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    Allowed = table.Column<bool>(type: "INTEGER", nullable: false),
                    ApiKey = table.Column<string>(type: "TEXT", maxLength: 1000, nullable: true),
                    ApiKeyId = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    ProvisionedUnixMs = table.Column<long>(type: "INTEGER", nullable: true),
                    LastError = table.Column<string>(type: "TEXT", maxLength: 1000, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_GrpcCredentialAccess", x => x.Id);
                    // Cascade means deleting an AtherInstance also removes every access row for
                    // it.
                    table.ForeignKey(
                        name: "FK_GrpcCredentialAccess_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a credential likewise removes all of its access rows, so access
                    // rows never outlive either side.
                    table.ForeignKey(
                        name: "FK_GrpcCredentialAccess_GrpcCredential_GrpcCredentialModelId",
                        column: x => x.GrpcCredentialModelId,
                        principalTable: "GrpcCredential",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateIndex(
                name: "IX_GrpcCredential_CertificateAuthorityId",
                table: "GrpcCredential",
                column: "CertificateAuthorityId");

            // This composite index is not unique, so several credentials, for example revoked and
            // current ones, may share the same OwnerKind and OwnerName.
            migrationBuilder.CreateIndex(
                name: "IX_GrpcCredential_OwnerKind_OwnerName",
                table: "GrpcCredential",
                columns: new[] { "OwnerKind", "OwnerName" });

            // The unique index below leads with the credential id, so lookups by instance alone
            // need this separate index.
            migrationBuilder.CreateIndex(
                name: "IX_GrpcCredentialAccess_AtherInstanceModelId",
                table: "GrpcCredentialAccess",
                column: "AtherInstanceModelId");

            // At most one access row may exist per credential and instance pair; a second insert
            // for the same pair fails instead of adding a duplicate grant.
            migrationBuilder.CreateIndex(
                name: "IX_GrpcCredentialAccess_GrpcCredentialModelId_AtherInstanceModelId",
                table: "GrpcCredentialAccess",
                columns: new[] { "GrpcCredentialModelId", "AtherInstanceModelId" },
                unique: true);

            // The column is nullable, so existing instances keep working with no authority
            // assigned and no default value is needed.
            migrationBuilder.AddColumn<long>(
                name: "CertificateAuthorityId",
                table: "AtherInstance",
                type: "INTEGER",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_AtherInstance_CertificateAuthorityId",
                table: "AtherInstance",
                column: "CertificateAuthorityId");

            // SetNull, unlike the credential link, means deleting an authority detaches its
            // instances instead of deleting them or blocking the delete.
            migrationBuilder.AddForeignKey(
                name: "FK_AtherInstance_CertificateAuthority_CertificateAuthorityId",
                table: "AtherInstance",
                column: "CertificateAuthorityId",
                principalTable: "CertificateAuthority",
                principalColumn: "Id",
                onDelete: ReferentialAction.SetNull);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // This key points at CertificateAuthority, so it must go before that table is dropped
            // below.
            migrationBuilder.DropForeignKey(
                name: "FK_AtherInstance_CertificateAuthority_CertificateAuthorityId",
                table: "AtherInstance");

            // The access table references GrpcCredential, so it is dropped first.
            migrationBuilder.DropTable(
                name: "GrpcCredentialAccess");

            migrationBuilder.DropTable(
                name: "GrpcCredential");

            // The authority table is dropped only after both tables that referenced it are gone.
            migrationBuilder.DropTable(
                name: "CertificateAuthority");

            // The index covers CertificateAuthorityId, so it is removed before that column is
            // dropped.
            migrationBuilder.DropIndex(
                name: "IX_AtherInstance_CertificateAuthorityId",
                table: "AtherInstance");

            // Dropping the column returns AtherInstance to its shape before this migration.
            migrationBuilder.DropColumn(
                name: "CertificateAuthorityId",
                table: "AtherInstance");
        }
    }
}
