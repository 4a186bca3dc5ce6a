/*
 * Moves per-user web panel login and reset state off WebPanelUser into a new WebPanelUserCoreState
 * table that holds one row per user and instance pair. Up drops six columns from WebPanelUser,
 * then creates the table with cascading keys to both parents. Down drops the table and re-adds the
 * columns. Neither direction copies values between the two places, so stored column or row data is
 * gone after either one runs.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#pragma warning disable CS8618

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    public partial class MovePanelCredentialsToCores : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The six column drops run before the new table is created. The new table reuses the
            // names LastLoginAt, PasswordIsReset and ResetToken, and adds ResetRequested, Reported
            // and ReportedAtUnixMs.
            migrationBuilder.DropColumn(
                name: "AuthGeneration",
                table: "WebPanelUser");

            migrationBuilder.DropColumn(
                name: "LastLoginAt",
                table: "WebPanelUser");

            migrationBuilder.DropColumn(
                name: "PasswordHash",
                table: "WebPanelUser");

            migrationBuilder.DropColumn(
                name: "PasswordIsReset",
                table: "WebPanelUser");

            migrationBuilder.DropColumn(
                name: "ResetPending",
                table: "WebPanelUser");

            migrationBuilder.DropColumn(
                name: "ResetToken",
                table: "WebPanelUser");

            // Each row carries the reset flags, token and last login for one user on one instance.
            // Reported and ReportedAtUnixMs are both stored here.
            migrationBuilder.CreateTable(
                name: "WebPanelUserCoreState",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    WebPanelUserId = table.Column<long>(type: "INTEGER", nullable: false),
                    AtherInstanceModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    ResetRequested = table.Column<bool>(type: "INTEGER", nullable: false),
                    PasswordIsReset = table.Column<bool>(type: "INTEGER", nullable: false),
                    ResetToken = table.Column<string>(type: "TEXT", maxLength: 64, nullable: true),
                    LastLoginAt = table.Column<long>(type: "INTEGER", nullable: true),
                    ReportedAtUnixMs = table.Column<long>(type: "INTEGER", nullable: true),
                    Reported = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The Sqlite:Autoincrement annotation on Id makes SQLite use AUTOINCREMENT, so
                    // ids of deleted rows are not handed out again.
                    table.PrimaryKey("PK_WebPanelUserCoreState", x => x.Id);
                    // Deleting an AtherInstance row removes every state row for that instance.
                    table.ForeignKey(
                        name: "FK_WebPanelUserCoreState_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a WebPanelUser removes all of that user's per-instance state rows.
                    table.ForeignKey(
                        name: "FK_WebPanelUserCoreState_WebPanelUser_WebPanelUserId",
                        column: x => x.WebPanelUserId,
                        principalTable: "WebPanelUser",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The composite index leads with WebPanelUserId, so this index serves lookups by
            // instance alone.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelUserCoreState_AtherInstanceModelId",
                table: "WebPanelUserCoreState",
                column: "AtherInstanceModelId");

            // Allows at most one state row per user and instance. Inserting a second row for the
            // same pair fails.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelUserCoreState_WebPanelUserId_AtherInstanceModelId",
                table: "WebPanelUserCoreState",
                columns: new[] { "WebPanelUserId", "AtherInstanceModelId" },
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down drops the dependent table before re-adding columns to WebPanelUser. Its stored
            // state is lost.
            migrationBuilder.DropTable(
                name: "WebPanelUserCoreState");

            // The column is non-nullable, so existing rows are filled with 0.
            migrationBuilder.AddColumn<long>(
                name: "AuthGeneration",
                table: "WebPanelUser",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0L);

            migrationBuilder.AddColumn<long>(
                name: "LastLoginAt",
                table: "WebPanelUser",
                type: "INTEGER",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "PasswordHash",
                table: "WebPanelUser",
                type: "TEXT",
                maxLength: 255,
                nullable: true);

            // Existing rows get false for this flag and for ResetPending below.
            migrationBuilder.AddColumn<bool>(
                name: "PasswordIsReset",
                table: "WebPanelUser",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "ResetPending",
                table: "WebPanelUser",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // This column is re-added with a maximum length of 19, while the dropped table's
            // ResetToken allowed 64.
            migrationBuilder.AddColumn<string>(
                name: "ResetToken",
                table: "WebPanelUser",
                type: "TEXT",
                maxLength: 19,
                nullable: true);
        }
    }
}
