/*
 * Schema migration that replaces the required SchedulerSiteResource.Label column with a nullable
 * LabelOverride. Up adds the new column, copies the old label into it, then drops Label; the copy
 * must run before the drop. Down reverses only the schema.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261119024749_SchedulerResourceLabelFromConfiguration")]
    public partial class SchedulerResourceLabelFromConfiguration : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so that rows whose label matches their configured entity can keep NULL
            // here.
            migrationBuilder.AddColumn<string>(
                name: "LabelOverride",
                table: "SchedulerSiteResource",
                type: "varchar(200)",
                maxLength: 200,
                nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");

            // Keeps Label only where it differs from the configuration. A row is copied only if
            // the site's configuration has no AudioEntity with the same EntityType, SessionId,
            // ChannelIndex and Label, and, for EntityType 4, no PartyLine whose Id is SessionId
            // with that Label. Example: row Label "Desk" and matching entity Label "Desk" gives
            // NULL; entity Label "Stage" gives "Desk".
            migrationBuilder.Sql(@"
UPDATE SchedulerSiteResource SET LabelOverride = Label
WHERE NOT EXISTS (
    SELECT 1 FROM SchedulerSite s
    JOIN AudioEntity e ON e.AtherInstanceAudioNetworkConfigurationModelId = s.AtherInstanceAudioNetworkConfigurationModelId
    WHERE s.Id = SchedulerSiteResource.SchedulerSiteModelId
      AND e.EntityType = SchedulerSiteResource.EntityType
      AND e.SessionId = SchedulerSiteResource.SessionId
      AND e.ChannelIndex = SchedulerSiteResource.ChannelIndex
      AND e.Label = SchedulerSiteResource.Label)
AND NOT EXISTS (
    SELECT 1 FROM SchedulerSite s
    JOIN PartyLine p ON p.AtherInstanceAudioNetworkConfigurationModelId = s.AtherInstanceAudioNetworkConfigurationModelId
    WHERE s.Id = SchedulerSiteResource.SchedulerSiteModelId
      AND SchedulerSiteResource.EntityType = 4
      AND p.Id = SchedulerSiteResource.SessionId
      AND p.Label = SchedulerSiteResource.Label);");

            // Runs after the copy, so the label values are already saved.
            migrationBuilder.DropColumn(
                name: "Label",
                table: "SchedulerSiteResource");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "LabelOverride",
                table: "SchedulerSiteResource");

            // LabelOverride values are not copied back, so every row gets the empty default.
            migrationBuilder.AddColumn<string>(
                name: "Label",
                table: "SchedulerSiteResource",
                type: "varchar(200)",
                maxLength: 200,
                nullable: false,
                defaultValue: "")
                .Annotation("MySql:CharSet", "utf8mb4");
        }
    }
}
