/*
 * Adds Avb and Gptp settings to the MySQL schema through Entity Framework Core's migration API,
 * and removes them again on rollback. Up adds Gptp and Avb interface columns to AtherInstance. It
 * adds a nullable MediaTransport text column and nullable Avb JSON settings columns to each stream
 * and destination table, then creates a CoreInstanceDefaults table. Down drops the new table and
 * then every column Up added, so applying Up after Down recreates the columns empty, with Up's
 * defaults.
 */
namespace ValbeLia.Migrations.MySql.Migrations
{
    using Microsoft.EntityFrameworkCore.Metadata;
    using Microsoft.EntityFrameworkCore.Migrations;

    public partial class AddAvbTransportAndCoreInstanceDefaults : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The four integer and bool columns on AtherInstance are non-nullable, so each needs a
            // default to fill rows already in the table. An existing instance ends up with
            // GptpPriority2 0, GptpPriority1 0, GptpDomain 0 and GptpEnabled false until new
            // values are written.
            migrationBuilder.AddColumn<int>(
                name: "GptpPriority2",
                table: "AtherInstance",
                type: "int",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "GptpPriority1",
                table: "AtherInstance",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // tinyint(1) is the MySQL column type the provider uses for a C# bool, and the false
            // default is stored as 0.
            migrationBuilder.AddColumn<bool>(
                name: "GptpEnabled",
                table: "AtherInstance",
                type: "tinyint(1)",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<int>(
                name: "GptpDomain",
                table: "AtherInstance",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Unlike the Gptp columns, the interface name is nullable and has no default, so
            // existing rows get NULL. The utf8mb4 annotation sets the column's character set, and
            // maxLength repeats the varchar(100) limit.
            migrationBuilder.AddColumn<string>(
                name: "AvbInterfaceName",
                table: "AtherInstance",
                type: "varchar(100)",
                maxLength: 100,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            // DuplexStream gets two JSON settings columns, one per direction, where each
            // single-direction table below gets one AvbSettingsJson. Every JSON column is a
            // nullable varchar(1000), so a serialized settings document longer than 1000
            // characters does not fit.
            migrationBuilder.AddColumn<string>(
                name: "SendAvbSettingsJson",
                table: "DuplexStream",
                type: "varchar(1000)",
                maxLength: 1000,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.AddColumn<string>(
                name: "ReceiveAvbSettingsJson",
                table: "DuplexStream",
                type: "varchar(1000)",
                maxLength: 1000,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            // MediaTransport is added as a nullable varchar(20) to DuplexStream, InboundStream,
            // OutboundStreamDestinationAddress, PacketForwardingDestinationAddress and
            // PacketForwardingStream. Rows that existed before this migration hold NULL there
            // rather than any transport value.
            migrationBuilder.AddColumn<string>(
                name: "MediaTransport",
                table: "DuplexStream",
                type: "varchar(20)",
                maxLength: 20,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.AddColumn<string>(
                name: "MediaTransport",
                table: "InboundStream",
                type: "varchar(20)",
                maxLength: 20,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.AddColumn<string>(
                name: "AvbSettingsJson",
                table: "InboundStream",
                type: "varchar(1000)",
                maxLength: 1000,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.AddColumn<string>(
                name: "MediaTransport",
                table: "OutboundStreamDestinationAddress",
                type: "varchar(20)",
                maxLength: 20,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.AddColumn<string>(
                name: "AvbSettingsJson",
                table: "OutboundStreamDestinationAddress",
                type: "varchar(1000)",
                maxLength: 1000,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.AddColumn<string>(
                name: "MediaTransport",
                table: "PacketForwardingDestinationAddress",
                type: "varchar(20)",
                maxLength: 20,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.AddColumn<string>(
                name: "AvbSettingsJson",
                table: "PacketForwardingDestinationAddress",
                type: "varchar(1000)",
                maxLength: 1000,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.AddColumn<string>(
                name: "MediaTransport",
                table: "PacketForwardingStream",
                type: "varchar(20)",
                maxLength: 20,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.AddColumn<string>(
                name: "AvbSettingsJson",
                table: "PacketForwardingStream",
                type: "varchar(1000)",
                maxLength: 1000,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            // CoreInstanceDefaults is created empty, with no rows inserted here. Every column
            // except Id is NOT NULL with no database default, so each insert must supply all
            // values. Id is a bigint identity column, which the MySQL provider renders as
            // AUTO_INCREMENT, so the database assigns the key. AvbSrClass is varchar(1) and holds
            // a single character.
            migrationBuilder.CreateTable(
                name: "CoreInstanceDefaults",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    MediaTransport = table.Column<string>(type: "varchar(20)", maxLength: 20, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Codec = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    SampleRate = table.Column<int>(type: "int", nullable: false),
                    PacketTimeMicroseconds = table.Column<int>(type: "int", nullable: false),
                    NumberOfChannels = table.Column<int>(type: "int", nullable: false),
                    InterfaceAddress = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    GainDb = table.Column<double>(type: "double", nullable: false),
                    JitterMilliseconds = table.Column<int>(type: "int", nullable: false),
                    MulticastTtl = table.Column<int>(type: "int", nullable: false),
                    AvbVlanId = table.Column<int>(type: "int", nullable: false),
                    AvbVlanPcp = table.Column<int>(type: "int", nullable: false),
                    AvbSrClass = table.Column<string>(type: "varchar(1)", maxLength: 1, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    AvbReservationEnabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    AvbContainerBits = table.Column<int>(type: "int", nullable: false),
                    AvbInterfaceName = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    GptpEnabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    GptpPriority1 = table.Column<int>(type: "int", nullable: false),
                    GptpPriority2 = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // Id alone is the primary key. The table declares no foreign keys, so at the
                    // schema level it is not linked to AtherInstance or the stream tables.
                    table.PrimaryKey("PK_CoreInstanceDefaults", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down runs in reverse of Up's order, dropping the new table first. Because that table
            // has no foreign keys, dropping it does not depend on the column drops that follow.
            migrationBuilder.DropTable(
                name: "CoreInstanceDefaults");

            // Dropping a column deletes the data it holds, so rolling back loses every stored
            // transport name and Avb settings JSON. Reapplying Up brings these columns back as
            // NULL.
            migrationBuilder.DropColumn(
                name: "AvbSettingsJson",
                table: "PacketForwardingStream");

            migrationBuilder.DropColumn(
                name: "MediaTransport",
                table: "PacketForwardingStream");

            migrationBuilder.DropColumn(
                name: "AvbSettingsJson",
                table: "PacketForwardingDestinationAddress");

            migrationBuilder.DropColumn(
                name: "MediaTransport",
                table: "PacketForwardingDestinationAddress");

            migrationBuilder.DropColumn(
                name: "AvbSettingsJson",
                table: "OutboundStreamDestinationAddress");

            migrationBuilder.DropColumn(
                name: "MediaTransport",
                table: "OutboundStreamDestinationAddress");

            migrationBuilder.DropColumn(
                name: "AvbSettingsJson",
                table: "InboundStream");

            migrationBuilder.DropColumn(
                name: "MediaTransport",
                table: "InboundStream");

            // On DuplexStream, MediaTransport is dropped before the two JSON columns, the reverse
            // of the order Up added them in.
            migrationBuilder.DropColumn(
                name: "MediaTransport",
                table: "DuplexStream");

            migrationBuilder.DropColumn(
                name: "ReceiveAvbSettingsJson",
                table: "DuplexStream");

            migrationBuilder.DropColumn(
                name: "SendAvbSettingsJson",
                table: "DuplexStream");

            // These drops cover all five columns Up added to AtherInstance, including the nullable
            // AvbInterfaceName. After a rollback and reapply, the Gptp columns return as 0 and
            // false rather than any earlier stored priorities, domain or enabled flag.
            migrationBuilder.DropColumn(
                name: "AvbInterfaceName",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "GptpDomain",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "GptpEnabled",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "GptpPriority1",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "GptpPriority2",
                table: "AtherInstance");
        }
    }
}
