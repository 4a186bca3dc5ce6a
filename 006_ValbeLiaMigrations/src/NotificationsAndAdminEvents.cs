using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    public partial class NotificationsAndAdminEvents : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The four notification tables are dropped here, with NotificationChannel last; keep
            // that order if tables added later refer to it.
            migrationBuilder.DropTable(
                name: "NotificationDelivery");

            migrationBuilder.DropTable(
                name: "NotificationRecipient");

            migrationBuilder.DropTable(
                name: "NotificationSettings");

            migrationBuilder.DropTable(
                name: "NotificationChannel");

            // This makes AtherInstanceModelId required again, with 0L given as its default value.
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
