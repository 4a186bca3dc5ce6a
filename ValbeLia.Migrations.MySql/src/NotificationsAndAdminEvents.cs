/*
 * Adds notification storage to a MySQL schema and loosens one existing column; the code is run by
 * Entity Framework Core migrations rather than called directly. Up first makes
 * SystemEvent.AtherInstanceModelId nullable. It then creates four tables: channels, settings,
 * recipients tied to a channel, and a delivery log. Down undoes these steps in reverse order so
 * that a dependent table is always dropped before the table it points to.
 */
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    public partial class NotificationsAndAdminEvents : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Drops the old default of 0 and allows NULL, so a new SystemEvent row no longer needs
            // this id. Rows that already hold 0 keep 0, because changing a column's nullability
            // does not rewrite stored values.
            migrationBuilder.AlterColumn<long>(
                name: "AtherInstanceModelId",
                table: "SystemEvent",
                type: "bigint",
                nullable: true,
                oldClrType: typeof(long),
                oldType: "bigint",
                oldDefaultValue: 0L);

            // Created before NotificationRecipient because that table's foreign key needs this
            // table to exist first. The IdentityColumn annotation makes Id an AUTO_INCREMENT
            // column. Because utf8mb4 uses up to 4 bytes per character, each varchar(4000) column
            // can take up to 16,000 bytes. tinyint(1) holds the bool as 0 or 1. datetime(6) keeps
            // microseconds but has no time-zone field.
            migrationBuilder.CreateTable(
                name: "NotificationChannel",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Name = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Kind = table.Column<int>(type: "int", nullable: false),
                    Provider = table.Column<int>(type: "int", nullable: false),
                    Enabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    Secret = table.Column<string>(type: "varchar(4000)", maxLength: 4000, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    SettingsJson = table.Column<string>(type: "varchar(4000)", maxLength: 4000, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    CreatedAt = table.Column<DateTimeOffset>(type: "datetime(6)", nullable: false),
                    UpdatedAt = table.Column<DateTimeOffset>(type: "datetime(6)", nullable: false)
                },
                constraints: table =>
                {
                    // Id alone is the key, so the table has no other uniqueness rule and two
                    // channels may share a Name.
                    table.PrimaryKey("PK_NotificationChannel", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // This table has no foreign keys, so it can be created and dropped independently of
            // the other tables. Its limits are plain int columns with no defaults, so each
            // inserted row must supply every one of them.
            migrationBuilder.CreateTable(
                name: "NotificationSettings",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AdminPublicUrl = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    RecipientBurst = table.Column<int>(type: "int", nullable: false),
                    RecipientWindowMinutes = table.Column<int>(type: "int", nullable: false),
                    ChannelMaxPerHour = table.Column<int>(type: "int", nullable: false),
                    DedupeMinutes = table.Column<int>(type: "int", nullable: false),
                    SendDigest = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    // No constraint here limits how many settings rows may exist.
                    table.PrimaryKey("PK_NotificationSettings", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Each recipient must belong to exactly one channel, because
            // NotificationChannelModelId is non-nullable and is covered by the foreign key below.
            migrationBuilder.CreateTable(
                name: "NotificationRecipient",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    NotificationChannelModelId = table.Column<long>(type: "bigint", nullable: false),
                    Name = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Address = table.Column<string>(type: "varchar(320)", maxLength: 320, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Enabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    MinSeverity = table.Column<int>(type: "int", nullable: false),
                    Categories = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    NotifyOnClear = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    // Id is the only unique column, so the same Address may appear more than once,
                    // even under the same channel.
                    table.PrimaryKey("PK_NotificationRecipient", x => x.Id);
                    // The name is cut to MySQL's 64-character identifier limit. It counts as 3 for
                    // "FK_", plus 21 for the child table, 1 for the separator, 19 for the parent
                    // table, 1 for the next separator, 18 letters of the column name and "~",
                    // which makes 64. Cascade means that deleting a channel also deletes all of
                    // its recipients.
                    table.ForeignKey(
                        name: "FK_NotificationRecipient_NotificationChannel_NotificationChanne~",
                        column: x => x.NotificationChannelModelId,
                        principalTable: "NotificationChannel",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Gives the foreign key column an index, which InnoDB needs for the constraint and
            // which speeds up listing a channel's recipients.
            migrationBuilder.CreateIndex(
                name: "IX_NotificationRecipient_NotificationChannelModelId",
                table: "NotificationRecipient",
                column: "NotificationChannelModelId");

            // The delivery log stores NotificationChannelModelId without a foreign key. A row can
            // therefore keep its channel id after that channel is deleted, and ChannelName and
            // Recipient remain as text on the row.
            migrationBuilder.CreateTable(
                name: "NotificationDelivery",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    TimestampUnixMs = table.Column<long>(type: "bigint", nullable: false),
                    NotificationChannelModelId = table.Column<long>(type: "bigint", nullable: true),
                    Provider = table.Column<int>(type: "int", nullable: false),
                    ChannelName = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Recipient = table.Column<string>(type: "varchar(320)", maxLength: 320, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    SystemEventId = table.Column<long>(type: "bigint", nullable: true),
                    ConditionId = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Severity = table.Column<int>(type: "int", nullable: false),
                    Title = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Status = table.Column<int>(type: "int", nullable: false),
                    ProviderMessageId = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Error = table.Column<string>(type: "varchar(1000)", maxLength: 1000, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    // No foreign keys are declared, so SystemEventId is also not checked against
                    // the SystemEvent table.
                    table.PrimaryKey("PK_NotificationDelivery", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Indexes the time stored as milliseconds since the Unix epoch, so range filters and
            // ordering by time can use the index. For example, the last minute spans 60,000 units.
            migrationBuilder.CreateIndex(
                name: "IX_NotificationDelivery_TimestampUnixMs",
                table: "NotificationDelivery",
                column: "TimestampUnixMs");
        }

        /// <summary>
        /// Reverses Up, dropping the tables before the column is restored.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // This table has no foreign keys, so it can be dropped first.
            migrationBuilder.DropTable(name: "NotificationDelivery");
            // Must be dropped before NotificationChannel, because its foreign key references that
            // table.
            migrationBuilder.DropTable(name: "NotificationRecipient");
            migrationBuilder.DropTable(name: "NotificationSettings");
            // Dropped last of the four tables, once no foreign key refers to it.
            migrationBuilder.DropTable(name: "NotificationChannel");

            // Restores NOT NULL with a default of 0, which is the exact reverse of the first step
            // in Up.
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
}
