/*
 * Maps the service's stored configuration onto an EF Core DbContext: each DbSet is a table, and
 * OnModelCreating adds column defaults, converters for secret and timestamp columns, foreign keys
 * with explicit delete rules, and unique or lookup indexes. OnModelCreating calls
 * ConfigureScheduler partway through to configure the Scheduler tables. Together these calls
 * define the schema and the delete behaviour EF Core expects, so changing a delete rule or index
 * here changes what the database must enforce. Audio stream channel associations do not cascade
 * from their audio entities. Callers that delete entities therefore go through
 * RemoveAudioEntities, which stages the association removals before the entities; both removal
 * methods only mark rows, and a later SaveChanges persists them.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.Models;
using ValbeLia.Models.Scheduler;

namespace ValbeLia
{
    /// <summary>
    /// Service database context.
    /// </summary>
    public class AppDbContext : DbContext
    {
        #region Fields

        /// <summary>
        /// Logger instance for diagnostics.
        /// </summary>
        private readonly ILogger<AppDbContext> _logger;

        #endregion

        #region Properties

        /// <summary>System configuration singleton.</summary>
        public DbSet<SystemConfiguration> SystemConfiguration { get; set; }
        /// <summary>Properties for creating identities.</summary>
        public DbSet<AdminIdentityModel> AdminIdentity { get; set; }
        /// <summary>Domain-configured Active Directory group.</summary>
        public DbSet<ActiveDirectoryGroupModel> ActiveDirectoryGroup { get; set; }
        /// <summary>Login account.</summary>
        public DbSet<LoginModel> Login { get; set; }
        /// <summary>Local group configuration.</summary>
        public DbSet<LocalUserGroupModel> LocalUserGroup { get; set; }
        /// <summary>Configured AD domain.</summary>
        public DbSet<DomainModel> Domain { get; set; }
        /// <summary>Outbound stream definition.</summary>
        public DbSet<OutboundStreamModel> OutboundStream { get; set; }
        /// <summary>Inbound stream definition.</summary>
        public DbSet<InboundStreamModel> InboundStream { get; set; }
        /// <summary>Input device audio stream.</summary>
        public DbSet<InputDeviceAudioStreamModel> InputDeviceAudioStream { get; set; }
        /// <summary>Output device audio.</summary>
        public DbSet<OutputDeviceAudioModel> OutputDeviceAudio { get; set; }
        /// <summary>Panel configuration.</summary>
        public DbSet<PanelConfigurationModel> PanelConfiguration { get; set; }
        /// <summary>Ather Core instances.</summary>
        public DbSet<AtherInstanceModel> AtherInstance { get; set; }
        /// <summary>Instance within audio network configuration to Ather Core mapping.</summary>
        public DbSet<AtherInstanceAudioNetworkConfigurationModel> AtherInstanceAudioNetworkConfiguration { get; set; }
        /// <summary>Audio stream channel association.</summary>
        public DbSet<AudioStreamChannelAssociationModel> AudioStreamChannelAssociation { get; set; }
        /// <summary>Audio entity record.</summary>
        public DbSet<AudioEntityModel> AudioEntity { get; set; }
        /// <summary>Panel key (button) definition.</summary>
        public DbSet<PanelKeyModel> PanelKey { get; set; }
        /// <summary>Panel key to audio entity association.</summary>
        public DbSet<PanelKeyAudioEntityModel> PanelKeyAudioEntity { get; set; }
        /// <summary>Party line definition.</summary>
        public DbSet<PartyLineModel> PartyLine { get; set; }
        /// <summary>Party line channel association.</summary>
        public DbSet<PartyLineChannelAssociationModel> PartyLineChannelAssociation { get; set; }
        /// <summary>Outbound stream destination addresses.</summary>
        public DbSet<OutboundStreamDestinationAddressModel> OutboundStreamDestinationAddress { get; set; }
        /// <summary>Audio network configuration definition.</summary>
        public DbSet<AudioNetworkConfigurationModel> AudioNetworkConfiguration { get; set; }
        /// <summary>Audio file (tone/music/announcement) definition.</summary>
        public DbSet<AudioFileModel> AudioFile { get; set; }
        /// <summary>Tone channel within a tone module.</summary>
        public DbSet<ToneChannelModel> ToneChannel { get; set; }
        /// <summary>Audio recording definition.</summary>
        public DbSet<AudioRecordingModel> AudioRecording { get; set; }
        /// <summary>Audio recording source channel association.</summary>
        public DbSet<AudioRecordingSourceChannelAssociationModel> AudioRecordingSourceChannelAssociation { get; set; }
        /// <summary>Transcriber definition.</summary>
        public DbSet<TranscriberModel> Transcriber { get; set; }
        /// <summary>Transcriber keyword entry.</summary>
        public DbSet<TranscriberKeywordModel> TranscriberKeyword { get; set; }
        /// <summary>SIP account definition.</summary>
        public DbSet<SipAccountModel> SipAccount { get; set; }
        /// <summary>SIP call channel association.</summary>
        public DbSet<SipCallChannelAssociationModel> SipCallChannelAssociation { get; set; }
        /// <summary>Incoming stream configuration (stream routing).</summary>
        public DbSet<StreamRoutingIncomingStreamModel> StreamRoutingIncomingStream { get; set; }
        /// <summary>Outgoing stream configuration (stream routing).</summary>
        public DbSet<StreamRoutingOutgoingStreamModel> StreamRoutingOutgoingStream { get; set; }
        /// <summary>Destination addresses for stream routing.</summary>
        public DbSet<StreamRoutingDestinationAddressModel> StreamRoutingDestinationAddress { get; set; }
        /// <summary>Channel mapping between source and destination streams.</summary>
        public DbSet<StreamChannelMappingModel> StreamChannelMapping { get; set; }
        /// <summary>Packet forwarding stream configuration.</summary>
        public DbSet<PacketForwardingStreamModel> PacketForwardingStream { get; set; }
        /// <summary>Duplex stream configuration.</summary>
        public DbSet<DuplexStreamModel> DuplexStream { get; set; }
        /// <summary>Intramesh cluster configuration.</summary>
        public DbSet<IntrameshClusterModel> IntrameshCluster { get; set; }
        /// <summary>Intramesh cluster node reference.</summary>
        public DbSet<IntrameshClusterMemberModel> IntrameshClusterMember { get; set; }
        /// <summary>Redundancy cluster configuration.</summary>
        public DbSet<RedundancyClusterModel> RedundancyCluster { get; set; }
        /// <summary>Packet forwarding destination addresses.</summary>
        public DbSet<PacketForwardingDestinationAddressModel> PacketForwardingDestinationAddress { get; set; }
        /// <summary>Network interface configuration for an Ather Core instance.</summary>
        public DbSet<AtherInstanceNetworkInterfaceModel> AtherInstanceNetworkInterface { get; set; }
        /// <summary>Input audio device configuration for an Ather Core instance.</summary>
        public DbSet<AtherInstanceInputAudioDeviceModel> AtherInstanceInputAudioDevice { get; set; }
        /// <summary>Output audio device configuration for an Ather Core instance.</summary>
        public DbSet<AtherInstanceOutputAudioDeviceModel> AtherInstanceOutputAudioDevice { get; set; }
        /// <summary>Master license.</summary>
        public DbSet<MasterLicenseModel> MasterLicense { get; set; }
        /// <summary>Assigned license.</summary>
        public DbSet<AssignedLicenseModel> AssignedLicense { get; set; }
        /// <summary>A named licensing profile.</summary>
        public DbSet<LicenseProfileModel> LicenseProfile { get; set; }
        /// <summary>Per-instance allocation under a license profile.</summary>
        public DbSet<LicenseProfileAllocationModel> LicenseProfileAllocation { get; set; }
        /// <summary>Public license signing keys.</summary>
        public DbSet<PublicKeyModel> PublicKey { get; set; }
        /// <summary>WebPanel user record.</summary>
        public DbSet<WebPanelUserModel> WebPanelUser { get; set; }
        /// <summary>Per-instance state for a user.</summary>
        public DbSet<WebPanelUserCoreStateModel> WebPanelUserCoreState { get; set; }
        /// <summary>User role definition.</summary>
        public DbSet<WebPanelRoleModel> WebPanelRole { get; set; }
        /// <summary>User role assignment.</summary>
        public DbSet<WebPanelUserRoleModel> WebPanelUserRole { get; set; }
        /// <summary>Party line assignment for a user role.</summary>
        public DbSet<WebPanelRolePartyLineModel> WebPanelRolePartyLine { get; set; }
        /// <summary>Directory configuration (one per audio network configuration).</summary>
        public DbSet<WebPanelDirectoryModel> WebPanelDirectory { get; set; }
        /// <summary>Directory group mapped to a role.</summary>
        public DbSet<WebPanelDirectoryGroupModel> WebPanelDirectoryGroup { get; set; }
        /// <summary>Per-Ather-Core directory connection.</summary>
        public DbSet<WebPanelInstanceDirectoryModel> WebPanelInstanceDirectory { get; set; }
        /// <summary>A page within a user role.</summary>
        public DbSet<WebPanelRolePageModel> WebPanelRolePage { get; set; }
        /// <summary>A key within a page.</summary>
        public DbSet<WebPanelRoleKeyModel> WebPanelRoleKey { get; set; }
        /// <summary>A target of a role key.</summary>
        public DbSet<WebPanelRoleKeyTargetModel> WebPanelRoleKeyTarget { get; set; }
        /// <summary>Category label for a party line.</summary>
        public DbSet<PartyLineCategoryModel> PartyLineCategory { get; set; }
        /// <summary>Automation rule.</summary>
        public DbSet<AutomationRuleModel> AutomationRule { get; set; }
        /// <summary>HTTP(S) auth profile.</summary>
        public DbSet<HttpAuthProfileModel> HttpAuthProfile { get; set; }
        /// <summary>NMOS endpoint registration.</summary>
        public DbSet<NmosEndpointModel> NmosEndpoint { get; set; }
        /// <summary>Persisted system event of an Ather Core instance.</summary>
        public DbSet<SystemEventModel> SystemEvent { get; set; }
        /// <summary>Uploaded certificate authority.</summary>
        public DbSet<CertificateAuthorityModel> CertificateAuthority { get; set; }
        /// <summary>Reusable gRPC credential.</summary>
        public DbSet<GrpcCredentialModel> GrpcCredential { get; set; }
        /// <summary>Grant linking one gRPC credential to one Ather Core instance.</summary>
        public DbSet<GrpcCredentialAccessModel> GrpcCredentialAccess { get; set; }
        /// <summary>Per-Ather-Core embedded WebPanel attachment configuration.</summary>
        public DbSet<InstanceWebPanelModel> InstanceWebPanel { get; set; }
        /// <summary>ACME account credentials.</summary>
        public DbSet<AcmeAccountModel> AcmeAccount { get; set; }
        /// <summary>Notification channel.</summary>
        public DbSet<NotificationChannelModel> NotificationChannel { get; set; }
        /// <summary>Addressee attached to a notification channel.</summary>
        public DbSet<NotificationRecipientModel> NotificationRecipient { get; set; }
        /// <summary>Notification settings.</summary>
        public DbSet<NotificationSettingsModel> NotificationSettings { get; set; }
        /// <summary>Notification delivery record.</summary>
        public DbSet<NotificationDeliveryModel> NotificationDelivery { get; set; }
        /// <summary>Pooled license block for an Intramesh cluster.</summary>
        public DbSet<LicensePoolModel> LicensePool { get; set; }
        /// <summary>Per-cluster autoscaling policy.</summary>
        public DbSet<AutoscalePolicyModel> AutoscalePolicy { get; set; }
        /// <summary>Per-cluster scale operation record.</summary>
        public DbSet<ScaleOperationModel> ScaleOperation { get; set; }
        /// <summary>Scheduler participant.</summary>
        public DbSet<SchedulerParticipantModel> SchedulerParticipant { get; set; }
        /// <summary>Site definition within a Scheduler participant.</summary>
        public DbSet<SchedulerSiteModel> SchedulerSite { get; set; }
        /// <summary>Scheduled event.</summary>
        public DbSet<SchedulerEventModel> SchedulerEvent { get; set; }
        /// <summary>Party line assignment within a Scheduler event.</summary>
        public DbSet<SchedulerEventPartyLineModel> SchedulerEventPartyLine { get; set; }
        /// <summary>Participant within a Scheduler event.</summary>
        public DbSet<SchedulerEventParticipantModel> SchedulerEventParticipant { get; set; }
        /// <summary>Site within a Scheduler event.</summary>
        public DbSet<SchedulerEventSiteModel> SchedulerEventSite { get; set; }
        /// <summary>Core instance within a Scheduler event.</summary>
        public DbSet<SchedulerEventCoreModel> SchedulerEventCore { get; set; }
        /// <summary>Change-log entry for a Scheduler event.</summary>
        public DbSet<SchedulerEventChangeModel> SchedulerEventChange { get; set; }
        /// <summary>Site-level audio resource exposed for Scheduler endpoint binding.</summary>
        public DbSet<SchedulerSiteResourceModel> SchedulerSiteResource { get; set; }
        /// <summary>Binding of an event-core endpoint to a site audio resource.</summary>
        public DbSet<SchedulerEventResourceBindingModel> SchedulerEventResourceBinding { get; set; }
        /// <summary>Site-level resource group.</summary>
        public DbSet<SchedulerGroupModel> SchedulerGroup { get; set; }
        /// <summary>Membership of a site resource in a resource group.</summary>
        public DbSet<SchedulerGroupResourceModel> SchedulerGroupResource { get; set; }
        /// <summary>Audio feed on a Scheduler event.</summary>
        public DbSet<SchedulerEventFeedModel> SchedulerEventFeed { get; set; }
        /// <summary>Inbound audio route of a feed onto a group or resource.</summary>
        public DbSet<SchedulerEventReceiveModel> SchedulerEventReceive { get; set; }
        /// <summary>Event party line assignment for a role.</summary>
        public DbSet<SchedulerEventPartyLineRoleModel> SchedulerEventPartyLineRole { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// New instance of the database context.
        /// </summary>
        /// <param name="options">Database context options.</param>
        /// <param name="logger">Logger instance.</param>
        public AppDbContext(DbContextOptions<AppDbContext> options, ILogger<AppDbContext> logger)
            : base(options)
        {
            // The options carry the provider and connection settings to the base DbContext; this
            // constructor only stores the logger in its readonly field.
            _logger = logger;
        }

        #endregion

        /// <summary>
        /// Override used to configure model relationship.
        /// </summary>
        /// <param name="modelBuilder">Model builder instance.</param>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Base configuration runs first, so for any facet it sets on the same property or
            // relationship, the explicit calls below take precedence.
            base.OnModelCreating(modelBuilder);

            // Database-level defaults for the port settings.
            modelBuilder.Entity<AtherInstanceModel>().Property(x => x.NmosPort).HasDefaultValue(50054);
            // As with every HasDefaultValue here, EF Core leaves a property out of the INSERT when
            // it still holds its CLR default, and the column default is written instead. For
            // example, an instance saved with this port left at 0 on a non-nullable number ends up
            // with 50055, not 0.
            modelBuilder.Entity<AtherInstanceModel>().Property(x => x.NmosEventsPort).HasDefaultValue(50055);
            // Nothing in this model checks that this port and the two NMOS ports above differ;
            // distinct values are up to the code that writes them.
            modelBuilder.Entity<AtherInstanceModel>().Property(x => x.NmosControllerFacadePort).HasDefaultValue(5001);
            // Start and end are independent columns, and nothing here enforces start <= end. With
            // both defaults the span runs from 42000 to 43999, which is 43999 - 42000 + 1 = 2000
            // port numbers when counted inclusively.
            modelBuilder.Entity<AtherInstanceModel>().Property(x => x.SchedulerPortRangeStart).HasDefaultValue(42000);
            // Each column gets its default separately, so changing one of these two defaults
            // without the other can give new rows an inverted or unexpected range.
            modelBuilder.Entity<AtherInstanceModel>().Property(x => x.SchedulerPortRangeEnd).HasDefaultValue(43999);

            // Its place between the two blocks of defaults does not interact with them, because
            // ConfigureScheduler sets no AtherInstanceModel property defaults. It only adds
            // Scheduler relationships, some of which point at AtherInstanceModel.
            ConfigureScheduler(modelBuilder);

            // Database-level defaults for the timing settings.
            modelBuilder.Entity<AtherInstanceModel>().Property(x => x.PlayoutDelayMs).HasDefaultValue(18);
            // Playout delay and forwarding lead share the 18 ms default. The resync threshold (20)
            // and early window (40) defaults are larger, but the model stores all four as
            // independent values with no ordering check between them.
            modelBuilder.Entity<AtherInstanceModel>().Property(x => x.ForwardingLeadMs).HasDefaultValue(18);
            // If the new value is the CLR default, inserted rows get the database default instead.
            modelBuilder.Entity<AtherInstanceModel>().Property(x => x.ResyncThresholdMs).HasDefaultValue(20);
            modelBuilder.Entity<AtherInstanceModel>().Property(x => x.EarlyWindowMs).HasDefaultValue(40);

            // System event history is retained 90 days by default.
            modelBuilder.Entity<SystemConfiguration>().Property(x => x.SystemEventRetentionDays).HasDefaultValue(90);

            // Secret columns are stored through the secret converter.
            modelBuilder.Entity<AtherInstanceModel>().Property(x => x.NmosAuthSecret).HasConversion<string>(SecretColumns.Converter);
            // Every property listed in this block goes through the same SecretColumns.Converter on
            // each read and write. A new secret-bearing property must be registered the same way,
            // or it bypasses the converter. Queries that filter on these columns compare converted
            // values, not the property values.
            modelBuilder.Entity<AtherInstanceModel>().Property(x => x.GrpcApiKey).HasConversion<string>(SecretColumns.Converter);
            // The certificate authority private key PEM shares the converter with the gRPC
            // credential key PEM on the next line.
            modelBuilder.Entity<CertificateAuthorityModel>().Property(x => x.PrivateKeyPem).HasConversion<string>(SecretColumns.Converter);
            modelBuilder.Entity<GrpcCredentialModel>().Property(x => x.PrivateKeyPem).HasConversion<string>(SecretColumns.Converter);
            // The per-grant access key uses the same converter as the instance-level GrpcApiKey
            // above, so both kinds of key are stored the same way.
            modelBuilder.Entity<GrpcCredentialAccessModel>().Property(x => x.ApiKey).HasConversion<string>(SecretColumns.Converter);
            modelBuilder.Entity<AcmeAccountModel>().Property(x => x.AccountKeyPem).HasConversion<string>(SecretColumns.Converter);
            modelBuilder.Entity<NotificationChannelModel>().Property(x => x.Secret).HasConversion<string>(SecretColumns.Converter);
            // The current and previous signing key PEMs are both converted, so moving a value from
            // one column to the other keeps it under the same storage rule.
            modelBuilder.Entity<AdminIdentityModel>().Property(x => x.LicenseSigningKeyPem).HasConversion<string>(SecretColumns.Converter);
            // Leaving this line out while keeping the one above would store the previous key
            // differently from the current one.
            modelBuilder.Entity<AdminIdentityModel>().Property(x => x.PreviousLicenseSigningKeyPem).HasConversion<string>(SecretColumns.Converter);

            // NotificationChannel -> NotificationRecipient (cascade): recipients are
            // addressees of a channel and go away with it.
            modelBuilder.Entity<NotificationRecipientModel>()
                .HasOne(x => x.Channel)
                .WithMany(c => c.Recipients)
                .HasForeignKey(x => x.NotificationChannelModelId)
                .OnDelete(DeleteBehavior.Cascade);

            // NotificationDelivery rows are looked up by timestamp.
            modelBuilder.Entity<NotificationDeliveryModel>()
                .HasIndex(x => x.TimestampUnixMs);

            // LicensePool → Cluster (cascade); one pool per cluster.
            modelBuilder.Entity<LicensePoolModel>()
                .HasOne(x => x.Cluster)
                .WithMany()
                .HasForeignKey(x => x.IntrameshClusterModelId)
                .OnDelete(DeleteBehavior.Cascade);
            // The unique index on the foreign key makes the relationship one-to-one in practice,
            // even though WithMany is used. Inserting a second pool for the same cluster fails at
            // SaveChanges with a database update error.
            modelBuilder.Entity<LicensePoolModel>()
                .HasIndex(x => x.IntrameshClusterModelId)
                .IsUnique();

            // AutoscalePolicy → Cluster (cascade); one policy per cluster.
            modelBuilder.Entity<AutoscalePolicyModel>()
                .HasOne(x => x.Cluster)
                .WithMany()
                .HasForeignKey(x => x.IntrameshClusterModelId)
                .OnDelete(DeleteBehavior.Cascade);
            // Same pattern as the license pool: a unique foreign key index caps each cluster at
            // one autoscale policy, and the cascade removes that policy with the cluster.
            modelBuilder.Entity<AutoscalePolicyModel>()
                .HasIndex(x => x.IntrameshClusterModelId)
                .IsUnique();

            // Scale operations are looked up per cluster by start time.
            modelBuilder.Entity<ScaleOperationModel>()
                .HasIndex(x => new { x.IntrameshClusterModelId, x.StartedAt });

            // InstanceWebPanel → AtherInstance (cascade): attachment state must be
            // wiped when its Ather Core instance is deleted. One per instance.
            modelBuilder.Entity<InstanceWebPanelModel>()
                .HasOne<AtherInstanceModel>()
                .WithMany()
                .HasForeignKey(x => x.AtherInstanceModelId)
                .OnDelete(DeleteBehavior.Cascade);
            // The unique index limits each instance to one attachment row. Because this
            // relationship has no navigation on either side, it is configured with the generic
            // HasOne<AtherInstanceModel>().
            modelBuilder.Entity<InstanceWebPanelModel>()
                .HasIndex(x => x.AtherInstanceModelId)
                .IsUnique();

            // DuplexStream → AtherInstanceAudioNetworkConfiguration (cascade): removing an ATHER network removes its duplex flows
            modelBuilder.Entity<DuplexStreamModel>()
                .HasOne<AtherInstanceAudioNetworkConfigurationModel>()
                .WithMany()
                .HasForeignKey(x => x.AtherInstanceAudioNetworkConfigurationModelId)
                .OnDelete(DeleteBehavior.Cascade);

            // One duplex flow per session id within an ATHER network.
            modelBuilder.Entity<DuplexStreamModel>()
                .HasIndex(x => new { x.AtherInstanceAudioNetworkConfigurationModelId, x.SessionId })
                .IsUnique();

            // IntrameshCluster → AudioNetworkConfiguration (cascade).
            modelBuilder.Entity<IntrameshClusterModel>()
                .HasOne<AudioNetworkConfigurationModel>()
                .WithMany()
                .HasForeignKey(x => x.AudioNetworkConfigurationModelId)
                .OnDelete(DeleteBehavior.Cascade);

            // IntrameshClusterMember -> Cluster (cascade)
            modelBuilder.Entity<IntrameshClusterMemberModel>()
                .HasOne(x => x.Cluster)
                .WithMany(c => c.Members)
                .HasForeignKey(x => x.IntrameshClusterModelId)
                .OnDelete(DeleteBehavior.Cascade);

            // IntrameshClusterMember -> AtherInstance (cascade): deleting an
            // instance removes its cluster memberships.
            modelBuilder.Entity<IntrameshClusterMemberModel>()
                .HasOne<AtherInstanceModel>()
                .WithMany()
                .HasForeignKey(x => x.AtherInstanceModelId)
                .OnDelete(DeleteBehavior.Cascade);

            // One membership row per instance within a cluster.
            modelBuilder.Entity<IntrameshClusterMemberModel>()
                .HasIndex(x => new { x.IntrameshClusterModelId, x.AtherInstanceModelId })
                .IsUnique();

            // RedundancyCluster → AudioNetworkConfiguration (cascade).
            modelBuilder.Entity<RedundancyClusterModel>()
                .HasOne<AudioNetworkConfigurationModel>()
                .WithMany()
                .HasForeignKey(x => x.AudioNetworkConfigurationModelId)
                .OnDelete(DeleteBehavior.Cascade);

            // Redundancy clusters are looked up per network.
            modelBuilder.Entity<RedundancyClusterModel>()
                .HasIndex(x => x.AudioNetworkConfigurationModelId);

            // LicenseProfileAllocation -> Profile (cascade)
            modelBuilder.Entity<LicenseProfileAllocationModel>()
                .HasOne(x => x.LicenseProfile)
                .WithMany(p => p.Allocations)
                .HasForeignKey(x => x.LicenseProfileModelId)
                .OnDelete(DeleteBehavior.Cascade);
            // LicenseProfileAllocation -> AtherInstance (cascade)
            modelBuilder.Entity<LicenseProfileAllocationModel>()
                .HasOne<AtherInstanceModel>()
                .WithMany()
                .HasForeignKey(x => x.AtherInstanceModelId)
                .OnDelete(DeleteBehavior.Cascade);
            // One allocation per (profile, instance).
            modelBuilder.Entity<LicenseProfileAllocationModel>()
                .HasIndex(x => new { x.LicenseProfileModelId, x.AtherInstanceModelId })
                .IsUnique();

            // AudioNetworkConfiguration -> LicenseProfile (restrict): a profile
            // cannot be dropped while configurations use it.
            modelBuilder.Entity<AudioNetworkConfigurationModel>()
                .HasOne<LicenseProfileModel>()
                .WithMany()
                .HasForeignKey(x => x.LicenseProfileModelId)
                .OnDelete(DeleteBehavior.Restrict);

            // One ACME account per staging flag.
            modelBuilder.Entity<AcmeAccountModel>()
                .HasIndex(x => x.Staging)
                .IsUnique();

            // AtherInstance -> CertificateAuthority (SetNull).
            modelBuilder.Entity<AtherInstanceModel>()
                .HasOne<CertificateAuthorityModel>()
                .WithMany()
                .HasForeignKey(x => x.CertificateAuthorityId)
                .OnDelete(DeleteBehavior.SetNull);

            // GrpcCredential -> CertificateAuthority (no action).
            modelBuilder.Entity<GrpcCredentialModel>()
                .HasOne<CertificateAuthorityModel>()
                .WithMany()
                .HasForeignKey(x => x.CertificateAuthorityId)
                .OnDelete(DeleteBehavior.NoAction);
            // This index does not enforce uniqueness, so one owner kind and name can hold several
            // credentials; it only speeds up lookups by owner.
            modelBuilder.Entity<GrpcCredentialModel>()
                .HasIndex(x => new { x.OwnerKind, x.OwnerName });

            // GrpcCredentialAccess -> credential/instance (cascade from both). One
            // row per (credential, instance).
            modelBuilder.Entity<GrpcCredentialAccessModel>()
                .HasOne<GrpcCredentialModel>()
                .WithMany()
                .HasForeignKey(x => x.GrpcCredentialModelId)
                .OnDelete(DeleteBehavior.Cascade);
            // Deleting either the credential or the instance removes its grant rows, so no grant
            // outlives either side.
            modelBuilder.Entity<GrpcCredentialAccessModel>()
                .HasOne<AtherInstanceModel>()
                .WithMany()
                .HasForeignKey(x => x.AtherInstanceModelId)
                .OnDelete(DeleteBehavior.Cascade);
            // One grant per credential and instance pair; granting the same credential to the same
            // instance twice is rejected by the database.
            modelBuilder.Entity<GrpcCredentialAccessModel>()
                .HasIndex(x => new { x.GrpcCredentialModelId, x.AtherInstanceModelId })
                .IsUnique();

            // SystemEvent -> AtherInstance (cascade).
            modelBuilder.Entity<SystemEventModel>()
                .HasOne<AtherInstanceModel>()
                .WithMany()
                .HasForeignKey(x => x.AtherInstanceModelId)
                .OnDelete(DeleteBehavior.Cascade);
            // Serves per-instance queries ordered or filtered by timestamp. Events cascade away
            // with their instance, so history does not outlive it.
            modelBuilder.Entity<SystemEventModel>()
                .HasIndex(x => new { x.AtherInstanceModelId, x.TimestampUnixMs });
            // This index is not unique, so the database accepts two rows with the same instance,
            // boot id and sequence. Any de-duplication on that triple is left to the code that
            // writes events.
            modelBuilder.Entity<SystemEventModel>()
                .HasIndex(x => new { x.AtherInstanceModelId, x.BootId, x.Sequence });
            // Serves timestamp queries that span all instances, such as those filtering events by
            // age alone.
            modelBuilder.Entity<SystemEventModel>()
                .HasIndex(x => x.TimestampUnixMs);

            // AtherInstanceAudioNetworkConfiguration links an instance to a network.
            modelBuilder.Entity<AtherInstanceAudioNetworkConfigurationModel>()
                .HasOne(x => x.AtherInstance)
                .WithMany(i => i.AudioNetworkConfigurations)
                .HasForeignKey(x => x.AtherInstanceModelId);
            // The two relationships on this link entity set no OnDelete, so EF Core's convention
            // applies: cascade when the foreign key is required, and client-side set-null when it
            // is optional.
            modelBuilder.Entity<AtherInstanceAudioNetworkConfigurationModel>()
                .HasOne(x => x.AudioNetworkConfiguration)
                .WithMany(n => n.AtherInstances)
                .HasForeignKey(x => x.AudioNetworkConfigurationModelId);

            // No delete rule is given, so EF Core's convention decides what happens to destination
            // addresses when their outgoing stream is deleted.
            modelBuilder.Entity<StreamRoutingDestinationAddressModel>()
                .HasOne(x => x.OutgoingStream)
                .WithMany(s => s.DestinationAddresses)
                .HasForeignKey(x => x.StreamRoutingOutgoingStreamModelId);

            // Like the stream routing addresses above, this relies on the EF Core convention for
            // the delete rule.
            modelBuilder.Entity<PacketForwardingDestinationAddressModel>()
                .HasOne(x => x.PacketForwardingStream)
                .WithMany(s => s.DestinationAddresses)
                .HasForeignKey(x => x.PacketForwardingStreamModelId);

            // This and the next two relationships hang interfaces and audio devices off the
            // instance through navigation collections, with convention-based delete rules.
            modelBuilder.Entity<AtherInstanceNetworkInterfaceModel>()
                .HasOne(x => x.AtherInstance)
                .WithMany(i => i.NetworkInterfaces)
                .HasForeignKey(x => x.AtherInstanceModelId);
            modelBuilder.Entity<AtherInstanceInputAudioDeviceModel>()
                .HasOne(x => x.AtherInstance)
                .WithMany(i => i.InputAudioDevices)
                .HasForeignKey(x => x.AtherInstanceModelId);
            modelBuilder.Entity<AtherInstanceOutputAudioDeviceModel>()
                .HasOne(x => x.AtherInstance)
                .WithMany(i => i.OutputAudioDevices)
                .HasForeignKey(x => x.AtherInstanceModelId);

            // PartyLineChannelAssociation -> PartyLine (cascade); the talk and listen
            // audio entities are restricted.
            modelBuilder.Entity<PartyLineChannelAssociationModel>()
                .HasOne(x => x.PartyLine)
                .WithMany()
                .HasForeignKey(x => x.PartyLineModelId)
                .OnDelete(DeleteBehavior.Cascade);
            // Restrict means an audio entity still used as a talk source here cannot be deleted.
            // RemoveAudioEntities clears only AudioStreamChannelAssociation rows, so these party
            // line associations must be removed before such an entity.
            modelBuilder.Entity<PartyLineChannelAssociationModel>()
                .HasOne(x => x.TalkAudioEntity)
                .WithMany()
                .HasForeignKey(x => x.TalkAudioEntityModelId)
                .OnDelete(DeleteBehavior.Restrict);
            // The listen side follows the same restrict rule as the talk side.
            modelBuilder.Entity<PartyLineChannelAssociationModel>()
                .HasOne(x => x.ListenAudioEntity)
                .WithMany()
                .HasForeignKey(x => x.ListenAudioEntityModelId)
                .OnDelete(DeleteBehavior.Restrict);

            // Master license timestamps are stored as Unix milliseconds.
            ValueConverter<DateTimeOffset, long> unixMillisecondsConverter = new ValueConverter<DateTimeOffset, long>(
                v => v.ToUnixTimeMilliseconds(),
                v => DateTimeOffset.FromUnixTimeMilliseconds(v));
            // The nullable converter maps null to null in both directions. A value is converted to
            // whole milliseconds since the Unix epoch, so 1.5 seconds after the epoch is stored as
            // 1500. Sub-millisecond ticks are dropped, and a non-zero offset is not kept: reading
            // back gives the same instant with offset zero.
            ValueConverter<DateTimeOffset?, long?> nullableUnixMillisecondsConverter = new ValueConverter<DateTimeOffset?, long?>(
                v => v.HasValue ? v.Value.ToUnixTimeMilliseconds() : (long?)null,
                v => v.HasValue ? DateTimeOffset.FromUnixTimeMilliseconds(v.Value) : (DateTimeOffset?)null);
            // CreatedAt and UpdatedAt use the non-nullable converter, so they must always hold a
            // value and are stored as plain long columns.
            modelBuilder.Entity<MasterLicenseModel>().Property(e => e.CreatedAt).HasConversion(unixMillisecondsConverter);
            modelBuilder.Entity<MasterLicenseModel>().Property(e => e.UpdatedAt).HasConversion(unixMillisecondsConverter);
            // The expiry may be absent, which is stored as a null column. Comparisons in queries
            // work on the millisecond numbers.
            modelBuilder.Entity<MasterLicenseModel>().Property(e => e.DATE_TIME_OF_EXPIRY).HasConversion(nullableUnixMillisecondsConverter);

            // WebPanelUser -> AudioNetworkConfiguration (restrict) and unique
            // (configuration, userId).
            modelBuilder.Entity<WebPanelUserModel>()
                .HasOne<AudioNetworkConfigurationModel>()
                .WithMany()
                .HasForeignKey(x => x.AudioNetworkConfigurationModelId)
                .OnDelete(DeleteBehavior.Restrict);
            // A user id is unique within one audio network configuration but may repeat across
            // configurations. Restrict on the relationship above blocks deleting a configuration
            // that still has users.
            modelBuilder.Entity<WebPanelUserModel>()
                .HasIndex(x => new { x.AudioNetworkConfigurationModelId, x.UserId })
                .IsUnique();

            // WebPanelUserCoreState -> user/instance (cascade from both). One row
            // per (user, instance).
            modelBuilder.Entity<WebPanelUserCoreStateModel>()
                .HasOne<WebPanelUserModel>()
                .WithMany()
                .HasForeignKey(x => x.WebPanelUserId)
                .OnDelete(DeleteBehavior.Cascade);
            // Per-instance state disappears when either the user or the instance is deleted.
            modelBuilder.Entity<WebPanelUserCoreStateModel>()
                .HasOne<AtherInstanceModel>()
                .WithMany()
                .HasForeignKey(x => x.AtherInstanceModelId)
                .OnDelete(DeleteBehavior.Cascade);
            // At most one state row per user and instance; a second insert for the same pair
            // fails.
            modelBuilder.Entity<WebPanelUserCoreStateModel>()
                .HasIndex(x => new { x.WebPanelUserId, x.AtherInstanceModelId })
                .IsUnique();

            // WebPanelRole -> AtherInstanceAudioNetworkConfiguration (cascade, optional)
            // and unique (configuration, name); -> AudioNetworkConfiguration (restrict).
            modelBuilder.Entity<WebPanelRoleModel>()
                .HasOne<AtherInstanceAudioNetworkConfigurationModel>()
                .WithMany()
                .HasForeignKey(x => x.AtherInstanceAudioNetworkConfigurationModelId)
                .IsRequired(false)
                .OnDelete(DeleteBehavior.Cascade);
            // A role has two configuration links: an optional cascading one to the
            // instance-network link and a restricting one to the network itself. Deleting the
            // network is blocked while roles remain.
            modelBuilder.Entity<WebPanelRoleModel>()
                .HasOne<AudioNetworkConfigurationModel>()
                .WithMany()
                .HasForeignKey(x => x.AudioNetworkConfigurationModelId)
                .OnDelete(DeleteBehavior.Restrict);
            // With the nullable first column, how rows whose link is null count toward uniqueness
            // depends on how the database provider treats nulls in unique indexes.
            modelBuilder.Entity<WebPanelRoleModel>()
                .HasIndex(x => new { x.AtherInstanceAudioNetworkConfigurationModelId, x.Name })
                .IsUnique();
            // This index is not unique, so the same role name may appear more than once within one
            // network, for example under two different instance links.
            modelBuilder.Entity<WebPanelRoleModel>()
                .HasIndex(x => new { x.AudioNetworkConfigurationModelId, x.Name });

            // WebPanelDirectory -> AudioNetworkConfiguration (cascade) and unique
            // (configuration): at most one directory configuration per network.
            modelBuilder.Entity<WebPanelDirectoryModel>()
                .HasOne<AudioNetworkConfigurationModel>()
                .WithMany()
                .HasForeignKey(x => x.AudioNetworkConfigurationModelId)
                .OnDelete(DeleteBehavior.Cascade);
            // A second directory row for the same network is rejected by the database.
            modelBuilder.Entity<WebPanelDirectoryModel>()
                .HasIndex(x => x.AudioNetworkConfigurationModelId)
                .IsUnique();

            // WebPanelDirectoryGroup -> WebPanelRole (cascade) and unique (role,
            // source, groupName).
            modelBuilder.Entity<WebPanelDirectoryGroupModel>()
                .HasOne(x => x.WebPanelRole)
                .WithMany()
                .HasForeignKey(x => x.WebPanelRoleId)
                .OnDelete(DeleteBehavior.Cascade);
            // Uniqueness covers all three columns, so the same group name may map to one role once
            // per source. Two sources can each carry a group with that name for the same role.
            modelBuilder.Entity<WebPanelDirectoryGroupModel>()
                .HasIndex(x => new { x.WebPanelRoleId, x.Source, x.GroupName })
                .IsUnique();

            // WebPanelInstanceDirectory -> AtherInstance (cascade) and unique
            // (instance): at most one directory connection per Ather Core instance.
            modelBuilder.Entity<WebPanelInstanceDirectoryModel>()
                .HasOne<AtherInstanceModel>()
                .WithMany()
                .HasForeignKey(x => x.AtherInstanceModelId)
                .OnDelete(DeleteBehavior.Cascade);
            // The directory connection row is removed by cascade when its instance is deleted.
            modelBuilder.Entity<WebPanelInstanceDirectoryModel>()
                .HasIndex(x => x.AtherInstanceModelId)
                .IsUnique();

            // WebPanelUserRole -> user/role (cascade from both). One row per
            // (user, role).
            modelBuilder.Entity<WebPanelUserRoleModel>()
                .HasOne(x => x.WebPanelUser)
                .WithMany()
                .HasForeignKey(x => x.WebPanelUserId)
                .OnDelete(DeleteBehavior.Cascade);
            // Deleting a user or a role removes the assignment rows that join them.
            modelBuilder.Entity<WebPanelUserRoleModel>()
                .HasOne(x => x.WebPanelRole)
                .WithMany()
                .HasForeignKey(x => x.WebPanelRoleId)
                .OnDelete(DeleteBehavior.Cascade);
            // A user holds a given role at most once.
            modelBuilder.Entity<WebPanelUserRoleModel>()
                .HasIndex(x => new { x.WebPanelUserId, x.WebPanelRoleId })
                .IsUnique();

            // WebPanelRolePartyLine -> role/party line (cascade from both) and unique
            // (role, partyLine).
            modelBuilder.Entity<WebPanelRolePartyLineModel>()
                .HasOne(x => x.WebPanelRole)
                .WithMany()
                .HasForeignKey(x => x.WebPanelRoleId)
                .OnDelete(DeleteBehavior.Cascade);
            // A role's party line assignments vanish when either the role or the party line is
            // deleted.
            modelBuilder.Entity<WebPanelRolePartyLineModel>()
                .HasOne(x => x.PartyLine)
                .WithMany()
                .HasForeignKey(x => x.PartyLineModelId)
                .OnDelete(DeleteBehavior.Cascade);
            // A party line is assigned to a role at most once.
            modelBuilder.Entity<WebPanelRolePartyLineModel>()
                .HasIndex(x => new { x.WebPanelRoleId, x.PartyLineModelId })
                .IsUnique();

            // WebPanelUser -> AtherInstanceAudioNetworkConfiguration (cascade, optional).
            modelBuilder.Entity<WebPanelUserModel>()
                .HasOne<AtherInstanceAudioNetworkConfigurationModel>()
                .WithMany()
                .HasForeignKey(x => x.AtherInstanceAudioNetworkConfigurationModelId)
                .IsRequired(false)
                .OnDelete(DeleteBehavior.Cascade);
            // Pages belong to a role and are removed with it.
            modelBuilder.Entity<WebPanelRolePageModel>()
                .HasOne(x => x.WebPanelRole)
                .WithMany()
                .HasForeignKey(x => x.WebPanelRoleId)
                .OnDelete(DeleteBehavior.Cascade);
            // This index is not unique, so two pages of one role may share a position; any
            // ordering rule is left to the code writing positions.
            modelBuilder.Entity<WebPanelRolePageModel>()
                .HasIndex(x => new { x.WebPanelRoleId, x.Position });

            // WebPanelRoleKey -> role (cascade) and page (no action).
            modelBuilder.Entity<WebPanelRoleKeyModel>()
                .HasOne(x => x.WebPanelRole)
                .WithMany()
                .HasForeignKey(x => x.WebPanelRoleId)
                .OnDelete(DeleteBehavior.Cascade);
            // NoAction keeps the database from cascading page deletions to keys. A page that still
            // has keys cannot be deleted on its own, but deleting the role removes its keys
            // through the role cascade above.
            modelBuilder.Entity<WebPanelRoleKeyModel>()
                .HasOne(x => x.Page)
                .WithMany()
                .HasForeignKey(x => x.WebPanelRolePageId)
                .OnDelete(DeleteBehavior.NoAction);
            // This index is not unique, so keys on one page may share a position.
            modelBuilder.Entity<WebPanelRoleKeyModel>()
                .HasIndex(x => new { x.WebPanelRolePageId, x.Position });

            // WebPanelRoleKeyTarget -> key and optional targets (cascade).
            modelBuilder.Entity<WebPanelRoleKeyTargetModel>()
                .HasOne(x => x.Key)
                .WithMany(k => k.Targets)
                .HasForeignKey(x => x.WebPanelRoleKeyId)
                .OnDelete(DeleteBehavior.Cascade);
            // The target relationships are optional, and each cascades. Deleting the party line,
            // user or audio entity a target points at removes that target row.
            modelBuilder.Entity<WebPanelRoleKeyTargetModel>()
                .HasOne(x => x.PartyLine)
                .WithMany()
                .HasForeignKey(x => x.PartyLineModelId)
                .IsRequired(false)
                .OnDelete(DeleteBehavior.Cascade);
            // Same optional cascade as the party line target, here for a user target.
            modelBuilder.Entity<WebPanelRoleKeyTargetModel>()
                .HasOne(x => x.WebPanelUser)
                .WithMany()
                .HasForeignKey(x => x.WebPanelUserModelId)
                .IsRequired(false)
                .OnDelete(DeleteBehavior.Cascade);
            // Because this cascades, deleting audio entities through RemoveAudioEntities also
            // removes role key targets that point at them.
            modelBuilder.Entity<WebPanelRoleKeyTargetModel>()
                .HasOne(x => x.AudioEntity)
                .WithMany()
                .HasForeignKey(x => x.AudioEntityModelId)
                .IsRequired(false)
                .OnDelete(DeleteBehavior.Cascade);

            // PartyLineCategory -> PartyLine (cascade) and unique (partyLine, category).
            modelBuilder.Entity<PartyLineCategoryModel>()
                .HasOne(x => x.PartyLine)
                .WithMany(p => p.PartyLineCategories)
                .HasForeignKey(x => x.PartyLineModelId)
                .OnDelete(DeleteBehavior.Cascade);
            // A party line carries a given category label at most once.
            modelBuilder.Entity<PartyLineCategoryModel>()
                .HasIndex(x => new { x.PartyLineModelId, x.Category })
                .IsUnique();

            // AutomationRule -> AtherInstanceAudioNetworkConfiguration (cascade).
            modelBuilder.Entity<AutomationRuleModel>()
                .HasOne<AtherInstanceAudioNetworkConfigurationModel>()
                .WithMany()
                .HasForeignKey(x => x.AtherInstanceAudioNetworkConfigurationModelId)
                .OnDelete(DeleteBehavior.Cascade);

            // HttpAuthProfile -> AtherInstanceAudioNetworkConfiguration (cascade).
            modelBuilder.Entity<HttpAuthProfileModel>()
                .HasOne<AtherInstanceAudioNetworkConfigurationModel>()
                .WithMany()
                .HasForeignKey(x => x.InstanceAudioNetworkConfigurationModelId)
                .OnDelete(DeleteBehavior.Cascade);

            // Two instances cannot share a gRPC URI; saving a duplicate fails with a database
            // update error at SaveChanges.
            modelBuilder.Entity<AtherInstanceModel>()
                .HasIndex(x => x.GrpcUri)
                .IsUnique();

            // Recording source channel association -> Recording (cascade).
            modelBuilder.Entity<AudioRecordingSourceChannelAssociationModel>()
                .HasOne(x => x.AudioRecording)
                .WithMany(r => r.SourceChannelAssociations)
                .HasForeignKey(x => x.AudioRecordingModelId)
                .OnDelete(DeleteBehavior.Cascade);
            // Source audio entity is restricted: a source must be unwound from
            // recordings first.
            modelBuilder.Entity<AudioRecordingSourceChannelAssociationModel>()
                .HasOne(x => x.SourceAudioEntity)
                .WithMany()
                .HasForeignKey(x => x.SourceAudioEntityModelId)
                .OnDelete(DeleteBehavior.Restrict);

            // Transcriber keyword -> Transcriber (cascade).
            modelBuilder.Entity<TranscriberKeywordModel>()
                .HasOne(x => x.Transcriber)
                .WithMany(t => t.Keywords)
                .HasForeignKey(x => x.TranscriberModelId)
                .OnDelete(DeleteBehavior.Cascade);
            // Source audio entity is set to null when the source is deleted.
            modelBuilder.Entity<TranscriberModel>()
                .HasOne(x => x.SourceAudioEntity)
                .WithMany()
                .HasForeignKey(x => x.SourceAudioEntityModelId)
                .OnDelete(DeleteBehavior.SetNull);
            // One transcriber per session id within an ATHER network.
            modelBuilder.Entity<TranscriberModel>()
                .HasIndex(x => new { x.AtherInstanceAudioNetworkConfigurationModelId, x.SessionId })
                .IsUnique();

            // Association -> source/destination audio entity (no action): associations
            // are removed explicitly through RemoveAudioStreamChannelAssociationsForEntities.
            modelBuilder.Entity<AudioStreamChannelAssociationModel>()
                .HasOne(x => x.SourceEntity)
                .WithMany()
                .HasForeignKey(x => x.SourceEntityId)
                .OnDelete(DeleteBehavior.NoAction);
            // Both association ends are NoAction. The database therefore rejects deleting an audio
            // entity on either end of an association unless that association is deleted in the
            // same or an earlier save.
            modelBuilder.Entity<AudioStreamChannelAssociationModel>()
                .HasOne(x => x.DestinationEntity)
                .WithMany()
                .HasForeignKey(x => x.DestinationEntityId)
                .OnDelete(DeleteBehavior.NoAction);
        }

        /// <summary>Deletes all audio channel associations (internal and cross-config) touching any of the given entities.</summary>
        /// <param name="entityIds">Entity ids whose associations must be removed.</param>
        public void RemoveAudioStreamChannelAssociationsForEntities(IEnumerable<long> entityIds)
        {
            // The input is enumerated once into a list, so a lazy sequence is not re-run and the
            // Contains calls below translate to a SQL IN over fixed values.
            List<long> ids = entityIds.ToList();
            // An empty id list would match nothing, so the query is skipped.
            if (ids.Count == 0)
            {
                // Nothing is marked for deletion in this case.
                return;
            }

            // Rows match on either end, so ids {5, 9} select associations 5→7 and 3→9 but not 3→7.
            // A row with both ends in the list is loaded once. This query reads the database, so
            // associations added to the context but not yet saved are not found. Duplicate ids in
            // the input do not change the result.
            List<AudioStreamChannelAssociationModel> associations = AudioStreamChannelAssociation
                .Where(a => ids.Contains(a.SourceEntityId) || ids.Contains(a.DestinationEntityId))
                .ToList();
            // Skips RemoveRange when no association matched.
            if (associations.Count > 0)
            {
                // RemoveRange only marks the loaded rows as deleted; the caller's SaveChanges
                // issues the deletes.
                AudioStreamChannelAssociation.RemoveRange(associations);
            }
        }

        /// <summary>Deletes the audio entities and their channel associations so the network's signal flow stays consistent.</summary>
        /// <param name="entitiesQuery">Entities to delete.</param>
        public void RemoveAudioEntities(IQueryable<AudioEntityModel> entitiesQuery)
        {
            // The query runs once here, so the same entity list drives both the association lookup
            // and the removal.
            List<AudioEntityModel> entities = entitiesQuery.ToList();
            // Entities whose Id has no value are left out of the association lookup, since no
            // saved association can reference them. Given entities with ids 4 and null, only 4 is
            // searched.
            RemoveAudioStreamChannelAssociationsForEntities(entities.Where(e => e.Id.HasValue).Select(e => e.Id!.Value));
            // Associations are marked before the entities, and both are persisted by the same
            // later SaveChanges. EF Core orders those deletes so dependent associations go before
            // the entities they reference.
            AudioEntity.RemoveRange(entities);
        }

        /// <summary>
        /// Configures the Scheduler tables: participants and their sites, events
        /// with their party lines, participants, sites, cores, changes, feeds and
        /// receives, and site resource/group bindings.
        /// </summary>
        /// <param name="modelBuilder">Model builder.</param>
        private static void ConfigureScheduler(ModelBuilder modelBuilder)
        {
            // This index is not unique, so several participants can carry the same IsLocal value;
            // it speeds up lookups by that flag.
            modelBuilder.Entity<SchedulerParticipantModel>()
                .HasIndex(x => x.IsLocal);

            // Sites belong to a participant and are deleted with it.
            modelBuilder.Entity<SchedulerSiteModel>()
                .HasOne(x => x.Participant)
                .WithMany(p => p.Sites)
                .HasForeignKey(x => x.SchedulerParticipantModelId)
                .OnDelete(DeleteBehavior.Cascade);
            // An instance used by a Scheduler site cannot be deleted until that site is removed or
            // repointed, even though most other tables cascade from the instance.
            modelBuilder.Entity<SchedulerSiteModel>()
                .HasOne(x => x.AtherInstance)
                .WithMany()
                .HasForeignKey(x => x.AtherInstanceModelId)
                .OnDelete(DeleteBehavior.Restrict);

            // Each event GUID identifies exactly one event row; inserting a second event with the
            // same GUID fails.
            modelBuilder.Entity<SchedulerEventModel>()
                .HasIndex(x => x.EventGuid)
                .IsUnique();
            // A participant that originated events cannot be deleted while those events exist.
            modelBuilder.Entity<SchedulerEventModel>()
                .HasOne(x => x.OriginParticipant)
                .WithMany()
                .HasForeignKey(x => x.OriginSchedulerParticipantModelId)
                .OnDelete(DeleteBehavior.Restrict);
            // This index is not unique. It orders events by start and end in Unix milliseconds to
            // support time-window queries.
            modelBuilder.Entity<SchedulerEventModel>()
                .HasIndex(x => new { x.StartUtcMs, x.EndUtcMs });

            // Party line entries live and die with their event.
            modelBuilder.Entity<SchedulerEventPartyLineModel>()
                .HasOne(x => x.Event)
                .WithMany(e => e.PartyLines)
                .HasForeignKey(x => x.SchedulerEventModelId)
                .OnDelete(DeleteBehavior.Cascade);
            // A party line key appears at most once per event.
            modelBuilder.Entity<SchedulerEventPartyLineModel>()
                .HasIndex(x => new { x.SchedulerEventModelId, x.PartyLineKey })
                .IsUnique();

            // Event participant rows cascade with the event.
            modelBuilder.Entity<SchedulerEventParticipantModel>()
                .HasOne(x => x.Event)
                .WithMany(e => e.Participants)
                .HasForeignKey(x => x.SchedulerEventModelId)
                .OnDelete(DeleteBehavior.Cascade);
            // The participant itself cannot be deleted while any event still lists it.
            modelBuilder.Entity<SchedulerEventParticipantModel>()
                .HasOne(x => x.Participant)
                .WithMany()
                .HasForeignKey(x => x.SchedulerParticipantModelId)
                .OnDelete(DeleteBehavior.Restrict);
            // A participant joins a given event at most once.
            modelBuilder.Entity<SchedulerEventParticipantModel>()
                .HasIndex(x => new { x.SchedulerEventModelId, x.SchedulerParticipantModelId })
                .IsUnique();

            // Event site rows cascade with the event.
            modelBuilder.Entity<SchedulerEventSiteModel>()
                .HasOne(x => x.Event)
                .WithMany(e => e.Sites)
                .HasForeignKey(x => x.SchedulerEventModelId)
                .OnDelete(DeleteBehavior.Cascade);
            // The site cannot be deleted while an event still references it through this row.
            modelBuilder.Entity<SchedulerEventSiteModel>()
                .HasOne(x => x.Site)
                .WithMany()
                .HasForeignKey(x => x.SchedulerSiteModelId)
                .OnDelete(DeleteBehavior.Restrict);
            // A site appears at most once per event.
            modelBuilder.Entity<SchedulerEventSiteModel>()
                .HasIndex(x => new { x.SchedulerEventModelId, x.SchedulerSiteModelId })
                .IsUnique();

            // Cores cascade with their event.
            modelBuilder.Entity<SchedulerEventCoreModel>()
                .HasOne(x => x.Event)
                .WithMany(e => e.Cores)
                .HasForeignKey(x => x.SchedulerEventModelId)
                .OnDelete(DeleteBehavior.Cascade);
            // Deleting an event participant row on its own is blocked while cores point at it;
            // deleting the whole event removes both through their event cascades.
            modelBuilder.Entity<SchedulerEventCoreModel>()
                .HasOne(x => x.EventParticipant)
                .WithMany(p => p.Cores)
                .HasForeignKey(x => x.SchedulerEventParticipantModelId)
                .OnDelete(DeleteBehavior.Restrict);
            // A site referenced by an event core cannot be deleted.
            modelBuilder.Entity<SchedulerEventCoreModel>()
                .HasOne(x => x.Site)
                .WithMany()
                .HasForeignKey(x => x.SchedulerSiteModelId)
                .OnDelete(DeleteBehavior.Restrict);
            // This is a second restrict from the Scheduler onto instances, next to the site one,
            // so an instance in use by an event core cannot be deleted.
            modelBuilder.Entity<SchedulerEventCoreModel>()
                .HasOne(x => x.AtherInstance)
                .WithMany()
                .HasForeignKey(x => x.AtherInstanceModelId)
                .OnDelete(DeleteBehavior.Restrict);
            // Within one event, each core has its own peer key.
            modelBuilder.Entity<SchedulerEventCoreModel>()
                .HasIndex(x => new { x.SchedulerEventModelId, x.PeerKey })
                .IsUnique();
            // Each core also has its own peer index within the event, so two cores of the same
            // event cannot both use index 0.
            modelBuilder.Entity<SchedulerEventCoreModel>()
                .HasIndex(x => new { x.SchedulerEventModelId, x.PeerIndex })
                .IsUnique();
            // This index is not unique; it supports finding the event cores that run on a given
            // instance.
            modelBuilder.Entity<SchedulerEventCoreModel>()
                .HasIndex(x => x.AtherInstanceModelId);

            // The change log for an event is deleted along with the event.
            modelBuilder.Entity<SchedulerEventChangeModel>()
                .HasOne(x => x.Event)
                .WithMany(e => e.Changes)
                .HasForeignKey(x => x.SchedulerEventModelId)
                .OnDelete(DeleteBehavior.Cascade);

            // When the linked instance-network configuration is deleted, the site survives and its
            // link column is set to null, which requires that column to be nullable.
            modelBuilder.Entity<SchedulerSiteModel>()
                .HasOne(x => x.AudioNetworkConfiguration)
                .WithMany()
                .HasForeignKey(x => x.AtherInstanceAudioNetworkConfigurationModelId)
                .OnDelete(DeleteBehavior.SetNull);

            // Resources are owned by their site and removed with it.
            modelBuilder.Entity<SchedulerSiteResourceModel>()
                .HasOne(x => x.Site)
                .WithMany(s => s.Resources)
                .HasForeignKey(x => x.SchedulerSiteModelId)
                .OnDelete(DeleteBehavior.Cascade);
            // A site exposes a given entity type, session id and channel index combination once;
            // the same session and channel may appear under different entity types.
            modelBuilder.Entity<SchedulerSiteResourceModel>()
                .HasIndex(x => new { x.SchedulerSiteModelId, x.EntityType, x.SessionId, x.ChannelIndex })
                .IsUnique();

            // Resource bindings cascade with their event core.
            modelBuilder.Entity<SchedulerEventResourceBindingModel>()
                .HasOne(x => x.Core)
                .WithMany(c => c.ResourceBindings)
                .HasForeignKey(x => x.SchedulerEventCoreModelId)
                .OnDelete(DeleteBehavior.Cascade);
            // A resource cannot be deleted while an event core binding uses it.
            modelBuilder.Entity<SchedulerEventResourceBindingModel>()
                .HasOne(x => x.Resource)
                .WithMany()
                .HasForeignKey(x => x.SchedulerSiteResourceModelId)
                .OnDelete(DeleteBehavior.Restrict);
            // A core binds a resource to a given party line key once; the same resource may be
            // bound under several party line keys.
            modelBuilder.Entity<SchedulerEventResourceBindingModel>()
                .HasIndex(x => new { x.SchedulerEventCoreModelId, x.PartyLineKey, x.SchedulerSiteResourceModelId })
                .IsUnique();

            // Role assignments for event party lines cascade with the event.
            modelBuilder.Entity<SchedulerEventPartyLineRoleModel>()
                .HasOne(x => x.Event)
                .WithMany()
                .HasForeignKey(x => x.SchedulerEventModelId)
                .OnDelete(DeleteBehavior.Cascade);
            // They also cascade with the web panel role, so deleting a role clears its Scheduler
            // assignments.
            modelBuilder.Entity<SchedulerEventPartyLineRoleModel>()
                .HasOne(x => x.Role)
                .WithMany()
                .HasForeignKey(x => x.WebPanelRoleModelId)
                .OnDelete(DeleteBehavior.Cascade);
            // A role is assigned to a given event party line key at most once.
            modelBuilder.Entity<SchedulerEventPartyLineRoleModel>()
                .HasIndex(x => new { x.SchedulerEventModelId, x.PartyLineKey, x.WebPanelRoleModelId })
                .IsUnique();

            // Groups belong to a site and are deleted with it.
            modelBuilder.Entity<SchedulerGroupModel>()
                .HasOne(x => x.Site)
                .WithMany(s => s.Groups)
                .HasForeignKey(x => x.SchedulerSiteModelId)
                .OnDelete(DeleteBehavior.Cascade);

            // Group memberships are removed with their group.
            modelBuilder.Entity<SchedulerGroupResourceModel>()
                .HasOne(x => x.Group)
                .WithMany(g => g.Resources)
                .HasForeignKey(x => x.SchedulerGroupModelId)
                .OnDelete(DeleteBehavior.Cascade);
            // A resource that is a member of a group cannot be deleted until the membership is
            // removed.
            modelBuilder.Entity<SchedulerGroupResourceModel>()
                .HasOne(x => x.Resource)
                .WithMany()
                .HasForeignKey(x => x.SchedulerSiteResourceModelId)
                .OnDelete(DeleteBehavior.Restrict);
            // A resource joins a given group at most once.
            modelBuilder.Entity<SchedulerGroupResourceModel>()
                .HasIndex(x => new { x.SchedulerGroupModelId, x.SchedulerSiteResourceModelId })
                .IsUnique();

            // Feeds cascade with their event.
            modelBuilder.Entity<SchedulerEventFeedModel>()
                .HasOne(x => x.Event)
                .WithMany(e => e.Feeds)
                .HasForeignKey(x => x.SchedulerEventModelId)
                .OnDelete(DeleteBehavior.Cascade);
            // A participant that publishes a feed cannot be deleted while the feed exists.
            modelBuilder.Entity<SchedulerEventFeedModel>()
                .HasOne(x => x.Publisher)
                .WithMany()
                .HasForeignKey(x => x.PublisherSchedulerParticipantModelId)
                .OnDelete(DeleteBehavior.Restrict);
            // The feed's site, group and resource references below are all restricted, so any of
            // them in use by a feed blocks its deletion.
            modelBuilder.Entity<SchedulerEventFeedModel>()
                .HasOne(x => x.Site)
                .WithMany()
                .HasForeignKey(x => x.SchedulerSiteModelId)
                .OnDelete(DeleteBehavior.Restrict);
            // Group reference for the feed, under the same restrict rule.
            modelBuilder.Entity<SchedulerEventFeedModel>()
                .HasOne(x => x.Group)
                .WithMany()
                .HasForeignKey(x => x.SchedulerGroupModelId)
                .OnDelete(DeleteBehavior.Restrict);
            // Resource reference for the feed, under the same restrict rule.
            modelBuilder.Entity<SchedulerEventFeedModel>()
                .HasOne(x => x.Resource)
                .WithMany()
                .HasForeignKey(x => x.SchedulerSiteResourceModelId)
                .OnDelete(DeleteBehavior.Restrict);
            // FeedKey is unique within an event, which is what lets receives name a feed by key.
            modelBuilder.Entity<SchedulerEventFeedModel>()
                .HasIndex(x => new { x.SchedulerEventModelId, x.FeedKey })
                .IsUnique();

            // Receives cascade with their event.
            modelBuilder.Entity<SchedulerEventReceiveModel>()
                .HasOne(x => x.Event)
                .WithMany(e => e.Receives)
                .HasForeignKey(x => x.SchedulerEventModelId)
                .OnDelete(DeleteBehavior.Cascade);
            // A group used as a receive target cannot be deleted.
            modelBuilder.Entity<SchedulerEventReceiveModel>()
                .HasOne(x => x.Group)
                .WithMany()
                .HasForeignKey(x => x.SchedulerGroupModelId)
                .OnDelete(DeleteBehavior.Restrict);
            // A resource used as a receive target cannot be deleted.
            modelBuilder.Entity<SchedulerEventReceiveModel>()
                .HasOne(x => x.Resource)
                .WithMany()
                .HasForeignKey(x => x.SchedulerSiteResourceModelId)
                .OnDelete(DeleteBehavior.Restrict);
            // One feed key can route to many resources in an event, but to each resource only
            // once.
            modelBuilder.Entity<SchedulerEventReceiveModel>()
                .HasIndex(x => new { x.SchedulerEventModelId, x.FeedKey, x.SchedulerSiteResourceModelId })
                .IsUnique();
        }
    }
}
