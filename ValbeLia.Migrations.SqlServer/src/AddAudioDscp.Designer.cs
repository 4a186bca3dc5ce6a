using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    public partial class AddAudioDscp : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<int>(
                name: "AudioDscp",
                table: "CoreInstanceDefaults",
                type: "int",
                nullable: false,
                defaultValue: 46);

            migrationBuilder.AddColumn<int>(
                name: "AudioDscp",
                table: "AtherInstance",
                type: "int",
                nullable: false,
                defaultValue: 46);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "AudioDscp",
                table: "CoreInstanceDefaults");

            migrationBuilder.DropColumn(
                name: "AudioDscp",
                table: "AtherInstance");
        }
    }
}
