using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    /// <summary>
    /// The TURN server's listening and external addresses may be blank (every interface, no
    /// advertised name), and its shared secret is made only once TURN is turned on.
    /// </summary>
    [DbContext(typeof(AppDbContext))]
    [Migration("20261214110000_TurnSettingsOptional")]
    public partial class TurnSettingsOptional : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Up only drops the NOT NULL rule; type and length stay the same, so existing values
            // are kept as they are. A blank listening address means every interface.
            migrationBuilder.AlterColumn<string>(
                name: "ListeningAddress",
                table: "TurnServerSettings",
                type: "nvarchar(100)",
                maxLength: 100,
                nullable: true,
                oldClrType: typeof(string),
                oldType: "nvarchar(100)",
                oldMaxLength: 100);

            // A null external address means no name is advertised.
            migrationBuilder.AlterColumn<string>(
                name: "ExternalAddress",
                table: "TurnServerSettings",
                type: "nvarchar(255)",
                maxLength: 255,
                nullable: true,
                oldClrType: typeof(string),
                oldType: "nvarchar(255)",
                oldMaxLength: 255);

            // A null secret marks a TURN server whose secret has not yet been made because TURN is
            // off.
            migrationBuilder.AlterColumn<string>(
                name: "AuthSecret",
                table: "TurnServerSettings",
                type: "nvarchar(200)",
                maxLength: 200,
                nullable: true,
                oldClrType: typeof(string),
                oldType: "nvarchar(200)",
                oldMaxLength: 200);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The empty default fills rows that hold null so the column can become NOT NULL again.
            // After rollback, blank and null can no longer be told apart.
            migrationBuilder.AlterColumn<string>(
                name: "ListeningAddress",
                table: "TurnServerSettings",
                type: "nvarchar(100)",
                maxLength: 100,
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "nvarchar(100)",
                oldMaxLength: 100,
                oldNullable: true);

            migrationBuilder.AlterColumn<string>(
                name: "ExternalAddress",
                table: "TurnServerSettings",
                type: "nvarchar(255)",
                maxLength: 255,
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "nvarchar(255)",
                oldMaxLength: 255,
                oldNullable: true);

            // A row whose secret was never made comes back holding the default rather than a real
            // secret.
            migrationBuilder.AlterColumn<string>(
                name: "AuthSecret",
                table: "TurnServerSettings",
                type: "nvarchar(200)",
                maxLength: 200,
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "nvarchar(200)",
                oldMaxLength: 200,
                oldNullable: true);
        }
    }
}
