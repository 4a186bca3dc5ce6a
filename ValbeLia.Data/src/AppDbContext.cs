/*
 * Entity Framework Core context over the application's configuration database, exposing one DbSet
 * per model and adding two steps to every save. Before the base save, string secret properties
 * that StreamSecrets flags as needing restore are rewritten from the stored value. Modified rows
 * take it from their database copy, and added rows from the original values of a deleted row with
 * the same IpAddress and Port. The context then records whether pending changes touch a type in
 * AccessTypes, calls the base save, and raises the static AccessDataChanged event only after that
 * returns. The event is static, so subscribers hear saves from every context instance.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Models;
using ValbeLia.Models.Scheduler;

namespace ValbeLia;

public partial class AppDbContext : DbContext
{
    private readonly ILogger<AppDbContext> _logger;

    /// <summary>
    /// The options go straight to the base DbContext, and the logger is kept in a field for this
    /// instance.
    /// </summary>
    public AppDbContext(DbContextOptions<AppDbContext> options, ILogger<AppDbContext> logger) : base(options)
    {
        _logger = logger;
    }

    /// <summary>Optional EF query filter scope for partitioned access mode.</summary>
    public IReadOnlySet<long>? PartitionScope { get; set; }

    /// <summary>
    /// Raised after any save that touches external-access state (an api key, the
    /// identity, panel users, grants or roles) so the most recent external-access
    /// snapshot can be refreshed off the request path.
    /// </summary>
    public static event Action? AccessDataChanged;

    /// <summary>
    /// Returns true as soon as one tracked entry is added, modified or deleted, has a CLR type in
    /// AccessTypes, and is not one of the three excluded modified cases below. Inserts and deletes
    /// of instance, audio network configuration and api key rows still count. For an api key, All
    /// over an empty set is true, so a Modified entry with no property flagged as modified is
    /// ignored too. An edit to LastUsedAt plus any other property still counts, because that other
    /// property fails the name test.
    /// </summary>
    private bool TouchesAccessData() => ChangeTracker.Entries()
        .Any(e => e.State is EntityState.Added or EntityState.Modified or EntityState.Deleted
            && AccessTypes.Contains(e.Metadata.ClrType)
            // A modified instance row never refreshes the snapshot.
            && !(e.State == EntityState.Modified
                 && e.Metadata.ClrType == typeof(AtherInstanceModel))
            // Of a modified audio network configuration only a partition move counts.
            && !(e.State == EntityState.Modified
                 && e.Metadata.ClrType == typeof(AudioNetworkConfigurationModel)
                 && !e.Property("PartitionId").IsModified)
            // ApiKey usage timestamps update on each authenticated call; those
            // writes carry no change the snapshot reflects.
            && !(e.State == EntityState.Modified
                 && e.Metadata.ClrType == typeof(AdminApiKeyModel)
                 && e.Properties.Where(p => p.IsModified).All(p =>
                     p.Metadata.Name == nameof(AdminApiKeyModel.LastUsedAt))));

    /// <summary>
    /// Marked-redacted secret properties of modified or added entries in the
    /// tracker, each with its entry.
    /// </summary>
    private List<(Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry entry, string property)> RedactedSecrets() =>
        ChangeTracker.Entries()
            .Where(e => e.State is EntityState.Modified or EntityState.Added)
            .SelectMany(e => e.Properties
                .Where(p => p.Metadata.ClrType == typeof(string)
                            && (StreamSecrets.IsSecurityProperty(p.Metadata.Name) || StreamSecrets.IsSrtProperty(p.Metadata.Name) || StreamSecrets.IsDirectOutProperty(p.Metadata.Name))
                            && StreamSecrets.NeedsRestore(p.Metadata.Name, p.CurrentValue as string))
                .Select(p => (e, p.Metadata.Name)))
            .ToList();

    /// <summary>
    /// Writes back whatever StreamSecrets.Restore returns, given the value now in the entry and the
    /// matching stored value. The stored value is null when no stored row was found or the stored
    /// column holds no string, and what happens then is decided inside StreamSecrets.Restore.
    /// </summary>
    private static void Restore(Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry entry, string property,
        Microsoft.EntityFrameworkCore.ChangeTracking.PropertyValues? stored)
    {
        var current = entry.Property(property).CurrentValue as string;
        var previous = stored?[property] as string;
        entry.Property(property).CurrentValue = StreamSecrets.Restore(property, current, previous);
    }

    /// <summary>
    /// The original values of a delete-and-recreate replacement — the row the
    /// incoming one replaces, matched by its connection identity, so a redacted
    /// secret falls back to the stored credential.
    /// </summary>
    private Microsoft.EntityFrameworkCore.ChangeTracking.PropertyValues? ReplacedRow(
        Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry added)
    {
        // An entity type without both IpAddress and Port has no connection identity to match on.
        // Asking the entry for a missing property would throw, so such rows get no fallback.
        if (added.Metadata.FindProperty("IpAddress") is null
            || added.Metadata.FindProperty("Port") is null)
            return null;

        var address = added.Property("IpAddress").CurrentValue;
        var port = added.Property("Port").CurrentValue;
        // Only rows deleted in this same change tracker are candidates. Each must have the same
        // type, and its original IpAddress and Port must equal the added row's current ones.
        // Static Equals compares the boxed values and treats two nulls as equal. An added row with
        // address A and port 9000 therefore takes the stored values of a deleted row whose
        // original address is A and port is 9000. It takes the first such row if there are
        // several, and gets null if there is none.
        return ChangeTracker.Entries()
            .Where(e => e.State == EntityState.Deleted
                        && e.Metadata.ClrType == added.Metadata.ClrType
                        && Equals(e.Property("IpAddress").OriginalValue, address)
                        && Equals(e.Property("Port").OriginalValue, port))
            .Select(e => e.OriginalValues)
            .FirstOrDefault();
    }

    /// <summary>
    /// Fills in redacted secrets for every flagged entry before the save writes them, so the marker
    /// itself is never persisted in place of a stored credential that can be found.
    /// </summary>
    private void RestoreRedactedSecrets()
    {
        // Rows carrying the marker in several secret fields are fetched once.
        foreach (var group in RedactedSecrets().GroupBy(x => x.entry))
        {
            // A modified row's stored values come from a database query, which yields null when
            // the row is no longer there. An added row has no database copy, so its fallback is
            // the deleted row it replaces. Deleted entries never reach here, because
            // RedactedSecrets takes only modified and added ones.
            var stored = group.Key.State == EntityState.Modified
                ? group.Key.GetDatabaseValues()
                : ReplacedRow(group.Key);
            // Every pair in the group belongs to the same entry, so one stored snapshot serves
            // every flagged property of that row.
            foreach (var (entry, property) in group)
                Restore(entry, property, stored);
        }
    }

    /// <summary>
    /// Same steps as RestoreRedactedSecrets, but the database read is awaited and honors the
    /// cancellation token. A cancellation during these reads throws before the base save runs, so
    /// nothing is written.
    /// </summary>
    private async Task RestoreRedactedSecretsAsync(CancellationToken cancellationToken)
    {
        foreach (var group in RedactedSecrets().GroupBy(x => x.entry))
        {
            var stored = group.Key.State == EntityState.Modified
                ? await group.Key.GetDatabaseValuesAsync(cancellationToken)
                : ReplacedRow(group.Key);
            foreach (var (entry, property) in group)
                Restore(entry, property, stored);
        }
    }

    /// <summary>
    /// Secrets are restored first so the written row carries the stored credential instead of the
    /// marker. The access check runs before the base save because a successful save with
    /// acceptAllChangesOnSuccess set returns entries to Unchanged or detaches them, leaving nothing
    /// to inspect. If the base save throws, the event is not raised.
    /// </summary>
    public override int SaveChanges(bool acceptAllChangesOnSuccess)
    {
        RestoreRedactedSecrets();
        var touched = TouchesAccessData();
        var result = base.SaveChanges(acceptAllChangesOnSuccess);
        // Handlers run synchronously on this thread after the base save has returned. An exception
        // from a handler therefore reaches the caller even though the save itself succeeded.
        if (touched) AccessDataChanged?.Invoke();
        return result;
    }

    /// <summary>
    /// Async counterpart in the same order: the token reaches both the secret lookup and the base
    /// save, while the event is still raised synchronously.
    /// </summary>
    public override async Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess,
        CancellationToken cancellationToken = default)
    {
        await RestoreRedactedSecretsAsync(cancellationToken);
        var touched = TouchesAccessData();
        var result = await base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);
        if (touched) AccessDataChanged?.Invoke();
        return result;
    }


    /// <summary>
    /// DbContext assigns each of these DbSet properties when the context is constructed; the null!
    /// initializer only satisfies nullable analysis.
    /// </summary>
    public DbSet<Models.SystemConfiguration> SystemConfiguration { get; set; } = null!;
    public DbSet<Models.CoreInstanceDefaultsModel> CoreInstanceDefaults { get; set; } = null!;
    public DbSet<Models.AdminIdentityModel> AdminIdentity { get; set; } = null!;
    public DbSet<Models.TurnServerSettingsModel> TurnServerSettings { get; set; } = null!;
    public DbSet<Models.DirectoryServerModel> DirectoryServer { get; set; } = null!;
    public DbSet<Models.AdminUserModel> AdminUser { get; set; } = null!;
    public DbSet<Models.AdminGroupModel> AdminGroup { get; set; } = null!;
    public DbSet<Models.AdminGroupPermissionModel> AdminGroupPermission { get; set; } = null!;
    public DbSet<Models.AdminGroupMemberModel> AdminGroupMember { get; set; } = null!;
    public DbSet<Models.AdminGroupDirectoryMappingModel> AdminGroupDirectoryMapping { get; set; } = null!;
    public DbSet<Models.PartitionGrantModel> PartitionGrant { get; set; } = null!;
    public DbSet<Models.PartitionGrantPermissionModel> PartitionGrantPermission { get; set; } = null!;
    public DbSet<Models.InstanceGrantModel> InstanceGrant { get; set; } = null!;
    public DbSet<Models.InstanceGrantPermissionModel> InstanceGrantPermission { get; set; } = null!;
    public DbSet<Models.TagModel> Tag { get; set; } = null!;
    public DbSet<Models.EntityTagModel> EntityTag { get; set; } = null!;
    public DbSet<Models.TagRuleModel> TagRule { get; set; } = null!;
    /// <summary>
    /// A modified api key row whose only modified property is LastUsedAt never raises
    /// AccessDataChanged, so routine usage stamps do not refresh the snapshot.
    /// </summary>
    public DbSet<Models.AdminApiKeyModel> AdminApiKey { get; set; } = null!;
    public DbSet<Models.OutboundStreamModel> OutboundStream { get; set; } = null!;
    public DbSet<Models.InboundStreamModel> InboundStream { get; set; } = null!;
    public DbSet<Models.InputDeviceAudioStreamModel> InputDeviceAudioStream { get; set; } = null!;
    public DbSet<Models.OutputDeviceAudioModel> OutputDeviceAudio { get; set; } = null!;
    public DbSet<Models.PanelConfigurationModel> PanelConfiguration { get; set; } = null!;
    /// <summary>
    /// Modified rows of this type never raise AccessDataChanged; added or deleted ones do when the
    /// type is in AccessTypes.
    /// </summary>
    public DbSet<Models.AtherInstanceModel> AtherInstance { get; set; } = null!;
    public DbSet<Models.AtherInstanceAudioNetworkConfigurationModel> AtherInstanceAudioNetworkConfiguration { get; set; } = null!;
    public DbSet<Models.AudioStreamChannelAssociationModel> AudioStreamChannelAssociation { get; set; } = null!;
    public DbSet<Models.AudioEntityModel> AudioEntity { get; set; } = null!;
    public DbSet<Models.PanelKeyModel> PanelKey { get; set; } = null!;
    public DbSet<Models.PanelKeyAudioEntityModel> PanelKeyAudioEntity { get; set; } = null!;
    public DbSet<Models.PartyLineModel> PartyLine { get; set; } = null!;
    public DbSet<Models.PartyLineChannelAssociationModel> PartyLineChannelAssociation { get; set; } = null!;
    public DbSet<Models.OutboundStreamDestinationAddressModel> OutboundStreamDestinationAddress { get; set; } = null!;
    /// <summary>
    /// Changes to these rows count as access changes only on insert, on delete, or when PartitionId
    /// is among the modified properties.
    /// </summary>
    public DbSet<Models.AudioNetworkConfigurationModel> AudioNetworkConfiguration { get; set; } = null!;
    public DbSet<Models.AudioFileModel> AudioFile { get; set; } = null!;

    public DbSet<Models.ToneChannelModel> ToneChannel { get; set; } = null!;
    public DbSet<Models.AudioRecordingModel> AudioRecording { get; set; } = null!;
    public DbSet<Models.AudioRecordingSourceChannelAssociationModel> AudioRecordingSourceChannelAssociation { get; set; } = null!;
    public DbSet<Models.TranscriberModel> Transcriber { get; set; } = null!;
    public DbSet<Models.TranscriberKeywordModel> TranscriberKeyword { get; set; } = null!;
    public DbSet<Models.SipAccountModel> SipAccount { get; set; } = null!;
    public DbSet<Models.SipCallChannelAssociationModel> SipCallChannelAssociation { get; set; } = null!;

    public DbSet<Models.StreamRoutingIncomingStreamModel> StreamRoutingIncomingStream { get; set; } = null!;
    public DbSet<Models.StreamRoutingOutgoingStreamModel> StreamRoutingOutgoingStream { get; set; } = null!;
    public DbSet<Models.StreamRoutingDestinationAddressModel> StreamRoutingDestinationAddress { get; set; } = null!;
    public DbSet<Models.StreamChannelMappingModel> StreamChannelMapping { get; set; } = null!;
    public DbSet<Models.PacketForwardingStreamModel> PacketForwardingStream { get; set; } = null!;

    public DbSet<Models.DuplexStreamModel> DuplexStream { get; set; } = null!;

    public DbSet<Models.VideoInboundStreamModel> VideoInboundStream { get; set; } = null!;
    public DbSet<Models.VideoOutboundStreamModel> VideoOutboundStream { get; set; } = null!;
    public DbSet<Models.VideoOutboundDestinationModel> VideoOutboundDestination { get; set; } = null!;
    public DbSet<Models.VideoFileModel> VideoFile { get; set; } = null!;
    public DbSet<Models.VideoFileDestinationModel> VideoFileDestination { get; set; } = null!;
    public DbSet<Models.VideoRecordingModel> VideoRecording { get; set; } = null!;
    public DbSet<Models.WebcamModel> Webcam { get; set; } = null!;

    public DbSet<Models.IntrameshClusterModel> IntrameshCluster { get; set; } = null!;
    public DbSet<Models.IntrameshClusterMemberModel> IntrameshClusterMember { get; set; } = null!;
    public DbSet<Models.RedundancyClusterModel> RedundancyCluster { get; set; } = null!;
    public DbSet<Models.PacketForwardingDestinationAddressModel> PacketForwardingDestinationAddress { get; set; } = null!;
    public DbSet<Models.AtherInstanceNetworkInterfaceModel> AtherInstanceNetworkInterface { get; set; } = null!;
    public DbSet<Models.AtherInstanceInputAudioDeviceModel> AtherInstanceInputAudioDevice { get; set; } = null!;
    public DbSet<Models.AtherInstanceOutputAudioDeviceModel> AtherInstanceOutputAudioDevice { get; set; } = null!;

    public DbSet<Models.MasterLicenseModel> MasterLicense { get; set; } = null!;
    public DbSet<Models.AssignedLicenseModel> AssignedLicense { get; set; } = null!;
    public DbSet<Models.LicenseProfileModel> LicenseProfile { get; set; } = null!;
    public DbSet<Models.PartitionModel> Partition { get; set; } = null!;
    public DbSet<Models.PartitionInstanceModel> PartitionInstance { get; set; } = null!;
    public DbSet<Models.LicenseProfileAllocationModel> LicenseProfileAllocation { get; set; } = null!;

    public DbSet<Models.PublicKeyModel> PublicKey { get; set; } = null!;

    // Web UI user directory (the web UI's own schema) + panel session roles +
    // partyline *selector* (group) visibility. Hard-catalog / per-partyline /
    // per-user grants now live on the web UI tables below.
    public DbSet<Models.PanelUserModel> PanelUser { get; set; } = null!;
    public DbSet<Models.ConfigurationPanelUserModel> ConfigurationPanelUser { get; set; } = null!;
    public DbSet<Models.PanelAuthCoreSecretModel> PanelAuthCoreSecret { get; set; } = null!;
    public DbSet<Models.WebPanelUserCoreStateModel> WebPanelUserCoreState { get; set; } = null!;
    public DbSet<Models.WebPanelRoleModel> WebPanelRole { get; set; } = null!;
    public DbSet<Models.WebPanelUserRoleModel> WebPanelUserRole { get; set; } = null!;
    public DbSet<Models.WebPanelRolePartyLineModel> WebPanelRolePartyLine { get; set; } = null!;
    public DbSet<Models.WebPanelRoleRmkPartyLineModel> WebPanelRoleRmkPartyLine { get; set; } = null!;
    public DbSet<Models.WebPanelRoleRmkUserModel> WebPanelRoleRmkUser { get; set; } = null!;
    public DbSet<Models.WebPanelDirectoryGroupModel> WebPanelDirectoryGroup { get; set; } = null!;
    public DbSet<Models.WebPanelRolePageModel> WebPanelRolePage { get; set; } = null!;
    public DbSet<Models.WebPanelRoleKeyModel> WebPanelRoleKey { get; set; } = null!;
    public DbSet<Models.WebPanelRoleKeyTargetModel> WebPanelRoleKeyTarget { get; set; } = null!;

    // Instance automation and observability.
    public DbSet<Models.AutomationRuleModel> AutomationRule { get; set; } = null!;
    public DbSet<Models.HttpAuthProfileModel> HttpAuthProfile { get; set; } = null!;
    public DbSet<Models.NmosEndpointModel> NmosEndpoint { get; set; } = null!;
    public DbSet<Models.SystemEventModel> SystemEvent { get; set; } = null!;

    // TLS PKI + per-zone API transport (named CAs, mTLS zones).
    public DbSet<Models.CertificateAuthorityModel> CertificateAuthority { get; set; } = null!;
    /// <summary>
    /// These two credential types carry no Models prefix and resolve through the using directives
    /// at the top.
    /// </summary>
    public DbSet<GrpcCredentialModel> GrpcCredential { get; set; } = null!;
    public DbSet<GrpcCredentialAccessModel> GrpcCredentialAccess { get; set; } = null!;
    public DbSet<Models.InstanceWebPanelModel> InstanceWebPanel { get; set; } = null!;
    public DbSet<Models.AcmeAccountModel> AcmeAccount { get; set; } = null!;

    // "Send Update" notification channels, recipients and singleton settings.
    public DbSet<Models.NotificationChannelModel> NotificationChannel { get; set; } = null!;
    public DbSet<Models.NotificationRecipientModel> NotificationRecipient { get; set; } = null!;
    public DbSet<Models.NotificationSettingsModel> NotificationSettings { get; set; } = null!;
    public DbSet<Models.NotificationDeliveryModel> NotificationDelivery { get; set; } = null!;

    public DbSet<Models.LicensePoolModel> LicensePool { get; set; } = null!;
    public DbSet<Models.AutoscalePolicyModel> AutoscalePolicy { get; set; } = null!;
    public DbSet<Models.ScaleOperationModel> ScaleOperation { get; set; } = null!;

    // Scheduler: participants, cores/sites and the events that join them.
    public DbSet<Models.Scheduler.SchedulerParticipantModel> SchedulerParticipant { get; set; } = null!;
    public DbSet<Models.Scheduler.SchedulerSiteModel> SchedulerSite { get; set; } = null!;
    public DbSet<Models.Scheduler.SchedulerEventModel> SchedulerEvent { get; set; } = null!;
    public DbSet<Models.Scheduler.SchedulerEventPartyLineModel> SchedulerEventPartyLine { get; set; } = null!;
    public DbSet<Models.Scheduler.SchedulerEventParticipantModel> SchedulerEventParticipant { get; set; } = null!;
    public DbSet<Models.Scheduler.SchedulerEventSiteModel> SchedulerEventSite { get; set; } = null!;
    public DbSet<Models.Scheduler.SchedulerEventCoreModel> SchedulerEventCore { get; set; } = null!;
    public DbSet<Models.Scheduler.SchedulerEventChangeModel> SchedulerEventChange { get; set; } = null!;
    public DbSet<Models.Scheduler.SchedulerSiteResourceModel> SchedulerSiteResource { get; set; } = null!;
    public DbSet<Models.Scheduler.SchedulerEventResourceBindingModel> SchedulerEventResourceBinding { get; set; } = null!;
}
