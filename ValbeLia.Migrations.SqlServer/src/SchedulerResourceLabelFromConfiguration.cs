/*
 * Replaces the required Label column on SchedulerSiteResource with a nullable LabelOverride column
 * that keeps a stored label only where it differs from the matching configured label. Up adds the
 * new column, copies values across, then drops the old column; Down restores the schema but not
 * the data.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;
#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    /// <inheritdoc />
    public partial class SchedulerResourceLabelFromConfiguration : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<string>(
                name: "LabelOverride",
                table: "SchedulerSiteResource",
                type: "nvarchar(200)",
                maxLength: 200,
                nullable: true);

            // Label is copied only when no audio entity in the site's network configuration
            // matches type, session, channel and label, and no party line matches for entity type
            // 4; rows whose label matches keep a null override.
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

            // This must run after the UPDATE, which still reads Label.
            migrationBuilder.DropColumn(
                name: "Label",
                table: "SchedulerSiteResource");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Override values are discarded here and not copied back.
            migrationBuilder.DropColumn(
                name: "LabelOverride",
                table: "SchedulerSiteResource");

            // Existing rows get the empty default, since nullable is false.
            migrationBuilder.AddColumn<string>(
                name: "Label",
                table: "SchedulerSiteResource",
                type: "nvarchar(200)",
                maxLength: 200,
                nullable: false,
                defaultValue: "");
        }
    }
}
