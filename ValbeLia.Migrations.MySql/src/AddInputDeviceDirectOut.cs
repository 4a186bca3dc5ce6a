/*
 * Adds five direct-out columns to the InputDeviceAudioStream table in Up, and Down drops the same
 * five so a rollback restores the earlier schema. The two text columns are nullable and use the
 * utf8mb4 character set. The flag and numeric columns are non-nullable with defaults, so existing
 * rows get a value.
 */
namespace ValbeLia.Migrations.MySql.Migrations {
    /// <inheritdoc />
    public partial class AddInputDeviceDirectOut : global::Microsoft.EntityFrameworkCore.Migrations.Migration {
        /// <inheritdoc />
        protected override void Up(global::Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder) {
            // The positional arguments follow AddColumn's parameter order, giving maxLength 100
            // and nullable true, so existing rows hold null; the annotation sets the MySQL
            // character set.
            migrationBuilder.AddColumn<string>("DirectOutCodec", "InputDeviceAudioStream", "varchar(100)", null, 100, false, null, true, null, null, null, null, null, null, null, null, null).Annotation("MySql:CharSet", "utf8mb4");
            migrationBuilder.AddColumn<string>("DirectOutDestinationsJson", "InputDeviceAudioStream", "varchar(8000)", null, 8000, false, null, true, null, null, null, null, null, null, null, null, null).Annotation("MySql:CharSet", "utf8mb4");
            // Default false means rows that existed before the migration read as disabled.
            migrationBuilder.AddColumn<bool>("DirectOutEnabled", "InputDeviceAudioStream", "tinyint(1)", null, null, false, null, false, false, null, null, null, null, null, null, null, null);
            // Default 0 fills existing rows; the bigint column below does the same with 0L.
            migrationBuilder.AddColumn<int>("DirectOutPacketTimeMicroseconds", "InputDeviceAudioStream", "int", null, null, false, null, false, 0, null, null, null, null, null, null, null, null);
            migrationBuilder.AddColumn<long>("DirectOutSessionId", "InputDeviceAudioStream", "bigint", null, null, false, null, false, 0L, null, null, null, null, null, null, null, null);
        }

        /// <inheritdoc />
        protected override void Down(global::Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder) {
            // Dropping a column discards its stored values, and a later Up brings the column back
            // only with its default.
            migrationBuilder.DropColumn("DirectOutCodec", "InputDeviceAudioStream");

            migrationBuilder.DropColumn("DirectOutDestinationsJson", "InputDeviceAudioStream");

            migrationBuilder.DropColumn("DirectOutEnabled", "InputDeviceAudioStream");

            migrationBuilder.DropColumn("DirectOutPacketTimeMicroseconds", "InputDeviceAudioStream");

            migrationBuilder.DropColumn("DirectOutSessionId", "InputDeviceAudioStream");
        }
    }
}
