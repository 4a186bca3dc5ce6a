/*
 * Replaces the stored resource label in SchedulerSiteResource with a nullable LabelOverride
 * column. Up adds the new column, copies Label into it only where no matching audio entity or
 * party line in the site's configuration carries the same label, and then drops Label. The copy
 * has to run between those two steps, because it reads Label. Down reverses the schema change
 * without restoring any values.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261119024721_SchedulerResourceLabelFromConfiguration")]
    public partial class SchedulerResourceLabelFromConfiguration : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column starts as NULL on every existing row, so only the rows picked by the
            // update below end up with a value.
            migrationBuilder.AddColumn<string>(
                name: "LabelOverride",
                table: "SchedulerSiteResource",
                type: "TEXT",
                maxLength: 200,
                nullable: true);

            // Preserve any user-typed label that differs from the configured name; NULL means
            // "use the configured name" from now on.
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

            // The update has already read Label by this point. For example, a row labelled "Desk
            // A" whose matching entity is also labelled "Desk A" stays NULL. If the entity is
            // labelled "Desk B", or no entity matches at all, LabelOverride becomes "Desk A".
            migrationBuilder.DropColumn(
                name: "Label",
                table: "SchedulerSiteResource");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Destructive rollback: label overrides are lost.
            migrationBuilder.DropColumn(
                name: "LabelOverride",
                table: "SchedulerSiteResource");

            // The recreated Label is non-nullable and has an empty default, so existing rows pass
            // the constraint, but every row comes back with an empty label.
            migrationBuilder.AddColumn<string>(
                name: "Label",
                table: "SchedulerSiteResource",
                type: "TEXT",
                maxLength: 200,
                nullable: false,
                defaultValue: "");
        }
    }
}
