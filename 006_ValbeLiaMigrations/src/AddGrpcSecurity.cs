using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations
{
    public partial class AddGrpcSecurity : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The foreign key from AtherInstance must go first; while it exists, dropping
            // CertificateAuthority would fail or leave AtherInstance pointing at a missing table.
            migrationBuilder.DropForeignKey(
                name: "FK_AtherInstance_CertificateAuthority_CertificateAuthorityId",
                table: "AtherInstance");

            // Access grants are dropped before GrpcCredential because they reference it.
            migrationBuilder.DropTable(
                name: "GrpcCredentialAccess");

            migrationBuilder.DropTable(
                name: "GrpcCredential");

            migrationBuilder.DropTable(
                name: "CertificateAuthority");

            // The index is removed before its column, since the column cannot be dropped while an
            // index covers it.
            migrationBuilder.DropIndex(
                name: "IX_AtherInstance_CertificateAuthorityId",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "CertificateAuthorityId",
                table: "AtherInstance");
        }
    }
}
