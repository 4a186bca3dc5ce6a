/*
 * EF Core migration for the SQLite store: Up adds a required integer Priority column to
 * WebPanelRoleKey, and Down removes it, returning the table to its earlier shape.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia;

#nullable disable

namespace ValbeLia.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261119090000_AddWebPanelRoleKeyPriority")]
    public partial class AddWebPanelRoleKeyPriority : Migration
    {
        /// <summary>
        /// Holds no state; EF Core creates the migration through this parameterless constructor
        /// when it applies or reverts it.
        /// </summary>
        public AddWebPanelRoleKeyPriority()
        {
        }

        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing keys take Normal (1), the priority a new key gets.
            migrationBuilder.AddColumn<int>(
                name: "Priority",
                table: "WebPanelRoleKey",
                type: "INTEGER",
                nullable: false,
                defaultValue: 1);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Any priorities stored after Up are lost here, so running Up again resets every key
            // to the default of 1.
            migrationBuilder.DropColumn(
                name: "Priority",
                table: "WebPanelRoleKey");
        }
    }
}
