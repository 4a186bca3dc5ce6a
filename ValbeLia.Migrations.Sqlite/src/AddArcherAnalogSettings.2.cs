/*
 * Extends the ArcherGateways table with twelve columns of analog settings and can undo that
 * change. Up adds one nullable TEXT column and eleven non-nullable numeric columns, each with its
 * own default. Down drops the same twelve columns by name. Entity Framework Core runs Up when the
 * database moves past this migration and Down when it is rolled back, so the two lists must stay
 * matched column for column.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <summary>
    /// Add analog-settings columns to the Archer gateway table.
    /// </summary>
    [DbContext(typeof(AppDbContext))]
    [Migration("20261202010000_AddArcherAnalogSettings")]
    public partial class AddArcherAnalogSettings : Migration
    {
        /// <summary>
        /// SQLite only allows adding a NOT NULL column when it has a non-null default, and that
        /// default becomes the stored value in every row already in the table. Without the defaults
        /// below, existing gateways could not receive these columns.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Only this column is nullable and has no default, so existing gateways read null here
            // until a value is written. The database declares it only as TEXT, so it checks no
            // format for the content.
            migrationBuilder.AddColumn<string>(
                name: "AnalogSetpointAddressesJson",
                table: "ArcherGateways",
                type: "TEXT",
                nullable: true);

            // The speed and low-speed settings are stored as REAL and the gain, scale and pressure
            // settings as INTEGER, matching the generic type given to each AddColumn call and the
            // type of its default.
            migrationBuilder.AddColumn<double>(
                name: "AnalogMaxSpeedFull",
                table: "ArcherGateways",
                type: "REAL",
                nullable: false,
                defaultValue: 100.0);

            migrationBuilder.AddColumn<int>(
                name: "AnalogFanSpeedGain",
                table: "ArcherGateways",
                type: "INTEGER",
                nullable: false,
                defaultValue: 40);

            migrationBuilder.AddColumn<int>(
                name: "AnalogFanSpeedScale",
                table: "ArcherGateways",
                type: "INTEGER",
                nullable: false,
                defaultValue: 50);

            migrationBuilder.AddColumn<int>(
                name: "AnalogPush2SpeedGain",
                table: "ArcherGateways",
                type: "INTEGER",
                nullable: false,
                defaultValue: 30);

            migrationBuilder.AddColumn<int>(
                name: "AnalogPush2SpeedScale",
                table: "ArcherGateways",
                type: "INTEGER",
                nullable: false,
                defaultValue: 54);

            migrationBuilder.AddColumn<double>(
                name: "AnalogPushMaxSpeedFull",
                table: "ArcherGateways",
                type: "REAL",
                nullable: false,
                defaultValue: 100.0);

            migrationBuilder.AddColumn<double>(
                name: "AnalogFan1LowSpeed",
                table: "ArcherGateways",
                type: "REAL",
                nullable: false,
                defaultValue: 10.0);

            migrationBuilder.AddColumn<double>(
                name: "AnalogFan2LowSpeed",
                table: "ArcherGateways",
                type: "REAL",
                nullable: false,
                defaultValue: 5.0);

            migrationBuilder.AddColumn<int>(
                name: "AnalogOscSpeedGain",
                table: "ArcherGateways",
                type: "INTEGER",
                nullable: false,
                defaultValue: 10);

            migrationBuilder.AddColumn<int>(
                name: "AnalogOscSpeedScale",
                table: "ArcherGateways",
                type: "INTEGER",
                nullable: false,
                defaultValue: 72);

            // This is the last column added. Any column added to Up needs a matching DropColumn in
            // Down, or a rollback leaves it in the table.
            migrationBuilder.AddColumn<int>(
                name: "AnalogPressure",
                table: "ArcherGateways",
                type: "INTEGER",
                nullable: false,
                defaultValue: 50);
        }

        /// <summary>
        /// Reverts Up by dropping each added column, so the values held in them are lost. Running
        /// Up again refills the numeric columns with their defaults rather than the earlier values,
        /// and leaves the TEXT column null.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "AnalogSetpointAddressesJson",
                table: "ArcherGateways");

            migrationBuilder.DropColumn(
                name: "AnalogMaxSpeedFull",
                table: "ArcherGateways");

            migrationBuilder.DropColumn(
                name: "AnalogFanSpeedGain",
                table: "ArcherGateways");

            migrationBuilder.DropColumn(
                name: "AnalogFanSpeedScale",
                table: "ArcherGateways");

            migrationBuilder.DropColumn(
                name: "AnalogPush2SpeedGain",
                table: "ArcherGateways");

            migrationBuilder.DropColumn(
                name: "AnalogPush2SpeedScale",
                table: "ArcherGateways");

            migrationBuilder.DropColumn(
                name: "AnalogPushMaxSpeedFull",
                table: "ArcherGateways");

            migrationBuilder.DropColumn(
                name: "AnalogFan1LowSpeed",
                table: "ArcherGateways");

            migrationBuilder.DropColumn(
                name: "AnalogFan2LowSpeed",
                table: "ArcherGateways");

            migrationBuilder.DropColumn(
                name: "AnalogOscSpeedGain",
                table: "ArcherGateways");

            migrationBuilder.DropColumn(
                name: "AnalogOscSpeedScale",
                table: "ArcherGateways");

            migrationBuilder.DropColumn(
                name: "AnalogPressure",
                table: "ArcherGateways");
        }
    }
}
