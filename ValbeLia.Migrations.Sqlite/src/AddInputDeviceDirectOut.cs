/*
 * Adds five direct-out settings columns to the InputDeviceAudioStream table of a SQLite database,
 * and removes them again on rollback. Up creates the columns and Down drops the same five, so
 * applying and then reverting leaves the table's columns as they were, though any values stored in
 * the new columns are discarded.
 */
#nullable disable

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(AppDbContext))]
    [Microsoft.EntityFrameworkCore.Migrations.Migration("20261125205522_AddInputDeviceDirectOut")]
    public partial class AddInputDeviceDirectOut : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        /// <inheritdoc />
        protected override void Up(Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder)
        {
            // Nullable, so rows that already exist get NULL rather than needing a codec value.
            migrationBuilder.AddColumn<string>(
                name: "DirectOutCodec",
                table: "InputDeviceAudioStream",
                type: "TEXT",
                maxLength: 100,
                nullable: true);

            // Holds the destinations as JSON text and is nullable like the codec column; SQLite's
            // TEXT type does not enforce the 8000 limit itself.
            migrationBuilder.AddColumn<string>(
                name: "DirectOutDestinationsJson",
                table: "InputDeviceAudioStream",
                type: "TEXT",
                maxLength: 8000,
                nullable: true);

            // SQLite has no boolean type, so the flag is stored as INTEGER; because it is
            // non-nullable, existing rows are filled with the default false (0).
            migrationBuilder.AddColumn<bool>(
                name: "DirectOutEnabled",
                table: "InputDeviceAudioStream",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // Non-nullable with a default, so every existing row starts with a packet time of 0.
            migrationBuilder.AddColumn<int>(
                name: "DirectOutPacketTimeMicroseconds",
                table: "InputDeviceAudioStream",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            // SQLite INTEGER holds 64-bit values, so it fits a long; existing rows get 0.
            migrationBuilder.AddColumn<long>(
                name: "DirectOutSessionId",
                table: "InputDeviceAudioStream",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0L);
        }

        /// <inheritdoc />
        protected override void Down(Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder)
        {
            // Dropping a column discards whatever was stored in it, so a rollback loses all
            // direct-out settings.
            migrationBuilder.DropColumn(
                name: "DirectOutCodec",
                table: "InputDeviceAudioStream");

            migrationBuilder.DropColumn(
                name: "DirectOutDestinationsJson",
                table: "InputDeviceAudioStream");

            migrationBuilder.DropColumn(
                name: "DirectOutEnabled",
                table: "InputDeviceAudioStream");

            migrationBuilder.DropColumn(
                name: "DirectOutPacketTimeMicroseconds",
                table: "InputDeviceAudioStream");

            migrationBuilder.DropColumn(
                name: "DirectOutSessionId",
                table: "InputDeviceAudioStream");
        }
    }
}
