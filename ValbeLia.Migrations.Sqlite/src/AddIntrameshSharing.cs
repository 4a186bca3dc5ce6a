/*
 * An Entity Framework Core migration for the SQLite schema. Up adds five non-nullable boolean
 * columns, each defaulting to false, and one nullable integer column. Down drops the same six
 * columns, returning the schema to its prior shape.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <summary>
    /// Adds the per-asset <c>IntrameshGlobal</c> shared-resources flags to the five Intramesh
    /// asset tables: Tone Channel, Party Line, Input Device Audio Stream, Inbound Stream and
    /// Audio File, plus the per-instance <c>MeshCoreId</c> column on AtherInstance.
    /// </summary>
    public partial class AddIntrameshSharing : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // SQLite has no boolean type, so the bool is stored as INTEGER. Because the column is
            // non-nullable, the default of false is needed so that rows already in the table get 0
            // when it is added.
            migrationBuilder.AddColumn<bool>(
                name: "IntrameshGlobal",
                table: "ToneChannel",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "IntrameshGlobal",
                table: "PartyLine",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "IntrameshGlobal",
                table: "InputDeviceAudioStream",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "IntrameshGlobal",
                table: "InboundStream",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "IntrameshGlobal",
                table: "AudioFile",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // Unlike the flags, this column is nullable and has no default, so existing
            // AtherInstance rows hold NULL until a value is written.
            migrationBuilder.AddColumn<int>(
                name: "MeshCoreId",
                table: "AtherInstance",
                type: "INTEGER",
                nullable: true);
        }

        /// <summary>
        /// Reverses Up column by column. Any values stored in the dropped columns are lost, so
        /// running Up again restores the flags to false and MeshCoreId to NULL.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(name: "IntrameshGlobal", table: "ToneChannel");

            migrationBuilder.DropColumn(name: "IntrameshGlobal", table: "PartyLine");

            migrationBuilder.DropColumn(name: "IntrameshGlobal", table: "InputDeviceAudioStream");

            migrationBuilder.DropColumn(name: "IntrameshGlobal", table: "InboundStream");

            migrationBuilder.DropColumn(name: "IntrameshGlobal", table: "AudioFile");

            // Dropping MeshCoreId removes it from every AtherInstance row, including rows where it
            // was set.
            migrationBuilder.DropColumn(name: "MeshCoreId", table: "AtherInstance");
        }
    }
}
