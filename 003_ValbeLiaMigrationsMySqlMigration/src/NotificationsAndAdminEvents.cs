using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    public partial class NotificationsAndAdminEvents : Migration
    {
        /// <summary>
        /// Reverses this migration's Up step.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(name: "NotificationDelivery");
            migrationBuilder.DropTable(name: "NotificationRecipient");
            migrationBuilder.DropTable(name: "NotificationSettings");
            migrationBuilder.DropTable(name: "NotificationChannel");

            // Makes the column required again; the zero default fills inserts that omit the value,
            // so any existing null rows must be acceptable to MySQL as non-null before this step.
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
