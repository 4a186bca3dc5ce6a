using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations;

/// <inheritdoc />
[DbContext(typeof(AppDbContext))]
[Migration("20261208120000_NotificationsAndAdminEvents")]
public partial class NotificationsAndAdminEvents : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Events may now belong to no instance. The new definition has no default, so the 0
        // default set by the initial migration goes and an insert that omits the column stores
        // NULL. The cascade from AtherInstance still covers rows that hold a value; rows with NULL
        // are left alone when an instance is deleted.
        migrationBuilder.AlterColumn<long>(
            name: "AtherInstanceModelId",
            table: "SystemEvent",
            type: "bigint",
            nullable: true,
            oldClrType: typeof(long),
            oldType: "bigint",
            oldDefaultValue: 0L);

        // Kind and Provider are stored as int. SettingsJson is required and Secret may be null.
        // Both are capped at 4000, the largest size a sized nvarchar column takes.
        migrationBuilder.CreateTable(
            name: "NotificationChannel",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("SqlServer:Identity", "1, 1"),
                Name = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false),
                Kind = table.Column<int>(type: "int", nullable: false),
                Provider = table.Column<int>(type: "int", nullable: false),
                Enabled = table.Column<bool>(type: "bit", nullable: false),
                Secret = table.Column<string>(type: "nvarchar(4000)", maxLength: 4000, nullable: true),
                SettingsJson = table.Column<string>(type: "nvarchar(4000)", maxLength: 4000, nullable: false),
                CreatedAt = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: false),
                UpdatedAt = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_NotificationChannel", x => x.Id);
            });

        // This table has no foreign keys, and nothing here limits it to a single row. The burst,
        // window, hourly and dedupe values are non-null ints with no default, so every insert must
        // supply them.
        migrationBuilder.CreateTable(
            name: "NotificationSettings",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("SqlServer:Identity", "1, 1"),
                AdminPublicUrl = table.Column<string>(type: "nvarchar(500)", maxLength: 500, nullable: true),
                RecipientBurst = table.Column<int>(type: "int", nullable: false),
                RecipientWindowMinutes = table.Column<int>(type: "int", nullable: false),
                ChannelMaxPerHour = table.Column<int>(type: "int", nullable: false),
                DedupeMinutes = table.Column<int>(type: "int", nullable: false),
                SendDigest = table.Column<bool>(type: "bit", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_NotificationSettings", x => x.Id);
            });

        // Each recipient belongs to exactly one channel. MinSeverity and NotifyOnClear are stored
        // per recipient, not per channel.
        migrationBuilder.CreateTable(
            name: "NotificationRecipient",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("SqlServer:Identity", "1, 1"),
                NotificationChannelModelId = table.Column<long>(type: "bigint", nullable: false),
                Name = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false),
                Address = table.Column<string>(type: "nvarchar(320)", maxLength: 320, nullable: false),
                Enabled = table.Column<bool>(type: "bit", nullable: false),
                MinSeverity = table.Column<int>(type: "int", nullable: false),
                Categories = table.Column<string>(type: "nvarchar(500)", maxLength: 500, nullable: true),
                NotifyOnClear = table.Column<bool>(type: "bit", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_NotificationRecipient", x => x.Id);
                // Deleting a channel deletes its recipients.
                table.ForeignKey(
                    name: "FK_NotificationRecipient_NotificationChannel_NotificationChannelModelId",
                    column: x => x.NotificationChannelModelId,
                    principalTable: "NotificationChannel",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade);
            });

        // Serves lookups of a channel's recipients and the cascade delete from
        // NotificationChannel.
        migrationBuilder.CreateIndex(
            name: "IX_NotificationRecipient_NotificationChannelModelId",
            table: "NotificationRecipient",
            column: "NotificationChannelModelId");

        // This delivery log has no foreign keys. Deleting a channel or a system event leaves its
        // deliveries in place. ChannelName, Provider and Recipient are stored on the row, so it
        // stays readable after the channel is gone. Recipient and Title have the same lengths as
        // NotificationRecipient.Address and SystemEvent.Title, so those values fit whole.
        migrationBuilder.CreateTable(
            name: "NotificationDelivery",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("SqlServer:Identity", "1, 1"),
                TimestampUnixMs = table.Column<long>(type: "bigint", nullable: false),
                NotificationChannelModelId = table.Column<long>(type: "bigint", nullable: true),
                Provider = table.Column<int>(type: "int", nullable: false),
                ChannelName = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false),
                Recipient = table.Column<string>(type: "nvarchar(320)", maxLength: 320, nullable: false),
                SystemEventId = table.Column<long>(type: "bigint", nullable: true),
                ConditionId = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: true),
                Severity = table.Column<int>(type: "int", nullable: false),
                Title = table.Column<string>(type: "nvarchar(500)", maxLength: 500, nullable: false),
                Status = table.Column<int>(type: "int", nullable: false),
                ProviderMessageId = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: true),
                Error = table.Column<string>(type: "nvarchar(1000)", maxLength: 1000, nullable: true)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_NotificationDelivery", x => x.Id);
            });

        // Serves queries filtered or ordered by delivery time.
        migrationBuilder.CreateIndex(
            name: "IX_NotificationDelivery_TimestampUnixMs",
            table: "NotificationDelivery",
            column: "TimestampUnixMs");
    }

    // The same steps as the MySQL and SQLite migrations of this name.
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Recipients are dropped before channels, whose Id their foreign key references. The
        // delivery and settings tables have no foreign keys, so their place in this order is free.
        migrationBuilder.DropTable(name: "NotificationDelivery");

        migrationBuilder.DropTable(name: "NotificationRecipient");

        migrationBuilder.DropTable(name: "NotificationSettings");

        migrationBuilder.DropTable(name: "NotificationChannel");

        // Back to required. The default 0 returns for inserts that omit the column.
        migrationBuilder.AlterColumn<long>(
            name: "AtherInstanceModelId",
            table: "SystemEvent",
            type: "bigint",
            nullable: false,
            defaultValue: 0L,
            oldClrType: typeof(long),
            oldType: "bigint",
            oldNullable: true);
    }
}
