/*
 * Builds the Entity Framework Core model for AppDbContext: database-side defaults for numeric
 * settings, conversion of secret-bearing columns through SecretColumns.Converter, foreign keys
 * with explicit delete behaviour, unique and lookup indexes, and Unix-millisecond storage for
 * MasterLicense timestamps. All configuration goes onto one ModelBuilder in a single pass. Calls
 * to ConfigureScheduler, ConfigurePartitions, ConfigureIdentity and ConfigurePartitionScope are
 * placed among the fluent calls, and where two calls set the same facet, the later one wins. Child
 * rows such as destinations, members and role links cascade from their parent. Several references
 * to configurations, license profiles, clusters and audio entities use Restrict or NoAction, so
 * the database refuses to delete a referenced row while it is in use.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Pomelo.EntityFrameworkCore.MySql.Infrastructure;
using ValbeLia.Models;

namespace ValbeLia
{
    public partial class AppDbContext : DbContext
    {
        /// <summary>
        /// EF Core builds the model from this method once per context type and caches it. Defaults,
        /// conversions, indexes and delete rules set here shape the schema, so changes to them
        /// reach an existing database only through a migration.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Runs before any fluent call, so every setting below is applied after whatever the
            // base implementation adds and takes precedence over it.
            base.OnModelCreating(modelBuilder);

            // SQL NOT NULL should not handle default values from C#
            // https://github.com/dotnet/efcore/issues/27136#issuecomment-1079020574
            modelBuilder.Entity<AtherInstanceModel>().Property(x => x.NmosPort).HasDefaultValue(50054);
            modelBuilder.Entity<AtherInstanceModel>().Property(x => x.NmosEventsPort).HasDefaultValue(50055);
            modelBuilder.Entity<AtherInstanceModel>().Property(x => x.NmosControllerFacadePort).HasDefaultValue(5001);
            // The start and end defaults form an inclusive span of 2000 ports: 43999 - 42000 + 1 =
            // 2000. A row that overrides only one of the two columns still takes the other from
            // here.
            modelBuilder.Entity<AtherInstanceModel>().Property(x => x.SchedulerPortRangeStart).HasDefaultValue(42000);
            modelBuilder.Entity<AtherInstanceModel>().Property(x => x.SchedulerPortRangeEnd).HasDefaultValue(43999);
            // Called between the port defaults and the timing defaults on the same builder. Any
            // setting it makes for a property also configured further down is overridden by the
            // later call.
            ConfigureScheduler(modelBuilder);
            modelBuilder.Entity<AtherInstanceModel>().Property(x => x.PlayoutDelayMs).HasDefaultValue(18);
            modelBuilder.Entity<AtherInstanceModel>().Property(x => x.ForwardingLeadMs).HasDefaultValue(18);
            modelBuilder.Entity<AtherInstanceModel>().Property(x => x.ResyncThresholdMs).HasDefaultValue(20);
            modelBuilder.Entity<AtherInstanceModel>().Property(x => x.EarlyWindowMs).HasDefaultValue(40);
            // DSCP is a 6-bit field, so valid values run from 0 to 63. The same audio (46) and
            // video (34) defaults are set on both AtherInstanceModel and
            // CoreInstanceDefaultsModel, so the two tables start with matching values.
            modelBuilder.Entity<AtherInstanceModel>().Property(x => x.AudioDscp).HasDefaultValue(46);
            modelBuilder.Entity<CoreInstanceDefaultsModel>().Property(x => x.AudioDscp).HasDefaultValue(46);
            modelBuilder.Entity<AtherInstanceModel>().Property(x => x.VideoDscp).HasDefaultValue(34);
            modelBuilder.Entity<CoreInstanceDefaultsModel>().Property(x => x.VideoDscp).HasDefaultValue(34);
            // 90 days equals 7,776,000,000 milliseconds, in the Unix-ms units that the timestamp
            // columns in this model use.
            modelBuilder.Entity<SystemConfiguration>().Property(x => x.SystemEventRetentionDays).HasDefaultValue(90);

            // Every secret-bearing entity property is routed through SecretColumns.Converter.
            modelBuilder.Entity<AtherInstanceModel>().Property(x => x.NmosAuthSecret).HasConversion(SecretColumns.Converter);
            modelBuilder.Entity<AtherInstanceModel>().Property(x => x.GrpcApiKey).HasConversion(SecretColumns.Converter);
            modelBuilder.Entity<CertificateAuthorityModel>().Property(x => x.PrivateKeyPem).HasConversion(SecretColumns.Converter);
            modelBuilder.Entity<GrpcCredentialModel>().Property(x => x.PrivateKeyPem).HasConversion(SecretColumns.Converter);
            modelBuilder.Entity<GrpcCredentialAccessModel>().Property(x => x.ApiKey).HasConversion(SecretColumns.Converter);
            modelBuilder.Entity<AcmeAccountModel>().Property(x => x.AccountKeyPem).HasConversion(SecretColumns.Converter);
            modelBuilder.Entity<NotificationChannelModel>().Property(x => x.Secret).HasConversion(SecretColumns.Converter);
            modelBuilder.Entity<AdminIdentityModel>().Property(x => x.LicenseSigningKeyPem).HasConversion(SecretColumns.Converter);
            modelBuilder.Entity<AdminIdentityModel>().Property(x => x.PreviousLicenseSigningKeyPem).HasConversion(SecretColumns.Converter);
            // The whole JSON document in each of these columns is converted as one value. Database
            // JSON functions or LIKE searches on these columns therefore see the converted text,
            // not JSON.
            modelBuilder.Entity<InboundStreamModel>().Property(x => x.SrtSettingsJson).HasConversion(SecretColumns.Converter);
            modelBuilder.Entity<InboundStreamModel>().Property(x => x.SecurityJson).HasConversion(SecretColumns.Converter);

            // Redundant-source mirror FK; deleting the primary takes no database action on the mirror.
            modelBuilder.Entity<InboundStreamModel>()
                .HasOne<InboundStreamModel>()
                .WithMany()
                .HasForeignKey(x => x.RedundantOfInboundStreamId)
                .IsRequired(false)
                .OnDelete(DeleteBehavior.NoAction);

            // Outbound, duplex, packet-forwarding, routing, video and direct-out columns follow
            // the same rule as the stream columns above. Duplex streams convert the receive and
            // send sides separately.
            modelBuilder.Entity<OutboundStreamDestinationAddressModel>().Property(x => x.SrtSettingsJson).HasConversion(SecretColumns.Converter);
            modelBuilder.Entity<OutboundStreamDestinationAddressModel>().Property(x => x.SecurityJson).HasConversion(SecretColumns.Converter);
            modelBuilder.Entity<DuplexStreamModel>().Property(x => x.ReceiveSrtSettingsJson).HasConversion(SecretColumns.Converter);
            modelBuilder.Entity<DuplexStreamModel>().Property(x => x.SendSrtSettingsJson).HasConversion(SecretColumns.Converter);
            modelBuilder.Entity<DuplexStreamModel>().Property(x => x.ReceiveSecurityJson).HasConversion(SecretColumns.Converter);
            modelBuilder.Entity<DuplexStreamModel>().Property(x => x.SendSecurityJson).HasConversion(SecretColumns.Converter);
            modelBuilder.Entity<PacketForwardingStreamModel>().Property(x => x.SrtSettingsJson).HasConversion(SecretColumns.Converter);
            modelBuilder.Entity<PacketForwardingStreamModel>().Property(x => x.SecurityJson).HasConversion(SecretColumns.Converter);
            modelBuilder.Entity<PacketForwardingDestinationAddressModel>().Property(x => x.SrtSettingsJson).HasConversion(SecretColumns.Converter);
            modelBuilder.Entity<PacketForwardingDestinationAddressModel>().Property(x => x.SecurityJson).HasConversion(SecretColumns.Converter);
            modelBuilder.Entity<StreamRoutingIncomingStreamModel>().Property(x => x.SecurityJson).HasConversion(SecretColumns.Converter);
            modelBuilder.Entity<StreamRoutingDestinationAddressModel>().Property(x => x.SecurityJson).HasConversion(SecretColumns.Converter);
            modelBuilder.Entity<VideoInboundStreamModel>().Property(x => x.SrtSettingsJson).HasConversion(SecretColumns.Converter);
            modelBuilder.Entity<VideoInboundStreamModel>().Property(x => x.SecurityJson).HasConversion(SecretColumns.Converter);
            modelBuilder.Entity<VideoOutboundDestinationModel>().Property(x => x.SrtSettingsJson).HasConversion(SecretColumns.Converter);
            modelBuilder.Entity<VideoOutboundDestinationModel>().Property(x => x.SecurityJson).HasConversion(SecretColumns.Converter);
            modelBuilder.Entity<VideoFileDestinationModel>().Property(x => x.SrtSettingsJson).HasConversion(SecretColumns.Converter);
            modelBuilder.Entity<VideoFileDestinationModel>().Property(x => x.SecurityJson).HasConversion(SecretColumns.Converter);
            modelBuilder.Entity<InputDeviceAudioStreamModel>().Property(x => x.DirectOutDestinationsJson).HasConversion(SecretColumns.Converter);
            modelBuilder.Entity<AdminIdentityModel>().Property(x => x.PanelAuthKeyPem).HasConversion(SecretColumns.Converter);
            modelBuilder.Entity<TurnServerSettingsModel>().Property(x => x.AuthSecret).HasConversion(SecretColumns.Converter);
            modelBuilder.Entity<PanelUserModel>().Property(x => x.ResetCode).HasConversion(SecretColumns.Converter);

            // PanelAuth core secret cache.
            modelBuilder.Entity<PanelAuthCoreSecretModel>().Property(x => x.Secret).HasConversion(SecretColumns.Converter);

            // Deleting a notification channel removes all of its recipients in the same database
            // delete.
            modelBuilder.Entity<NotificationRecipientModel>()
                .HasOne(x => x.Channel)
                .WithMany(x => x.Recipients)
                .HasForeignKey(x => x.NotificationChannelModelId)
                .OnDelete(DeleteBehavior.Cascade);

            // Non-unique index so that deliveries can be filtered or ordered by time without a
            // full table scan.
            modelBuilder.Entity<NotificationDeliveryModel>()
                .HasIndex(x => x.TimestampUnixMs);

            // Cascades from the cluster, so removing a cluster removes its license pool.
            modelBuilder.Entity<LicensePoolModel>()
                .HasOne(x => x.Cluster)
                .WithMany()
                .HasForeignKey(x => x.IntrameshClusterModelId)
                .OnDelete(DeleteBehavior.Cascade);
            // The unique index on the foreign key turns the WithMany mapping into at most one pool
            // per cluster. A second pool for the same cluster fails on insert with a
            // unique-constraint error, which EF raises as a DbUpdateException.
            modelBuilder.Entity<LicensePoolModel>().HasIndex(x => x.IntrameshClusterModelId).IsUnique();

            // Same shape as the license pool: cascade from the cluster, and at most one autoscale
            // policy per cluster through the unique index below.
            modelBuilder.Entity<AutoscalePolicyModel>()
                .HasOne(x => x.Cluster)
                .WithMany()
                .HasForeignKey(x => x.IntrameshClusterModelId)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<AutoscalePolicyModel>().HasIndex(x => x.IntrameshClusterModelId).IsUnique();

            // Composite, non-unique index. It serves queries that filter on a cluster and order by
            // StartedAt. Because the cluster is the leading column, it also serves lookups by
            // cluster alone.
            modelBuilder.Entity<ScaleOperationModel>()
                .HasIndex(x => new { x.IntrameshClusterModelId, x.StartedAt });

            // At most one web panel per instance, enforced by the unique index below. Deleting the
            // instance removes it.
            modelBuilder.Entity<InstanceWebPanelModel>()
                .HasOne<AtherInstanceModel>()
                .WithMany()
                .HasForeignKey(x => x.AtherInstanceModelId)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<InstanceWebPanelModel>().HasIndex(x => x.AtherInstanceModelId).IsUnique();

            // Entities tied to an instance's audio-network configuration link cascade from that
            // link. SessionId is unique only within one link and one table. For example, two
            // duplex rows with link 7 and SessionId 3 conflict, while link 8 with SessionId 3, or
            // a video inbound row with link 7 and SessionId 3, is accepted.
            modelBuilder.Entity<DuplexStreamModel>()
                .HasOne<AtherInstanceAudioNetworkConfigurationModel>()
                .WithMany()
                .HasForeignKey(x => x.AtherInstanceAudioNetworkConfigurationModelId)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<DuplexStreamModel>()
                .HasIndex(x => new { x.AtherInstanceAudioNetworkConfigurationModelId, x.SessionId })
                .IsUnique();

            // Video inbound streams use the same rule as duplex streams: cascade from the link,
            // with a SessionId unique per link.
            modelBuilder.Entity<VideoInboundStreamModel>()
                .HasOne<AtherInstanceAudioNetworkConfigurationModel>()
                .WithMany()
                .HasForeignKey(x => x.AtherInstanceAudioNetworkConfigurationModelId)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<VideoInboundStreamModel>()
                .HasIndex(x => new { x.AtherInstanceAudioNetworkConfigurationModelId, x.SessionId })
                .IsUnique();

            // Deleting the link removes the outbound stream, and the cascade below then removes
            // the stream's destination rows.
            modelBuilder.Entity<VideoOutboundStreamModel>()
                .HasOne<AtherInstanceAudioNetworkConfigurationModel>()
                .WithMany()
                .HasForeignKey(x => x.AtherInstanceAudioNetworkConfigurationModelId)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<VideoOutboundStreamModel>()
                .HasIndex(x => new { x.AtherInstanceAudioNetworkConfigurationModelId, x.SessionId })
                .IsUnique();
            modelBuilder.Entity<VideoOutboundDestinationModel>()
                .HasOne(x => x.VideoOutboundStream)
                .WithMany(x => x.DestinationAddresses)
                .HasForeignKey(x => x.VideoOutboundStreamModelId)
                .OnDelete(DeleteBehavior.Cascade);

            // Video files follow the same link cascade and per-link SessionId uniqueness. Their
            // destinations cascade from the file through VideoFileModelId.
            modelBuilder.Entity<VideoFileModel>()
                .HasOne<AtherInstanceAudioNetworkConfigurationModel>()
                .WithMany()
                .HasForeignKey(x => x.AtherInstanceAudioNetworkConfigurationModelId)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<VideoFileModel>()
                .HasIndex(x => new { x.AtherInstanceAudioNetworkConfigurationModelId, x.SessionId })
                .IsUnique();
            modelBuilder.Entity<VideoFileDestinationModel>()
                .HasOne(x => x.VideoFile)
                .WithMany(x => x.DestinationAddresses)
                .HasForeignKey(x => x.VideoFileModelId)
                .OnDelete(DeleteBehavior.Cascade);

            // Recordings and webcams repeat the link cascade and the unique pair of link and
            // SessionId.
            modelBuilder.Entity<VideoRecordingModel>()
                .HasOne<AtherInstanceAudioNetworkConfigurationModel>()
                .WithMany()
                .HasForeignKey(x => x.AtherInstanceAudioNetworkConfigurationModelId)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<VideoRecordingModel>()
                .HasIndex(x => new { x.AtherInstanceAudioNetworkConfigurationModelId, x.SessionId })
                .IsUnique();

            modelBuilder.Entity<WebcamModel>()
                .HasOne<AtherInstanceAudioNetworkConfigurationModel>()
                .WithMany()
                .HasForeignKey(x => x.AtherInstanceAudioNetworkConfigurationModelId)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<WebcamModel>()
                .HasIndex(x => new { x.AtherInstanceAudioNetworkConfigurationModelId, x.SessionId })
                .IsUnique();

            // Deleting an audio-network configuration removes its intramesh clusters. The cascade
            // then continues to any rows that cascade from those clusters, such as members,
            // license pools and autoscale policies.
            modelBuilder.Entity<IntrameshClusterModel>()
                .HasOne<AudioNetworkConfigurationModel>()
                .WithMany()
                .HasForeignKey(x => x.AudioNetworkConfigurationModelId)
                .OnDelete(DeleteBehavior.Cascade);

            // A member row is removed when either its cluster or its instance is deleted. The
            // unique pair lets an instance join several clusters, but only once per cluster.
            modelBuilder.Entity<IntrameshClusterMemberModel>()
                .HasOne(x => x.Cluster)
                .WithMany(c => c.Members)
                .HasForeignKey(x => x.IntrameshClusterModelId)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<IntrameshClusterMemberModel>()
                .HasOne<AtherInstanceModel>()
                .WithMany()
                .HasForeignKey(x => x.AtherInstanceModelId)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<IntrameshClusterMemberModel>()
                .HasIndex(x => new { x.IntrameshClusterModelId, x.AtherInstanceModelId })
                .IsUnique();

            // Optional: a null RedundancyClusterModelId means the member belongs to no redundancy
            // cluster. Restrict makes the database refuse to delete a redundancy cluster that
            // members still reference, so those members must be cleared first.
            modelBuilder.Entity<IntrameshClusterMemberModel>()
                .HasOne<RedundancyClusterModel>()
                .WithMany()
                .HasForeignKey(x => x.RedundancyClusterModelId)
                .IsRequired(false)
                .OnDelete(DeleteBehavior.Restrict);

            // Redundancy clusters cascade from their configuration. The non-unique index supports
            // listing them by configuration.
            modelBuilder.Entity<RedundancyClusterModel>()
                .HasOne<AudioNetworkConfigurationModel>()
                .WithMany()
                .HasForeignKey(x => x.AudioNetworkConfigurationModelId)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<RedundancyClusterModel>()
                .HasIndex(x => x.AudioNetworkConfigurationModelId);

            // Allocations cascade from both the license profile and the instance. The unique pair
            // allows at most one allocation of a given profile to a given instance.
            modelBuilder.Entity<LicenseProfileAllocationModel>()
                .HasOne(x => x.LicenseProfile)
                .WithMany(p => p.Allocations)
                .HasForeignKey(x => x.LicenseProfileModelId)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<LicenseProfileAllocationModel>()
                .HasOne<AtherInstanceModel>()
                .WithMany()
                .HasForeignKey(x => x.AtherInstanceModelId)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<LicenseProfileAllocationModel>()
                .HasIndex(x => new { x.LicenseProfileModelId, x.AtherInstanceModelId })
                .IsUnique();

            // Restrict means a license profile cannot be deleted while any configuration
            // references it. Its allocations are removed by cascade only once the delete is
            // allowed.
            modelBuilder.Entity<AudioNetworkConfigurationModel>()
                .HasOne<LicenseProfileModel>()
                .WithMany()
                .HasForeignKey(x => x.LicenseProfileModelId)
                .OnDelete(DeleteBehavior.Restrict);

            // These three calls run after the relationships above and before the rest. Any facet
            // they set that a later call also sets for the same property ends up with the later
            // value.
            ConfigurePartitions(modelBuilder);
            ConfigureIdentity(modelBuilder);
            ConfigurePartitionScope(modelBuilder);

            // The unique index allows at most one ACME account per distinct Staging value.
            modelBuilder.Entity<AcmeAccountModel>()
                .HasIndex(x => x.Staging)
                .IsUnique();

            // SetNull clears CertificateAuthorityId on instances when their authority is deleted,
            // which requires that column to be nullable. Credentials below use NoAction instead,
            // so the delete is refused while any gRPC credential still points at the authority.
            modelBuilder.Entity<AtherInstanceModel>()
                .HasOne<CertificateAuthorityModel>()
                .WithMany()
                .HasForeignKey(x => x.CertificateAuthorityId)
                .OnDelete(DeleteBehavior.SetNull);

            modelBuilder.Entity<GrpcCredentialModel>()
                .HasOne<CertificateAuthorityModel>()
                .WithMany()
                .HasForeignKey(x => x.CertificateAuthorityId)
                .OnDelete(DeleteBehavior.NoAction);
            // Non-unique lookup by owner. The same owner kind and name may hold several
            // credentials.
            modelBuilder.Entity<GrpcCredentialModel>()
                .HasIndex(x => new { x.OwnerKind, x.OwnerName });

            // An access row grants one credential to one instance. It disappears when either side
            // is deleted, and the unique pair prevents duplicate grants.
            modelBuilder.Entity<GrpcCredentialAccessModel>()
                .HasOne<GrpcCredentialModel>()
                .WithMany()
                .HasForeignKey(x => x.GrpcCredentialModelId)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<GrpcCredentialAccessModel>()
                .HasOne<AtherInstanceModel>()
                .WithMany()
                .HasForeignKey(x => x.AtherInstanceModelId)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<GrpcCredentialAccessModel>()
                .HasIndex(x => new { x.GrpcCredentialModelId, x.AtherInstanceModelId })
                .IsUnique();

            // System events cascade from their instance, so deleting an instance drops its event
            // history.
            modelBuilder.Entity<SystemEventModel>()
                .HasOne<AtherInstanceModel>()
                .WithMany()
                .HasForeignKey(x => x.AtherInstanceModelId)
                .OnDelete(DeleteBehavior.Cascade);
            // Per-instance, time-ordered queries use this index. The one on BootId and Sequence is
            // not unique, so the database does not reject a repeated sequence number within a
            // boot.
            modelBuilder.Entity<SystemEventModel>()
                .HasIndex(x => new { x.AtherInstanceModelId, x.TimestampUnixMs });
            modelBuilder.Entity<SystemEventModel>()
                .HasIndex(x => new { x.AtherInstanceModelId, x.BootId, x.Sequence });
            // Serves filters on time across all instances, where the instance-led composite index
            // above cannot be used.
            modelBuilder.Entity<SystemEventModel>()
                .HasIndex(x => x.TimestampUnixMs);

            // Join entity between instances and audio-network configurations. No delete behaviour
            // is given for this relationship or the ones that follow up to the party lines, so
            // EF's convention applies: cascade when the foreign key is required, ClientSetNull
            // when it is optional.
            modelBuilder.Entity<AtherInstanceAudioNetworkConfigurationModel>()
                .HasOne(x => x.AtherInstance)
                .WithMany(x => x.AudioNetworkConfigurations)
                .HasForeignKey(x => x.AtherInstanceModelId);

            modelBuilder.Entity<AtherInstanceAudioNetworkConfigurationModel>()
                .HasOne(x => x.AudioNetworkConfiguration)
                .WithMany(x => x.AtherInstances)
                .HasForeignKey(x => x.AudioNetworkConfigurationModelId);

            // Routing destinations, forwarding destinations, network interfaces and audio devices
            // are mapped with navigations on both sides. This lets EF fill the parent's collection
            // when these rows are loaded.
            modelBuilder.Entity<StreamRoutingDestinationAddressModel>()
                .HasOne(x => x.OutgoingStream)
                .WithMany(x => x.DestinationAddresses)
                .HasForeignKey(x => x.StreamRoutingOutgoingStreamModelId);

            modelBuilder.Entity<PacketForwardingDestinationAddressModel>()
                .HasOne(x => x.PacketForwardingStream)
                .WithMany(x => x.DestinationAddresses)
                .HasForeignKey(x => x.PacketForwardingStreamModelId);

            modelBuilder.Entity<AtherInstanceNetworkInterfaceModel>()
                .HasOne(x => x.AtherInstance)
                .WithMany(x => x.NetworkInterfaces)
                .HasForeignKey(x => x.AtherInstanceModelId);

            modelBuilder.Entity<AtherInstanceInputAudioDeviceModel>()
                .HasOne(x => x.AtherInstance)
                .WithMany(x => x.InputAudioDevices)
                .HasForeignKey(x => x.AtherInstanceModelId);

            modelBuilder.Entity<AtherInstanceOutputAudioDeviceModel>()
                .HasOne(x => x.AtherInstance)
                .WithMany(x => x.OutputAudioDevices)
                .HasForeignKey(x => x.AtherInstanceModelId);

            // PartyLineModel: unique UUID per party-line, cluster FK uses Restrict.
            modelBuilder.Entity<PartyLineModel>()
                .HasOne<IntrameshClusterModel>()
                .WithMany()
                .HasForeignKey(x => x.IntrameshClusterModelId)
                .OnDelete(DeleteBehavior.Restrict);
            modelBuilder.Entity<PartyLineModel>()
                .HasIndex(x => x.Uuid)
                .IsUnique();

            // PartyLineChannelAssociationModel: cascade from PartyLine; Restrict on audio entities.
            modelBuilder.Entity<PartyLineChannelAssociationModel>()
                .HasOne(x => x.PartyLine)
                .WithMany()
                .HasForeignKey(x => x.PartyLineModelId)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<PartyLineChannelAssociationModel>()
                .HasOne(x => x.TalkAudioEntity)
                .WithMany()
                .HasForeignKey(x => x.TalkAudioEntityModelId)
                .OnDelete(DeleteBehavior.Restrict);
            modelBuilder.Entity<PartyLineChannelAssociationModel>()
                .HasOne(x => x.ListenAudioEntity)
                .WithMany()
                .HasForeignKey(x => x.ListenAudioEntityModelId)
                .OnDelete(DeleteBehavior.Restrict);

            // MasterLicense timestamps are persisted as Unix-ms long.
            System.Linq.Expressions.Expression<Func<DateTimeOffset, long>> dateToLongExpr =
                v => v.ToUnixTimeMilliseconds();
            // FromUnixTimeMilliseconds returns an offset of zero, so the stored long keeps the
            // instant but not the original offset. A value saved at +02:00 reads back as the same
            // moment at +00:00. Ticks below one millisecond are dropped when saving.
            System.Linq.Expressions.Expression<Func<long, DateTimeOffset>> longToDateExpr =
                v => DateTimeOffset.FromUnixTimeMilliseconds(v);
            // The nullable pair maps null to null in both directions and otherwise applies the
            // same millisecond conversion.
            System.Linq.Expressions.Expression<Func<DateTimeOffset?, long?>> nullableDateToLongExpr =
                v => v.HasValue ? v.Value.ToUnixTimeMilliseconds() : (long?)null;
            System.Linq.Expressions.Expression<Func<long?, DateTimeOffset?>> nullableLongToDateExpr =
                v => v.HasValue ? (DateTimeOffset?)DateTimeOffset.FromUnixTimeMilliseconds(v.Value) : null;

            var dateConv = new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<DateTimeOffset, long>(
                dateToLongExpr, longToDateExpr);
            var nullableDateConv = new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<DateTimeOffset?, long?>(
                nullableDateToLongExpr, nullableLongToDateExpr);

            modelBuilder.Entity<MasterLicenseModel>()
                .Property(e => e.CreatedAt)
                .HasConversion<long>(dateConv);
            modelBuilder.Entity<MasterLicenseModel>()
                .Property(e => e.UpdatedAt)
                .HasConversion<long>(dateConv);
            // Only the expiry is nullable. A null expiry is stored as a database NULL, not as a
            // millisecond count.
            modelBuilder.Entity<MasterLicenseModel>()
                .Property(e => e.DATE_TIME_OF_EXPIRY)
                .HasConversion<long?>(nullableDateConv);

            // Usernames are unique across all panel users, so creating or renaming to an existing
            // username fails at the database.
            modelBuilder.Entity<PanelUserModel>()
                .HasIndex(x => x.Username)
                .IsUnique();

            // The configuration link is Restrict, while the panel-user link cascades: deleting a
            // panel user removes its configuration rows, but a configuration with panel users
            // attached cannot be deleted.
            modelBuilder.Entity<ConfigurationPanelUserModel>()
                .HasOne<AudioNetworkConfigurationModel>()
                .WithMany()
                .HasForeignKey(x => x.AudioNetworkConfigurationModelId)
                .OnDelete(DeleteBehavior.Restrict);
            modelBuilder.Entity<ConfigurationPanelUserModel>()
                .HasOne(x => x.PanelUser)
                .WithMany()
                .HasForeignKey(x => x.PanelUserId)
                .OnDelete(DeleteBehavior.Cascade);
            // Both third columns are optional. In MySQL, unique indexes treat NULLs as distinct,
            // so each unique index below constrains only rows where its third column is non-null.
            // For example, two rows of configuration 1 and user 5 with a null link pass the first
            // index and are checked only by the second.
            modelBuilder.Entity<ConfigurationPanelUserModel>()
                .HasOne<AtherInstanceAudioNetworkConfigurationModel>()
                .WithMany()
                .HasForeignKey(x => x.AtherInstanceAudioNetworkConfigurationModelId)
                .IsRequired(false)
                .OnDelete(DeleteBehavior.Restrict);
            modelBuilder.Entity<ConfigurationPanelUserModel>()
                .HasOne<IntrameshClusterModel>()
                .WithMany()
                .HasForeignKey(x => x.IntrameshClusterModelId)
                .IsRequired(false)
                .OnDelete(DeleteBehavior.Restrict);
            modelBuilder.Entity<ConfigurationPanelUserModel>()
                .HasIndex(x => new { x.AudioNetworkConfigurationModelId, x.PanelUserId, x.AtherInstanceAudioNetworkConfigurationModelId })
                .IsUnique();
            modelBuilder.Entity<ConfigurationPanelUserModel>()
                .HasIndex(x => new { x.AudioNetworkConfigurationModelId, x.PanelUserId, x.IntrameshClusterModelId })
                .IsUnique();

            // PanelAuth core secret cache: unique per instance and unique per CoreId.
            modelBuilder.Entity<PanelAuthCoreSecretModel>()
                .HasOne<AtherInstanceModel>()
                .WithMany()
                .HasForeignKey(x => x.AtherInstanceModelId)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<PanelAuthCoreSecretModel>()
                .HasIndex(x => x.AtherInstanceModelId)
                .IsUnique();

            modelBuilder.Entity<PanelAuthCoreSecretModel>()
                .HasIndex(x => x.CoreId)
                .IsUnique();

            // Per-user, per-instance state: removed when either the user or the instance is
            // deleted, and unique per pair.
            modelBuilder.Entity<WebPanelUserCoreStateModel>()
                .HasOne<PanelUserModel>()
                .WithMany()
                .HasForeignKey(x => x.PanelUserId)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<WebPanelUserCoreStateModel>()
                .HasOne<AtherInstanceModel>()
                .WithMany()
                .HasForeignKey(x => x.AtherInstanceModelId)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<WebPanelUserCoreStateModel>()
                .HasIndex(x => new { x.PanelUserId, x.AtherInstanceModelId })
                .IsUnique();

            // A role may be tied to an instance link, which it cascades from, or only to a
            // configuration, which is Restrict. Because MySQL ignores NULL links in the unique
            // index, role names are enforced as unique only among link-bound roles. The
            // configuration-and-name index is for lookups and does not enforce uniqueness.
            modelBuilder.Entity<WebPanelRoleModel>()
                .HasOne<AtherInstanceAudioNetworkConfigurationModel>()
                .WithMany()
                .HasForeignKey(x => x.AtherInstanceAudioNetworkConfigurationModelId)
                .IsRequired(false)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<WebPanelRoleModel>()
                .HasOne<AudioNetworkConfigurationModel>()
                .WithMany()
                .HasForeignKey(x => x.AudioNetworkConfigurationModelId)
                .OnDelete(DeleteBehavior.Restrict);
            modelBuilder.Entity<WebPanelRoleModel>()
                .HasIndex(x => new { x.AtherInstanceAudioNetworkConfigurationModelId, x.Name })
                .IsUnique();
            modelBuilder.Entity<WebPanelRoleModel>()
                .HasIndex(x => new { x.AudioNetworkConfigurationModelId, x.Name });
            // Optional cluster scope. Restrict blocks deleting a cluster that roles still
            // reference.
            modelBuilder.Entity<WebPanelRoleModel>()
                .HasOne<IntrameshClusterModel>()
                .WithMany()
                .HasForeignKey(x => x.IntrameshClusterModelId)
                .IsRequired(false)
                .OnDelete(DeleteBehavior.Restrict);

            // A directory group maps once per role, source and group name, and is removed with its
            // role.
            modelBuilder.Entity<WebPanelDirectoryGroupModel>()
                .HasOne(x => x.WebPanelRole)
                .WithMany()
                .HasForeignKey(x => x.WebPanelRoleId)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<WebPanelDirectoryGroupModel>()
                .HasIndex(x => new { x.WebPanelRoleId, x.Source, x.GroupName })
                .IsUnique();

            // Role assignment join: removed with either the configuration panel user or the role,
            // and each pair is unique.
            modelBuilder.Entity<WebPanelUserRoleModel>()
                .HasOne(x => x.ConfigurationPanelUser)
                .WithMany()
                .HasForeignKey(x => x.ConfigurationPanelUserId)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<WebPanelUserRoleModel>()
                .HasOne(x => x.WebPanelRole)
                .WithMany()
                .HasForeignKey(x => x.WebPanelRoleId)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<WebPanelUserRoleModel>()
                .HasIndex(x => new { x.ConfigurationPanelUserId, x.WebPanelRoleId })
                .IsUnique();

            // Party-line and remote-key party-line grants are separate tables with the same shape.
            // Each cascades from both the role and the party line, and each pair is unique within
            // its table.
            modelBuilder.Entity<WebPanelRolePartyLineModel>()
                .HasOne(x => x.WebPanelRole)
                .WithMany()
                .HasForeignKey(x => x.WebPanelRoleId)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<WebPanelRolePartyLineModel>()
                .HasOne(x => x.PartyLine)
                .WithMany()
                .HasForeignKey(x => x.PartyLineModelId)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<WebPanelRolePartyLineModel>()
                .HasIndex(x => new { x.WebPanelRoleId, x.PartyLineModelId })
                .IsUnique();

            modelBuilder.Entity<WebPanelRoleRmkPartyLineModel>()
                .HasOne(x => x.WebPanelRole)
                .WithMany()
                .HasForeignKey(x => x.WebPanelRoleId)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<WebPanelRoleRmkPartyLineModel>()
                .HasOne(x => x.PartyLine)
                .WithMany()
                .HasForeignKey(x => x.PartyLineModelId)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<WebPanelRoleRmkPartyLineModel>()
                .HasIndex(x => new { x.WebPanelRoleId, x.PartyLineModelId })
                .IsUnique();

            // Remote-key user grants cascade from both the role and the panel user, with one row
            // per pair.
            modelBuilder.Entity<WebPanelRoleRmkUserModel>()
                .HasOne(x => x.WebPanelRole)
                .WithMany()
                .HasForeignKey(x => x.WebPanelRoleId)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<WebPanelRoleRmkUserModel>()
                .HasOne(x => x.PanelUser)
                .WithMany()
                .HasForeignKey(x => x.PanelUserId)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<WebPanelRoleRmkUserModel>()
                .HasIndex(x => new { x.WebPanelRoleId, x.PanelUserId })
                .IsUnique();

            // Pages cascade from their role. The index on role and position is not unique, so two
            // pages of one role may share a position.
            modelBuilder.Entity<WebPanelRolePageModel>()
                .HasOne(x => x.WebPanelRole)
                .WithMany()
                .HasForeignKey(x => x.WebPanelRoleId)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<WebPanelRolePageModel>()
                .HasIndex(x => new { x.WebPanelRoleId, x.Position });

            // Keys cascade from their role directly. The link to their page is NoAction, so a page
            // that still has keys cannot be deleted on its own.
            modelBuilder.Entity<WebPanelRoleKeyModel>()
                .HasOne(x => x.WebPanelRole)
                .WithMany()
                .HasForeignKey(x => x.WebPanelRoleId)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<WebPanelRoleKeyModel>()
                .HasOne(x => x.Page)
                .WithMany()
                .HasForeignKey(x => x.WebPanelRolePageId)
                .OnDelete(DeleteBehavior.NoAction);
            modelBuilder.Entity<WebPanelRoleKeyModel>()
                .HasIndex(x => new { x.WebPanelRolePageId, x.Position });

            // Targets cascade from their key. Each optional reference also cascades, so deleting a
            // party line, panel user or audio entity silently removes the key targets that point
            // at it. Channel and recording associations, by contrast, use Restrict on audio
            // entities and block the delete.
            modelBuilder.Entity<WebPanelRoleKeyTargetModel>()
                .HasOne(x => x.Key)
                .WithMany(x => x.Targets)
                .HasForeignKey(x => x.WebPanelRoleKeyId)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<WebPanelRoleKeyTargetModel>()
                .HasOne(x => x.PartyLine)
                .WithMany()
                .HasForeignKey(x => x.PartyLineModelId)
                .IsRequired(false)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<WebPanelRoleKeyTargetModel>()
                .HasOne(x => x.PanelUser)
                .WithMany()
                .HasForeignKey(x => x.PanelUserId)
                .IsRequired(false)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<WebPanelRoleKeyTargetModel>()
                .HasOne(x => x.AudioEntity)
                .WithMany()
                .HasForeignKey(x => x.AudioEntityModelId)
                .IsRequired(false)
                .OnDelete(DeleteBehavior.Cascade);

            // Automation rules and HTTP auth profiles are removed when their instance
            // configuration link is deleted. The HTTP profile reaches that link through
            // InstanceAudioNetworkConfigurationModelId.
            modelBuilder.Entity<AutomationRuleModel>()
                .HasOne<AtherInstanceAudioNetworkConfigurationModel>()
                .WithMany()
                .HasForeignKey(x => x.AtherInstanceAudioNetworkConfigurationModelId)
                .OnDelete(DeleteBehavior.Cascade);

            modelBuilder.Entity<HttpAuthProfileModel>()
                .HasOne<AtherInstanceAudioNetworkConfigurationModel>()
                .WithMany()
                .HasForeignKey(x => x.InstanceAudioNetworkConfigurationModelId)
                .OnDelete(DeleteBehavior.Cascade);

            // AtherInstanceModel.GrpcUri must be unique so two instances cannot share a dial address.
            modelBuilder.Entity<AtherInstanceModel>()
                .HasIndex(x => x.GrpcUri)
                .IsUnique();

            // Recording associations cascade from the recording. The source audio entity cannot be
            // deleted while any recording association references it.
            modelBuilder.Entity<AudioRecordingSourceChannelAssociationModel>()
                .HasOne(x => x.AudioRecording)
                .WithMany(x => x.SourceChannelAssociations)
                .HasForeignKey(x => x.AudioRecordingModelId)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<AudioRecordingSourceChannelAssociationModel>()
                .HasOne(x => x.SourceAudioEntity)
                .WithMany()
                .HasForeignKey(x => x.SourceAudioEntityModelId)
                .OnDelete(DeleteBehavior.Restrict);

            // Keywords are removed with their transcriber.
            modelBuilder.Entity<TranscriberKeywordModel>()
                .HasOne(x => x.Transcriber)
                .WithMany(x => x.Keywords)
                .HasForeignKey(x => x.TranscriberModelId)
                .OnDelete(DeleteBehavior.Cascade);

            // SetNull clears SourceAudioEntityModelId when the source entity is deleted, so the
            // transcriber row survives without a source. This requires the column to be nullable.
            modelBuilder.Entity<TranscriberModel>()
                .HasOne(x => x.SourceAudioEntity)
                .WithMany()
                .HasForeignKey(x => x.SourceAudioEntityModelId)
                .OnDelete(DeleteBehavior.SetNull);

            // Transcribers follow the same per-link SessionId uniqueness as the video and duplex
            // entities.
            modelBuilder.Entity<TranscriberModel>()
                .HasIndex(x => new { x.AtherInstanceAudioNetworkConfigurationModelId, x.SessionId })
                .IsUnique();

            // Both ends are NoAction: the database refuses to delete an audio entity while it is
            // the source or the destination of any stream channel association.
            modelBuilder.Entity<AudioStreamChannelAssociationModel>()
                .HasOne(x => x.SourceEntity)
                .WithMany()
                .HasForeignKey(x => x.SourceEntityId)
                .OnDelete(DeleteBehavior.NoAction);
            modelBuilder.Entity<AudioStreamChannelAssociationModel>()
                .HasOne(x => x.DestinationEntity)
                .WithMany()
                .HasForeignKey(x => x.DestinationEntityId)
                .OnDelete(DeleteBehavior.NoAction);
        }
    }
}
