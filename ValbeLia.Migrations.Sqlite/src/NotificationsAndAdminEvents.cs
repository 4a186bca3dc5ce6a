/*
 * Schema migration for an EF Core SQLite store that adds notification channels, per-channel
 * recipients, a delivery log and a settings table, and lets SystemEvent.AtherInstanceModelId hold
 * null. Up creates NotificationChannel before NotificationRecipient because the recipient's
 * foreign key needs its principal table to exist. Down drops the tables in reverse dependency
 * order and makes the column required again. The DbContext and Migration attributes bind this
 * class to AppDbContext and give it the identifier EF Core uses to order and record applied
 * migrations.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261116120000_NotificationsAndAdminEvents")]
    public partial class NotificationsAndAdminEvents : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The inverse of Down: notification channels, their recipients and deliveries, and the
            // notification settings row.
            migrationBuilder.CreateTable(
                name: "NotificationChannel",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    Kind = table.Column<int>(type: "INTEGER", nullable: false),
                    Provider = table.Column<int>(type: "INTEGER", nullable: false),
                    Enabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    Secret = table.Column<string>(type: "TEXT", maxLength: 4000, nullable: true),
                    SettingsJson = table.Column<string>(type: "TEXT", maxLength: 4000, nullable: false),
                    CreatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    UpdatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // Ids use SQLite AUTOINCREMENT, so a deleted channel's id is never handed out
                    // again. SettingsJson is required while Secret may be null, and both allow up
                    // to 4000 characters.
                    table.PrimaryKey("PK_NotificationChannel", x => x.Id);
                });

            // Deliveries have no foreign key to NotificationChannel. The nullable channel id sits
            // beside the delivery's own ChannelName and Provider columns, so the database keeps a
            // delivery row when its channel is deleted, and the row still names that channel.
            migrationBuilder.CreateTable(
                name: "NotificationDelivery",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    TimestampUnixMs = table.Column<long>(type: "INTEGER", nullable: false),
                    NotificationChannelModelId = table.Column<long>(type: "INTEGER", nullable: true),
                    Provider = table.Column<int>(type: "INTEGER", nullable: false),
                    ChannelName = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    Recipient = table.Column<string>(type: "TEXT", maxLength: 320, nullable: false),
                    SystemEventId = table.Column<long>(type: "INTEGER", nullable: true),
                    ConditionId = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true),
                    Severity = table.Column<int>(type: "INTEGER", nullable: false),
                    Title = table.Column<string>(type: "TEXT", maxLength: 500, nullable: false),
                    Status = table.Column<int>(type: "INTEGER", nullable: false),
                    ProviderMessageId = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true),
                    Error = table.Column<string>(type: "TEXT", maxLength: 1000, nullable: true)
                },
                constraints: table =>
                {
                    // SystemEventId and ConditionId are likewise plain nullable columns with no
                    // constraint, so a delivery need not point at an event or a condition.
                    table.PrimaryKey("PK_NotificationDelivery", x => x.Id);
                });

            // Address allows 320 characters, the same limit as NotificationDelivery.Recipient, so
            // any stored address fits in a delivery row.
            migrationBuilder.CreateTable(
                name: "NotificationRecipient",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    NotificationChannelModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    Address = table.Column<string>(type: "TEXT", maxLength: 320, nullable: false),
                    Enabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    MinSeverity = table.Column<int>(type: "INTEGER", nullable: false),
                    Categories = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true),
                    NotifyOnClear = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_NotificationRecipient", x => x.Id);
                    // NotificationChannelModelId is required, so every recipient belongs to
                    // exactly one channel. Cascade means deleting a channel also deletes all of
                    // its recipients.
                    table.ForeignKey(
                        name: "FK_NotificationRecipient_NotificationChannel_NotificationChannelModelId",
                        column: x => x.NotificationChannelModelId,
                        principalTable: "NotificationChannel",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The migration inserts no row and adds no constraint limiting this table to one row,
            // so it starts empty. Its limits are plain required integers with no default or range
            // check.
            migrationBuilder.CreateTable(
                name: "NotificationSettings",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AdminPublicUrl = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true),
                    RecipientBurst = table.Column<int>(type: "INTEGER", nullable: false),
                    RecipientWindowMinutes = table.Column<int>(type: "INTEGER", nullable: false),
                    ChannelMaxPerHour = table.Column<int>(type: "INTEGER", nullable: false),
                    DedupeMinutes = table.Column<int>(type: "INTEGER", nullable: false),
                    SendDigest = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_NotificationSettings", x => x.Id);
                });

            // Indexing the millisecond Unix timestamp lets queries that filter or sort deliveries
            // by time use the index instead of scanning the whole table.
            migrationBuilder.CreateIndex(
                name: "IX_NotificationDelivery_TimestampUnixMs",
                table: "NotificationDelivery",
                column: "TimestampUnixMs");

            // The index on the foreign key column lets loading a channel's recipients, and the
            // cascade delete from NotificationChannel, find matching rows without a full scan.
            migrationBuilder.CreateIndex(
                name: "IX_NotificationRecipient_NotificationChannelModelId",
                table: "NotificationRecipient",
                column: "NotificationChannelModelId");

            // Admin events are not tied to an instance, so the instance becomes optional.
            migrationBuilder.AlterColumn<long>(
                name: "AtherInstanceModelId",
                table: "SystemEvent",
                type: "INTEGER",
                nullable: true,
                oldClrType: typeof(long),
                oldType: "INTEGER");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Tables are dropped with dependents first. NotificationRecipient references
            // NotificationChannel, so the channel table is dropped last, after every table that
            // points at it is gone.
            migrationBuilder.DropTable(
                name: "NotificationDelivery");

            migrationBuilder.DropTable(
                name: "NotificationRecipient");

            migrationBuilder.DropTable(
                name: "NotificationSettings");

            migrationBuilder.DropTable(
                name: "NotificationChannel");

            // Makes AtherInstanceModelId required again, with 0 as the column default. The SQLite
            // provider cannot change a column's nullability in place, so EF Core rebuilds the
            // SystemEvent table to apply this change.
            migrationBuilder.AlterColumn<long>(
                name: "AtherInstanceModelId",
                table: "SystemEvent",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0L,
                oldClrType: typeof(long),
                oldType: "INTEGER",
                oldNullable: true);
        }
    }
}
