/*
 * Entity Framework Core migration that adds a MySQL table holding per-instance panel directory
 * settings, each row tied to one row of AtherInstance. Up creates the table with its primary and
 * foreign keys, then adds a unique index on the foreign key column. Down reverses this by dropping
 * the table.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace ValbeLia.Migrations.MySql.Migrations
{
    public partial class AddInstancePanelDirectory : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Id is filled by MySQL auto-increment through the identity strategy annotation. Every
            // text column and the table itself use the utf8mb4 character set. Columns marked
            // nullable: false must be supplied on insert, while the nullable text columns may be
            // left empty. Text lengths are capped by their varchar sizes, and CaCertificatePem
            // uses longtext, so it has no such cap.
            migrationBuilder.CreateTable(
                name: "WebPanelInstanceDirectory",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AtherInstanceModelId = table.Column<long>(type: "bigint", nullable: false),
                    Enabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    Kind = table.Column<int>(type: "int", nullable: false),
                    Port = table.Column<int>(type: "int", nullable: false),
                    Transport = table.Column<int>(type: "int", nullable: false),
                    CaCertificatePem = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Domain = table.Column<string>(type: "varchar(253)", maxLength: 253, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Host = table.Column<string>(type: "varchar(253)", maxLength: 253, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    BaseDn = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    BindFormat = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    UserFilter = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    NestedGroups = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    SessionHours = table.Column<int>(type: "int", nullable: false),
                    EntraEnabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    EntraTenantId = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    EntraClientId = table.Column<string>(type: "varchar(64)", maxLength: 64, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    EntraAuthorityHost = table.Column<string>(type: "varchar(253)", maxLength: 253, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    EntraSessionHours = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // Id alone is the primary key, so the table identifies rows by Id rather than
                    // by the owning instance.
                    table.PrimaryKey("PK_WebPanelInstanceDirectory", x => x.Id);
                    // Because of the cascade, deleting an AtherInstance row also deletes its
                    // directory row. Inserting a row whose AtherInstanceModelId matches no
                    // AtherInstance.Id fails.
                    table.ForeignKey(
                        name: "FK_WebPanelInstanceDirectory_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // With unique set to true, each instance can have at most one directory row. Inserting
            // a second row with the same AtherInstanceModelId is rejected.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelInstanceDirectory_AtherInstanceModelId",
                table: "WebPanelInstanceDirectory",
                column: "AtherInstanceModelId",
                unique: true);
        }

        /// <summary>
        /// Dropping the table discards all stored directory settings. Its keys and index go with
        /// it, so nothing else needs removing first.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "WebPanelInstanceDirectory");
        }
    }
}
