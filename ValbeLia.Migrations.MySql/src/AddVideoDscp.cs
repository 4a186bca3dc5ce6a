/*
 * Entity Framework Core migration that adds a non-nullable integer VideoDscp column to two tables
 * in Up and drops it from both in Down, so reverting restores the prior schema.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations;

    public partial class AddVideoDscp : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // As the column is non-nullable, existing rows get the default 34 when it is added.
            migrationBuilder.AddColumn<int>(
                name: "VideoDscp",
                table: "CoreInstanceDefaults",
                type: "int",
                nullable: false,
                defaultValue: 34);

            // Same column and default on the second table.
            migrationBuilder.AddColumn<int>(
                name: "VideoDscp",
                table: "AtherInstance",
                type: "int",
                nullable: false,
                defaultValue: 34);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping discards stored values, and re-running Up restores only 34.
            migrationBuilder.DropColumn(
                name: "VideoDscp",
                table: "CoreInstanceDefaults");

            migrationBuilder.DropColumn(
                name: "VideoDscp",
                table: "AtherInstance");
        }
    }
