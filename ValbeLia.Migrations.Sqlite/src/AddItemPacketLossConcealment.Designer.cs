#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261110071825_AddItemPacketLossConcealment")]
    partial class AddItemPacketLossConcealment
    {
        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // This is the model EF compares against on the next migration. Edit it only through
            // the tooling, or the next generated migration will try to reconcile whatever differs.
            modelBuilder.HasAnnotation("ProductVersion", "8.0.11");

            // At most one ACME account can exist per Staging value, so the table holds at most two
            // rows: one with Staging true and one with Staging false.
            modelBuilder.Entity("ValbeLia.Models.AcmeAccountModel", b =>
                {
                    // Nullable keys across this model stay null until the row is inserted and
                    // SQLite assigns the rowid-backed value.
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // SQLite does not enforce TEXT lengths. HasMaxLength is model metadata here,
                    // so limits such as 32000 must be checked in code if they matter.
                    b.Property<string>("AccountKeyPem")
                        .HasMaxLength(32000)
                        .HasColumnType("TEXT");

                    b.Property<string>("AccountUrl")
                        .HasMaxLength(500)
                        .HasColumnType("TEXT");

                    b.Property<long>("CreatedUnixMs")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Email")
                        .HasMaxLength(320)
                        .HasColumnType("TEXT");

                    // The unique index below is on this column, so a second account with the same
                    // Staging value fails on insert.
                    b.Property<bool>("Staging")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("Staging")
                        .IsUnique();

                    b.ToTable("AcmeAccount", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.ActiveDirectoryGroupModel", b =>
                {
                    // Unlike most entities here, this one uses an int key, so ids are limited to
                    // the int range in .NET.
                    b.Property<int?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // AccessLevel is stored as a plain integer; its meaning is not recorded in the
                    // schema.
                    b.Property<int>("AccessLevel")
                        .HasColumnType("INTEGER");

                    b.Property<string>("GroupName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<string>("Section")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("ActiveDirectoryGroup", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.AssignedLicenseModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // Uppercase names are used as column names exactly as written, so queries and
                    // raw SQL must match this casing.
                    b.Property<int>("ALLOWED_BROWSER_CONNECTIONS")
                        .HasColumnType("INTEGER");

                    // Optional link to an instance. No relationship is configured for it in this
                    // model, so the database does not check it.
                    b.Property<long?>("AtherInstanceModelId")
                        .HasColumnType("INTEGER");

                    // The DateTimeOffset is stored as TEXT. Comparisons done in SQL are text
                    // comparisons, not time comparisons.
                    b.Property<DateTimeOffset>("CreatedAt")
                        .HasColumnType("TEXT");

                    // Raw bytes in a BLOB with no length limit.
                    b.Property<byte[]>("LICENSE_BLOB")
                        .HasColumnType("BLOB");

                    b.Property<string>("LICENSE_ID")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<long>("MasterLicenseModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("NUMBER_OF_CONNECTIONS")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("AssignedLicense", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.AtherInstanceAudioNetworkConfigurationModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // An instance can have several rows here, one for each network configuration
                    // it is linked to. Only plain indexes exist on the two foreign keys, so the
                    // same pair can appear more than once.
                    b.Property<long>("AtherInstanceModelId")
                        .HasColumnType("INTEGER");

                    b.Property<long>("AudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset?>("LastAppliedAt")
                        .HasColumnType("TEXT");

                    b.Property<long?>("LastAppliedConfigurationVersion")
                        .HasColumnType("INTEGER");

                    // Opaque byte snapshot. Its format is not defined by the schema.
                    b.Property<byte[]>("LastAppliedSnapshot")
                        .HasColumnType("BLOB");

                    b.HasKey("Id");

                    b.HasIndex("AtherInstanceModelId");

                    b.HasIndex("AudioNetworkConfigurationModelId");

                    b.ToTable("AtherInstanceAudioNetworkConfiguration", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.AtherInstanceInputAudioDeviceModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AtherInstanceModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("CurrentSampleRate")
                        .HasColumnType("INTEGER");

                    b.Property<int>("DeviceId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("DuplexChannels")
                        .HasColumnType("INTEGER");

                    b.Property<int>("InputChannels")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsDefaultInput")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsDefaultOutput")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(500)
                        .HasColumnType("TEXT");

                    // A long is stored so the full 64-bit flag range fits in SQLite's signed
                    // INTEGER.
                    b.Property<long>("NativeFormats")
                        .HasColumnType("INTEGER");

                    b.Property<int>("OutputChannels")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PreferredSampleRate")
                        .HasColumnType("INTEGER");

                    // A JSON list is kept as text of at most 2000 characters (by model metadata
                    // only). The schema does not parse or validate it.
                    b.Property<string>("SampleRatesJson")
                        .HasMaxLength(2000)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("AtherInstanceModelId");

                    b.ToTable("AtherInstanceInputAudioDevice", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.AtherInstanceModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("AcknowledgedAdminVersion")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT");

                    b.Property<string>("AcknowledgedCoreVersion")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT");

                    b.Property<int>("AudioDriftPackets")
                        .HasColumnType("INTEGER");

                    b.Property<string>("AudioInterfaceAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<string>("AudioProvider")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<string>("AudioRecordingFilePathTemplate")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<int>("AudioRecordingLength")
                        .HasColumnType("INTEGER");

                    b.Property<long?>("CertificateAuthorityId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("FeatureOverrides")
                        .HasMaxLength(1000)
                        .HasColumnType("TEXT");

                    // When ValueGeneratedOnAdd is combined with HasDefaultValue, EF leaves the
                    // column out of the INSERT if the CLR value is 0, and the database default
                    // applies. An entity created with 0 is therefore stored as 18, so 0 cannot be
                    // stored by insert; only a later update can set it.
                    b.Property<int>("ForwardingLeadMs")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(18);

                    b.Property<string>("GrpcApiKey")
                        .HasMaxLength(1000)
                        .HasColumnType("TEXT");

                    b.Property<string>("GrpcApiKeyId")
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<bool>("GrpcTlsActive")
                        .HasColumnType("INTEGER");

                    b.Property<string>("GrpcUri")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<int>("HttpPort")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IgnoreMasterClock")
                        .HasColumnType("INTEGER");

                    b.Property<int>("InboundJitterMs")
                        .HasColumnType("INTEGER");

                    b.Property<int>("InstanceType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("LogFile")
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<int>("LogLevel")
                        .HasColumnType("INTEGER");

                    // A nullable int, so "no mesh core" is stored as NULL rather than as a
                    // reserved number.
                    b.Property<int?>("MeshCoreId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("MulticastTtl")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<bool>("NmosAuthRequired")
                        .HasColumnType("INTEGER");

                    b.Property<string>("NmosAuthSecret")
                        .HasMaxLength(1000)
                        .HasColumnType("TEXT");

                    b.Property<bool>("NmosControllerEnabled")
                        .HasColumnType("INTEGER");

                    // Same rule as ForwardingLeadMs: inserting 0 yields 5001.
                    b.Property<int>("NmosControllerFacadePort")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(5001);

                    b.Property<bool>("NmosEnabled")
                        .HasColumnType("INTEGER");

                    // Same rule: inserting 0 yields 50055.
                    b.Property<int>("NmosEventsPort")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(50055);

                    // Same rule: inserting 0 yields 50054.
                    b.Property<int>("NmosPort")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(50054);

                    b.Property<bool>("NmosUseTls")
                        .HasColumnType("INTEGER");

                    b.Property<int>("OutboundJitterMs")
                        .HasColumnType("INTEGER");

                    // A nullable bool gives three states: null, false and true. Code must treat
                    // null separately from false.
                    b.Property<bool?>("PersistConfiguration")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("PlayoutDelayAuto")
                        .HasColumnType("INTEGER");

                    // Same rule: inserting 0 yields 18.
                    b.Property<int>("PlayoutDelayMs")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(18);

                    b.Property<int>("PtpDomain")
                        .HasColumnType("INTEGER");

                    b.Property<string>("PtpInterfaceAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    // 45 characters fits the longest text form of an IPv6 address, including one
                    // with embedded IPv4.
                    b.Property<string>("PublicIpAddress")
                        .HasMaxLength(45)
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset?>("PublicIpRetrievedAt")
                        .HasColumnType("TEXT");

                    // Same rule: inserting 0 yields 20.
                    b.Property<int>("ResyncThresholdMs")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(20);

                    b.Property<int>("RpcPort")
                        .HasColumnType("INTEGER");

                    b.Property<string>("SdpAddress")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<int>("SdpPort")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("SipPort")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SyncInterval")
                        .HasColumnType("INTEGER");

                    b.Property<string>("TlsCaCertificatePem")
                        .HasMaxLength(32000)
                        .HasColumnType("TEXT");

                    b.Property<int>("WebRtcUdpPort")
                        .HasColumnType("INTEGER");

                    b.Property<int>("WsPort")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    // Foreign key to CertificateAuthority. Deleting the authority sets this to
                    // null, as configured further down.
                    b.HasIndex("CertificateAuthorityId");

                    // Two instances cannot share a GrpcUri. The URI is the unique handle for an
                    // instance besides its id.
                    b.HasIndex("GrpcUri")
                        .IsUnique();

                    b.ToTable("AtherInstance", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.AtherInstanceNetworkInterfaceModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AtherInstanceModelId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("InterfaceName")
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<string>("IpAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("AtherInstanceModelId");

                    b.ToTable("AtherInstanceNetworkInterface", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.AtherInstanceOutputAudioDeviceModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AtherInstanceModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("CurrentSampleRate")
                        .HasColumnType("INTEGER");

                    b.Property<int>("DeviceId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("DuplexChannels")
                        .HasColumnType("INTEGER");

                    b.Property<int>("InputChannels")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsDefaultInput")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsDefaultOutput")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(500)
                        .HasColumnType("TEXT");

                    b.Property<long>("NativeFormats")
                        .HasColumnType("INTEGER");

                    b.Property<int>("OutputChannels")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PreferredSampleRate")
                        .HasColumnType("INTEGER");

                    b.Property<string>("SampleRatesJson")
                        .HasMaxLength(2000)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("AtherInstanceModelId");

                    b.ToTable("AtherInstanceOutputAudioDevice", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.AudioEntityModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // Every audio entity belongs to one instance–configuration link row.
                    b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("AudioDirection")
                        .HasColumnType("INTEGER");

                    // uint is stored in SQLite's signed 64-bit INTEGER, so the whole uint range
                    // fits.
                    b.Property<uint>("ChannelIndex")
                        .HasColumnType("INTEGER");

                    b.Property<int>("EntityType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Label")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<uint>("SessionId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    // Unique over five columns: one entity per link, session, type, channel and
                    // direction. For example, link 3, session 7, type 1, channel 0 can exist once
                    // as input and once as output, but not twice with the same direction.
                    b.HasIndex("AtherInstanceAudioNetworkConfigurationModelId", "SessionId", "EntityType", "ChannelIndex", "AudioDirection")
                        .IsUnique();

                    b.ToTable("AudioEntity", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.AudioFileModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("AutoPlay")
                        .HasColumnType("INTEGER");

                    b.Property<uint>("ChannelCount")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Duration")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Enabled")
                        .HasColumnType("INTEGER");

                    b.Property<string>("FileLocation")
                        .IsRequired()
                        .HasMaxLength(500)
                        .HasColumnType("TEXT");

                    b.Property<int>("Gain")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IntrameshGlobal")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Repeat")
                        .HasColumnType("INTEGER");

                    b.Property<uint>("SessionId")
                        .HasColumnType("INTEGER");

                    // A ulong in a signed 64-bit column. Values above long.MaxValue depend on how
                    // the provider converts them.
                    b.Property<ulong>("StartTime")
                        .HasColumnType("INTEGER");

                    b.Property<string>("StreamName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("AudioFile", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.AudioNetworkConfigurationModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IntrameshEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("AudioNetworkConfiguration", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.AudioRecordingModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("AutoStart")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Enabled")
                        .HasColumnType("INTEGER");

                    b.Property<string>("FilePath")
                        .IsRequired()
                        .HasMaxLength(500)
                        .HasColumnType("TEXT");

                    b.Property<int>("Format")
                        .HasColumnType("INTEGER");

                    b.Property<long>("MaxDurationSeconds")
                        .HasColumnType("INTEGER");

                    b.Property<long>("MaxFileSizeBytes")
                        .HasColumnType("INTEGER");

                    b.Property<int>("NumberOfChannels")
                        .HasColumnType("INTEGER");

                    // Added by this migration. No default is recorded in the model, so the
                    // migration's defaults fill only rows that existed before it ran.
                    b.Property<bool>("PlcEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PlcFadeAfterLostPackets")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PlcFadeMilliseconds")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PlcLtcChannel")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("PlcLtcEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PlcRestoreAfterPackets")
                        .HasColumnType("INTEGER");

                    b.Property<long>("RecordingId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("RecordingName")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<int>("SampleRate")
                        .HasColumnType("INTEGER");

                    b.Property<long>("SplitDurationSeconds")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("SplitFiles")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("StartImmediately")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("AudioRecording", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.AudioRecordingSourceChannelAssociationModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AudioRecordingModelId")
                        .HasColumnType("INTEGER");

                    // Gain is a float stored as REAL here. Some other entities store gain as
                    // integers, so units may differ from table to table.
                    b.Property<float>("Gain")
                        .HasColumnType("REAL");

                    b.Property<int>("RecordingChannelIndex")
                        .HasColumnType("INTEGER");

                    b.Property<long>("SourceAudioEntityModelId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("AudioRecordingModelId");

                    b.HasIndex("SourceAudioEntityModelId");

                    b.ToTable("AudioRecordingSourceChannelAssociation", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.AudioStreamChannelAssociationModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("DestinationEntityId")
                        .HasColumnType("INTEGER");

                    // Gain is a long integer in this table.
                    b.Property<long>("Gain")
                        .HasColumnType("INTEGER");

                    b.Property<long>("SourceEntityId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("DestinationEntityId");

                    b.HasIndex("SourceEntityId");

                    b.ToTable("AudioStreamChannelAssociation", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.AutomationRuleModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Enabled")
                        .HasColumnType("INTEGER");

                    // The rule definition is required JSON text with no length limit.
                    b.Property<string>("RuleDefinitionJson")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("AtherInstanceAudioNetworkConfigurationModelId");

                    b.ToTable("AutomationRule", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.CertificateAuthorityModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("CertificatePem")
                        .IsRequired()
                        .HasMaxLength(32000)
                        .HasColumnType("TEXT");

                    b.Property<long>("CreatedUnixMs")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsDefault")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<long>("NotAfterUnixMs")
                        .HasColumnType("INTEGER");

                    b.Property<string>("PrivateKeyPem")
                        .HasMaxLength(32000)
                        .HasColumnType("TEXT");

                    b.Property<string>("Sha256Fingerprint")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<string>("Subject")
                        .IsRequired()
                        .HasMaxLength(500)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("CertificateAuthority", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.DomainModel", b =>
                {
                    // A non-nullable long key. An unsaved entity has Id 0 rather than null.
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("BaseDn")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<string>("Domain")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<string>("LdapServerIp")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<int>("LdapServerPort")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("Domain", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.GrpcCredentialAccessModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Allowed")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ApiKey")
                        .HasMaxLength(1000)
                        .HasColumnType("TEXT");

                    b.Property<string>("ApiKeyId")
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<long>("AtherInstanceModelId")
                        .HasColumnType("INTEGER");

                    b.Property<long>("GrpcCredentialModelId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("LastError")
                        .HasMaxLength(1000)
                        .HasColumnType("TEXT");

                    b.Property<long?>("ProvisionedUnixMs")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("AtherInstanceModelId");

                    // A credential can be linked to a given instance only once. The separate index
                    // on AtherInstanceModelId serves lookups by instance alone.
                    b.HasIndex("GrpcCredentialModelId", "AtherInstanceModelId")
                        .IsUnique();

                    b.ToTable("GrpcCredentialAccess", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.GrpcCredentialModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long?>("CertificateAuthorityId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("CertificatePem")
                        .HasMaxLength(32000)
                        .HasColumnType("TEXT");

                    b.Property<long>("CreatedUnixMs")
                        .HasColumnType("INTEGER");

                    b.Property<long>("NotAfterUnixMs")
                        .HasColumnType("INTEGER");

                    b.Property<int>("OwnerKind")
                        .HasColumnType("INTEGER");

                    b.Property<string>("OwnerName")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<string>("PrivateKeyPem")
                        .HasMaxLength(32000)
                        .HasColumnType("TEXT");

                    b.Property<long?>("RevokedUnixMs")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Role")
                        .HasColumnType("INTEGER");

                    b.Property<string>("SerialNumber")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<string>("Sha256Fingerprint")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<int>("Source")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Subject")
                        .IsRequired()
                        .HasMaxLength(500)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("CertificateAuthorityId");

                    // A non-unique index, so one owner can hold several credentials.
                    b.HasIndex("OwnerKind", "OwnerName");

                    b.ToTable("GrpcCredential", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.HttpAuthProfileModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Enabled")
                        .HasColumnType("INTEGER");

                    // The column name leaves out the "Ather" prefix used elsewhere, and the
                    // relationship below refers to it by this exact name.
                    b.Property<long>("InstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ProfileDefinitionJson")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("InstanceAudioNetworkConfigurationModelId");

                    b.ToTable("HttpAuthProfile", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.InboundChannelConfigurationModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("InboundStreamModelId")
                        .HasColumnType("INTEGER");

                    // Label is a numeric value here, not text.
                    b.Property<long>("Label")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("InboundStreamModelId");

                    // The table name keeps the "Model" suffix, unlike the other tables.
                    b.ToTable("InboundChannelConfigurationModel", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.InboundStreamModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("ClockReference")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Codec")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<string>("DestinationInterfaceAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<bool>("Enabled")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IntrameshGlobal")
                        .HasColumnType("INTEGER");

                    b.Property<string>("MulticastSenderIp")
                        .HasMaxLength(45)
                        .HasColumnType("TEXT");

                    b.Property<int>("PacketTimeMicroseconds")
                        .HasColumnType("INTEGER");

                    b.Property<long>("ProvisionedAt")
                        .HasColumnType("INTEGER");

                    b.Property<string>("RemoteAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<int>("RemoteAddressPort")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SampleRate")
                        .HasColumnType("INTEGER");

                    b.Property<long>("SessionId")
                        .HasColumnType("INTEGER");

                    b.Property<long>("SessionVersion")
                        .HasColumnType("INTEGER");

                    b.Property<string>("StreamName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("InboundStream", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.InputDeviceAudioStreamModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("DeviceId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Enabled")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IntrameshGlobal")
                        .HasColumnType("INTEGER");

                    b.Property<long>("ProvisionedAt")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SampleRate")
                        .HasColumnType("INTEGER");

                    b.Property<long>("SessionId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("StreamName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("InputDeviceAudioStream", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.InstanceWebPanelModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AtherInstanceModelId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("ExposedToInternet")
                        .HasColumnType("INTEGER");

                    b.Property<string>("IssuedFingerprint")
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<string>("IssuedHostname")
                        .HasMaxLength(253)
                        .HasColumnType("TEXT");

                    b.Property<long?>("IssuedNotAfterUnixMs")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IssuedStaging")
                        .HasColumnType("INTEGER");

                    b.Property<long?>("IssuedUnixMs")
                        .HasColumnType("INTEGER");

                    b.Property<string>("LastError")
                        .HasMaxLength(2000)
                        .HasColumnType("TEXT");

                    b.Property<long?>("LastErrorUnixMs")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("LetsEncryptStaging")
                        .HasColumnType("INTEGER");

                    b.Property<long?>("PendingCreatedUnixMs")
                        .HasColumnType("INTEGER");

                    b.Property<long?>("PendingExpiresUnixMs")
                        .HasColumnType("INTEGER");

                    b.Property<string>("PendingHostname")
                        .HasMaxLength(253)
                        .HasColumnType("TEXT");

                    b.Property<string>("PendingOrderUrl")
                        .HasMaxLength(500)
                        .HasColumnType("TEXT");

                    b.Property<string>("PendingTxtName")
                        .HasMaxLength(300)
                        .HasColumnType("TEXT");

                    b.Property<string>("PendingTxtValue")
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<string>("PublicHostname")
                        .HasMaxLength(253)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("AtherInstanceModelId")
                        .IsUnique();

                    b.ToTable("InstanceWebPanel", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.LocalUserGroupModel", b =>
                {
                    // The key is GroupId, an int generated on insert, not Id.
                    b.Property<int>("GroupId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("GroupName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.HasKey("GroupId");

                    b.ToTable("LocalUserGroup", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.LoginModel", b =>
                {
                    // The key is the user name itself. It is not generated, so it must be set
                    // before insert and renaming means changing the key.
                    b.Property<string>("UserName")
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<int>("GroupId")
                        .HasColumnType("INTEGER");

                    // Up to 100 characters of stored text. The schema does not show how the value
                    // is produced.
                    b.Property<string>("Password")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.HasKey("UserName");

                    b.ToTable("Login", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.MasterLicenseModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("ALLOWED_BROWSER_CONNECTIONS_MAX")
                        .HasColumnType("INTEGER");

                    b.Property<long?>("AtherInstanceModelId")
                        .HasColumnType("INTEGER");

                    b.Property<long>("CreatedAt")
                        .HasColumnType("INTEGER");

                    // Nullable, so a missing expiry is stored as NULL.
                    b.Property<long?>("DATE_TIME_OF_EXPIRY")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ISSUER")
                        .HasColumnType("TEXT");

                    b.Property<bool>("IsValid")
                        .HasColumnType("INTEGER");

                    b.Property<string>("KEY_VERSION")
                        .HasColumnType("TEXT");

                    b.Property<byte[]>("LICENSE_BLOB")
                        .HasColumnType("BLOB");

                    b.Property<string>("LICENSE_ID")
                        .HasColumnType("TEXT");

                    b.Property<int>("NUMBER_OF_CONNECTIONS_MAX")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset?>("RevokedAt")
                        .HasColumnType("TEXT");

                    b.Property<string>("SIGNATURE_BASE64")
                        .HasColumnType("TEXT");

                    b.Property<long>("UpdatedAt")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("MasterLicense", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.NmosEndpointModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("BaseUrl")
                        .IsRequired()
                        .HasMaxLength(500)
                        .HasColumnType("TEXT");

                    // Up to 4000 characters by model metadata only.
                    b.Property<string>("BearerToken")
                        .HasMaxLength(4000)
                        .HasColumnType("TEXT");

                    b.Property<int>("Kind")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Label")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("NmosEndpoint", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.OutboundStreamDestinationAddressModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("InterfaceAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<string>("IpAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<long>("OutboundStreamModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Port")
                        .HasColumnType("INTEGER");

                    b.Property<string>("TransportProtocol")
                        .HasMaxLength(20)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("OutboundStreamModelId");

                    b.ToTable("OutboundStreamDestinationAddress", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.OutboundStreamModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Codec")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<bool>("Enabled")
                        .HasColumnType("INTEGER");

                    // Optional link to an inbound stream. With no OnDelete configured, EF clears
                    // it on tracked entities when the stream is deleted.
                    b.Property<long?>("InboundStreamModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PacketTimeMicroseconds")
                        .HasColumnType("INTEGER");

                    // Added by this migration, with the same column set as OutputDeviceAudio and
                    // AudioRecording.
                    b.Property<bool>("PlcEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PlcFadeAfterLostPackets")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PlcFadeMilliseconds")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PlcLtcChannel")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("PlcLtcEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PlcRestoreAfterPackets")
                        .HasColumnType("INTEGER");

                    b.Property<long>("ProvisionedAt")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SampleRate")
                        .HasColumnType("INTEGER");

                    b.Property<long>("SessionId")
                        .HasColumnType("INTEGER");

                    b.Property<long>("SessionVersion")
                        .HasColumnType("INTEGER");

                    b.Property<string>("StreamName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("InboundStreamModelId");

                    b.ToTable("OutboundStream", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.OutputDeviceAudioModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("DeviceId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Enabled")
                        .HasColumnType("INTEGER");

                    // Added by this migration; see the defaults recorded in Up.
                    b.Property<bool>("PlcEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PlcFadeAfterLostPackets")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PlcFadeMilliseconds")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PlcLtcChannel")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("PlcLtcEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PlcRestoreAfterPackets")
                        .HasColumnType("INTEGER");

                    b.Property<long>("ProvisionedAt")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SampleRate")
                        .HasColumnType("INTEGER");

                    b.Property<long>("SessionId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("StreamName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("OutputDeviceAudio", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.PacketForwardingDestinationAddressModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("DestinationInterfaceAddress")
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<string>("IpAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<long>("PacketForwardingStreamModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Port")
                        .HasColumnType("INTEGER");

                    b.Property<string>("SrtSettingsJson")
                        .HasMaxLength(2000)
                        .HasColumnType("TEXT");

                    b.Property<string>("TcpRole")
                        .HasMaxLength(20)
                        .HasColumnType("TEXT");

                    b.Property<string>("TransportProtocol")
                        .HasMaxLength(20)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("PacketForwardingStreamModelId");

                    b.ToTable("PacketForwardingDestinationAddress", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.PacketForwardingStreamModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("ClockReference")
                        .HasColumnType("INTEGER");

                    b.Property<string>("DestinationInterfaceAddress")
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<bool>("Enabled")
                        .HasColumnType("INTEGER");

                    b.Property<string>("IdBytesJson")
                        .HasMaxLength(500)
                        .HasColumnType("TEXT");

                    b.Property<int>("JitterMilliseconds")
                        .HasColumnType("INTEGER");

                    b.Property<string>("MulticastSenderIp")
                        .HasMaxLength(45)
                        .HasColumnType("TEXT");

                    // Nullable here, unlike the non-null packet time on the stream entities.
                    b.Property<int?>("PacketTimeMicroseconds")
                        .HasColumnType("INTEGER");

                    // PacketForwardingStream carried Plc settings before this migration, plus
                    // PlcCodec and PlcNumberOfChannels, which the other three tables do not have.
                    b.Property<string>("PlcCodec")
                        .HasMaxLength(20)
                        .HasColumnType("TEXT");

                    b.Property<bool>("PlcEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PlcFadeAfterLostPackets")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PlcFadeMilliseconds")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PlcLtcChannel")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("PlcLtcEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PlcNumberOfChannels")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PlcRestoreAfterPackets")
                        .HasColumnType("INTEGER");

                    b.Property<long>("ProvisionedAt")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("SampleRate")
                        .HasColumnType("INTEGER");

                    b.Property<uint>("SessionId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("SourceIpAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<int>("SourcePort")
                        .HasColumnType("INTEGER");

                    b.Property<string>("SrtSettingsJson")
                        .HasMaxLength(2000)
                        .HasColumnType("TEXT");

                    b.Property<string>("StreamName")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<string>("TcpRole")
                        .HasMaxLength(20)
                        .HasColumnType("TEXT");

                    b.Property<string>("TransportProtocol")
                        .HasMaxLength(20)
                        .HasColumnType("TEXT");

                    b.Property<bool>("UpdateMediaClockOnSend")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("PacketForwardingStream", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.PanelConfigurationModel", b =>
                {
                    // This annotation names the property "id" in JSON serialization. The key is
                    // non-nullable, so unsaved entities have 0.
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Enabled")
                        .HasColumnType("INTEGER");

                    b.Property<long?>("InboundStreamModelId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ListenCodec")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<int>("ListenPacketTimeMicroseconds")
                        .HasColumnType("INTEGER");

                    b.Property<int>("ListenPort")
                        .HasColumnType("INTEGER");

                    b.Property<int>("ListenSampleRate")
                        .HasColumnType("INTEGER");

                    b.Property<int>("NumberOfKeys")
                        .HasColumnType("INTEGER");

                    b.Property<long?>("OutboundStreamModelId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("PanelName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<string>("TalkCodec")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<int>("TalkPacketTimeMicroseconds")
                        .HasColumnType("INTEGER");

                    b.Property<int>("TalkPort")
                        .HasColumnType("INTEGER");

                    b.Property<int>("TalkSampleRate")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("InboundStreamModelId");

                    b.HasIndex("OutboundStreamModelId");

                    b.ToTable("PanelConfiguration", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.PanelKeyAudioEntityModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // AudioEntityId is the column used for the relationship below.
                    // AudioEntityModelId is a separate plain int column with no constraint.
                    b.Property<long?>("AudioEntityId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("AudioEntityModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Direction")
                        .HasColumnType("INTEGER");

                    // PanelKeyId is the column used for the relationship below. PanelKeyModelId is
                    // a separate plain int column with no constraint.
                    b.Property<long?>("PanelKeyId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PanelKeyModelId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("AudioEntityId");

                    b.HasIndex("PanelKeyId");

                    b.ToTable("PanelKeyAudioEntity", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.PanelKeyModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("Activation")
                        .HasColumnType("INTEGER");

                    b.Property<long>("KeyPosition")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Label")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<long>("PanelConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("PanelConfigurationModelId");

                    b.ToTable("PanelKey", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.PartyLineCategoryModel", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("Category")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<long>("PartyLineModelId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    // A category name can appear once per party line. Different party lines can
                    // reuse the same name.
                    b.HasIndex("PartyLineModelId", "Category")
                        .IsUnique();

                    b.ToTable("PartyLineCategory", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.PartyLineChannelAssociationModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long?>("ListenAudioEntityModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("ListenDbLevel")
                        .HasColumnType("INTEGER");

                    b.Property<long>("PartyLineModelId")
                        .HasColumnType("INTEGER");

                    b.Property<long?>("TalkAudioEntityModelId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("ListenAudioEntityModelId");

                    b.HasIndex("PartyLineModelId");

                    b.HasIndex("TalkAudioEntityModelId");

                    b.ToTable("PartyLineChannelAssociation", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.PartyLineModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Enabled")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IntrameshGlobal")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Label")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<string>("Page")
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("PartyLine", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.PublicKeyModel", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("Algorithm")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("CreatedAt")
                        .HasColumnType("TEXT");

                    b.Property<bool>("IsActive")
                        .HasColumnType("INTEGER");

                    b.Property<string>("KeyVersion")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("PublicKeyPem")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("PublicKey", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.SipAccountModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // A required text list with no length limit.
                    b.Property<string>("AllowList")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("AutoAnswer")
                        .HasColumnType("INTEGER");

                    b.Property<string>("DisplayName")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<string>("Domain")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<bool>("Enabled")
                        .HasColumnType("INTEGER");

                    b.Property<string>("OutboundProxy")
                        .IsRequired()
                        .HasMaxLength(500)
                        .HasColumnType("TEXT");

                    b.Property<string>("Password")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<int>("Port")
                        .HasColumnType("INTEGER");

                    b.Property<uint>("SessionId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("SkipRegistration")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("StrictAllowList")
                        .HasColumnType("INTEGER");

                    b.Property<string>("TransportProtocol")
                        .IsRequired()
                        .HasMaxLength(20)
                        .HasColumnType("TEXT");

                    b.Property<string>("Username")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("SipAccount", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.SipCallChannelAssociationModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<float>("Gain")
                        .HasColumnType("REAL");

                    b.Property<uint>("SessionId")
                        .HasColumnType("INTEGER");

                    b.Property<long>("SourceEntityId")
                        .HasColumnType("INTEGER");

                    b.Property<uint>("TxChannelIndex")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("SourceEntityId");

                    b.ToTable("SipCallChannelAssociation", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.StreamChannelMappingModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<float>("Gain")
                        .HasColumnType("REAL");

                    b.Property<int>("IncomingChannelIndex")
                        .HasColumnType("INTEGER");

                    b.Property<uint>("IncomingStreamId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("OutgoingChannelIndex")
                        .HasColumnType("INTEGER");

                    b.Property<uint>("OutgoingStreamId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("StreamChannelMapping", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.StreamRoutingDestinationAddressModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("DestinationInterfaceAddress")
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<string>("IpAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<int>("Port")
                        .HasColumnType("INTEGER");

                    b.Property<long>("StreamRoutingOutgoingStreamModelId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("StreamRoutingOutgoingStreamModelId");

                    b.ToTable("StreamRoutingDestinationAddress", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.StreamRoutingIncomingStreamModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ChannelLabelsJson")
                        .HasMaxLength(2000)
                        .HasColumnType("TEXT");

                    b.Property<string>("Codec")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT");

                    b.Property<string>("DestinationInterfaceAddress")
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<bool>("Enabled")
                        .HasColumnType("INTEGER");

                    b.Property<int>("NumberOfChannels")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PacketTimeMicroseconds")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SampleRate")
                        .HasColumnType("INTEGER");

                    b.Property<string>("SourceIpAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<int>("SourcePort")
                        .HasColumnType("INTEGER");

                    b.Property<uint>("StreamId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("StreamName")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<string>("TransportProtocol")
                        .HasMaxLength(20)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("StreamRoutingIncomingStream", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.StreamRoutingOutgoingStreamModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ChannelLabelsJson")
                        .HasMaxLength(2000)
                        .HasColumnType("TEXT");

                    b.Property<string>("Codec")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT");

                    b.Property<bool>("Enabled")
                        .HasColumnType("INTEGER");

                    b.Property<int>("NumberOfChannels")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PacketTimeMicroseconds")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SampleRate")
                        .HasColumnType("INTEGER");

                    b.Property<uint>("SessionVersion")
                        .HasColumnType("INTEGER");

                    b.Property<uint>("StreamId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("StreamName")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("StreamRoutingOutgoingStream", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.SystemConfiguration", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("HiddenFeatures")
                        .HasMaxLength(1000)
                        .HasColumnType("TEXT");

                    b.Property<int>("SystemEventRetentionDays")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(90);

                    b.Property<bool>("UseLdap")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("SystemConfiguration", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.SystemEventModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AtherInstanceModelId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("BootId")
                        .IsRequired()
                        .HasMaxLength(64)
                        .HasColumnType("TEXT");

                    b.Property<int>("Category")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ConditionId")
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<string>("Detail")
                        .HasMaxLength(2000)
                        .HasColumnType("TEXT");

                    b.Property<int>("EntityType")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Kind")
                        .HasColumnType("INTEGER");

                    b.Property<long>("RaisedAtUnixMs")
                        .HasColumnType("INTEGER");

                    b.Property<long>("ReceivedAtUnixMs")
                        .HasColumnType("INTEGER");

                    b.Property<long>("Sequence")
                        .HasColumnType("INTEGER");

                    b.Property<long>("SessionId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Severity")
                        .HasColumnType("INTEGER");

                    b.Property<long>("TimestampUnixMs")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Title")
                        .IsRequired()
                        .HasMaxLength(500)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    // A standalone timestamp index for queries across all instances, such as
                    // retention cleanup by time.
                    b.HasIndex("TimestampUnixMs");

                    // Serves per-instance event lists ordered or filtered by time.
                    b.HasIndex("AtherInstanceModelId", "TimestampUnixMs");

                    // Not unique, so the same instance, boot and sequence can be stored more than
                    // once.
                    b.HasIndex("AtherInstanceModelId", "BootId", "Sequence");

                    b.ToTable("SystemEvent", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.ToneChannelModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Enabled")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Frequency")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Gain")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IntrameshGlobal")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SampleRate")
                        .HasColumnType("INTEGER");

                    b.Property<long>("SessionId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Shape")
                        .HasColumnType("INTEGER");

                    b.Property<string>("StreamName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("ToneChannel", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.WebPanelRoleModel", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long?>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<long>("AudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsAdmin")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    // Unique per link and name. SQLite treats NULLs as distinct, so roles with a
                    // null link can share a name freely.
                    b.HasIndex("AtherInstanceAudioNetworkConfigurationModelId", "Name")
                        .IsUnique();

                    // Not unique, so names can repeat within one network configuration.
                    b.HasIndex("AudioNetworkConfigurationModelId", "Name");

                    b.ToTable("WebPanelRole", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.WebPanelRolePartyLineModel", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("PartyLineModelId")
                        .HasColumnType("INTEGER");

                    b.Property<long>("WebPanelRoleId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("PartyLineModelId");

                    // A party line can be attached to a role only once.
                    b.HasIndex("WebPanelRoleId", "PartyLineModelId")
                        .IsUnique();

                    b.ToTable("WebPanelRolePartyLine", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.WebPanelUserCoreStateModel", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AtherInstanceModelId")
                        .HasColumnType("INTEGER");

                    b.Property<long?>("LastLoginAt")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("PasswordIsReset")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Reported")
                        .HasColumnType("INTEGER");

                    b.Property<long?>("ReportedAtUnixMs")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("ResetRequested")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ResetToken")
                        .HasMaxLength(64)
                        .HasColumnType("TEXT");

                    b.Property<long>("WebPanelUserId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("AtherInstanceModelId");

                    // One state row per user per instance.
                    b.HasIndex("WebPanelUserId", "AtherInstanceModelId")
                        .IsUnique();

                    b.ToTable("WebPanelUserCoreState", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.WebPanelUserModel", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("AllowEmptyPassword")
                        .HasColumnType("INTEGER");

                    b.Property<long>("AudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<long>("CreatedAt")
                        .HasColumnType("INTEGER");

                    b.Property<string>("DisplayName")
                        .IsRequired()
                        .HasMaxLength(128)
                        .HasColumnType("TEXT");

                    b.Property<string>("UserId")
                        .IsRequired()
                        .HasMaxLength(64)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    // UserId is unique within a network configuration, not globally.
                    b.HasIndex("AudioNetworkConfigurationModelId", "UserId")
                        .IsUnique();

                    b.ToTable("WebPanelUser", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.WebPanelUserRoleModel", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsForced")
                        .HasColumnType("INTEGER");

                    b.Property<long>("WebPanelRoleId")
                        .HasColumnType("INTEGER");

                    b.Property<long>("WebPanelUserId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("WebPanelRoleId");

                    // A user can hold a role only once.
                    b.HasIndex("WebPanelUserId", "WebPanelRoleId")
                        .IsUnique();

                    b.ToTable("WebPanelUserRole", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.AtherInstanceAudioNetworkConfigurationModel", b =>
                {
                    // Deleting an instance or a network configuration deletes their link rows.
                    // That in turn cascades to the rows that depend on the link, such as
                    // automation rules and HTTP auth profiles.
                    b.HasOne("ValbeLia.Models.AtherInstanceModel", "AtherInstance")
                        .WithMany("AudioNetworkConfigurations")
                        .HasForeignKey("AtherInstanceModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("ValbeLia.Models.AudioNetworkConfigurationModel", "AudioNetworkConfiguration")
                        .WithMany("AtherInstances")
                        .HasForeignKey("AudioNetworkConfigurationModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("AtherInstance");

                    b.Navigation("AudioNetworkConfiguration");
                });

            modelBuilder.Entity("ValbeLia.Models.AtherInstanceInputAudioDeviceModel", b =>
                {
                    b.HasOne("ValbeLia.Models.AtherInstanceModel", "AtherInstance")
                        .WithMany("InputAudioDevices")
                        .HasForeignKey("AtherInstanceModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("AtherInstance");
                });

            modelBuilder.Entity("ValbeLia.Models.AtherInstanceModel", b =>
                {
                    // Deleting a certificate authority leaves instances in place with
                    // CertificateAuthorityId set to null.
                    b.HasOne("ValbeLia.Models.CertificateAuthorityModel", null)
                        .WithMany()
                        .HasForeignKey("CertificateAuthorityId")
                        .OnDelete(DeleteBehavior.SetNull);
                });

            modelBuilder.Entity("ValbeLia.Models.AtherInstanceNetworkInterfaceModel", b =>
                {
                    b.HasOne("ValbeLia.Models.AtherInstanceModel", "AtherInstance")
                        .WithMany("NetworkInterfaces")
                        .HasForeignKey("AtherInstanceModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("AtherInstance");
                });

            modelBuilder.Entity("ValbeLia.Models.AtherInstanceOutputAudioDeviceModel", b =>
                {
                    b.HasOne("ValbeLia.Models.AtherInstanceModel", "AtherInstance")
                        .WithMany("OutputAudioDevices")
                        .HasForeignKey("AtherInstanceModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("AtherInstance");
                });

            modelBuilder.Entity("ValbeLia.Models.AudioRecordingSourceChannelAssociationModel", b =>
                {
                    b.HasOne("ValbeLia.Models.AudioRecordingModel", "AudioRecording")
                        .WithMany("SourceChannelAssociations")
                        .HasForeignKey("AudioRecordingModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // Restrict: an audio entity used as a recording source cannot be deleted until
                    // the association is removed. Deleting the recording still removes its
                    // associations.
                    b.HasOne("ValbeLia.Models.AudioEntityModel", "SourceAudioEntity")
                        .WithMany()
                        .HasForeignKey("SourceAudioEntityModelId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation("AudioRecording");

                    b.Navigation("SourceAudioEntity");
                });

            modelBuilder.Entity("ValbeLia.Models.AudioStreamChannelAssociationModel", b =>
                {
                    // NoAction on both ends. Deleting an audio entity that is still a source or
                    // destination here fails at the database. These rows are not removed
                    // automatically.
                    b.HasOne("ValbeLia.Models.AudioEntityModel", "DestinationEntity")
                        .WithMany()
                        .HasForeignKey("DestinationEntityId")
                        .OnDelete(DeleteBehavior.NoAction)
                        .IsRequired();

                    b.HasOne("ValbeLia.Models.AudioEntityModel", "SourceEntity")
                        .WithMany()
                        .HasForeignKey("SourceEntityId")
                        .OnDelete(DeleteBehavior.NoAction)
                        .IsRequired();

                    b.Navigation("DestinationEntity");

                    b.Navigation("SourceEntity");
                });

            modelBuilder.Entity("ValbeLia.Models.AutomationRuleModel", b =>
                {
                    b.HasOne("ValbeLia.Models.AtherInstanceAudioNetworkConfigurationModel", null)
                        .WithMany()
                        .HasForeignKey("AtherInstanceAudioNetworkConfigurationModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.GrpcCredentialAccessModel", b =>
                {
                    b.HasOne("ValbeLia.Models.AtherInstanceModel", null)
                        .WithMany()
                        .HasForeignKey("AtherInstanceModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("ValbeLia.Models.GrpcCredentialModel", null)
                        .WithMany()
                        .HasForeignKey("GrpcCredentialModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.GrpcCredentialModel", b =>
                {
                    // NoAction: a certificate authority still referenced by a credential cannot be
                    // deleted, unlike instances, which are set to null.
                    b.HasOne("ValbeLia.Models.CertificateAuthorityModel", null)
                        .WithMany()
                        .HasForeignKey("CertificateAuthorityId")
                        .OnDelete(DeleteBehavior.NoAction);
                });

            modelBuilder.Entity("ValbeLia.Models.HttpAuthProfileModel", b =>
                {
                    b.HasOne("ValbeLia.Models.AtherInstanceAudioNetworkConfigurationModel", null)
                        .WithMany()
                        .HasForeignKey("InstanceAudioNetworkConfigurationModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.InboundChannelConfigurationModel", b =>
                {
                    b.HasOne("ValbeLia.Models.InboundStreamModel", null)
                        .WithMany("ChannelConfiguration")
                        .HasForeignKey("InboundStreamModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.InstanceWebPanelModel", b =>
                {
                    b.HasOne("ValbeLia.Models.AtherInstanceModel", null)
                        .WithMany()
                        .HasForeignKey("AtherInstanceModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.OutboundStreamDestinationAddressModel", b =>
                {
                    b.HasOne("ValbeLia.Models.OutboundStreamModel", null)
                        .WithMany("DestinationAddresses")
                        .HasForeignKey("OutboundStreamModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.OutboundStreamModel", b =>
                {
                    // No OnDelete is given on this optional link, so EF's default applies: tracked
                    // outbound streams get their foreign key cleared, and the database takes no
                    // action of its own.
                    b.HasOne("ValbeLia.Models.InboundStreamModel", null)
                        .WithMany("OutboundStreamItems")
                        .HasForeignKey("InboundStreamModelId");
                });

            modelBuilder.Entity("ValbeLia.Models.PacketForwardingDestinationAddressModel", b =>
                {
                    b.HasOne("ValbeLia.Models.PacketForwardingStreamModel", "PacketForwardingStream")
                        .WithMany("DestinationAddresses")
                        .HasForeignKey("PacketForwardingStreamModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("PacketForwardingStream");
                });

            modelBuilder.Entity("ValbeLia.Models.PanelConfigurationModel", b =>
                {
                    // Both panel links are optional with default delete behaviour, the same as
                    // OutboundStream to InboundStream.
                    b.HasOne("ValbeLia.Models.InboundStreamModel", null)
                        .WithMany("PanelConfigurationItems")
                        .HasForeignKey("InboundStreamModelId");

                    b.HasOne("ValbeLia.Models.OutboundStreamModel", null)
                        .WithMany("PanelConfigurationItems")
                        .HasForeignKey("OutboundStreamModelId");
                });

            modelBuilder.Entity("ValbeLia.Models.PanelKeyAudioEntityModel", b =>
                {
                    // Optional links with default delete behaviour. Deleting an audio entity or
                    // panel key leaves these rows with cleared keys on tracked entities.
                    b.HasOne("ValbeLia.Models.AudioEntityModel", "AudioEntity")
                        .WithMany("AssociatedPanelKeys")
                        .HasForeignKey("AudioEntityId");

                    b.HasOne("ValbeLia.Models.PanelKeyModel", "PanelKey")
                        .WithMany("Channels")
                        .HasForeignKey("PanelKeyId");

                    b.Navigation("AudioEntity");

                    b.Navigation("PanelKey");
                });

            modelBuilder.Entity("ValbeLia.Models.PanelKeyModel", b =>
                {
                    // Deleting a panel configuration deletes its keys. The key-to-entity rows are
                    // not cascaded from here.
                    b.HasOne("ValbeLia.Models.PanelConfigurationModel", null)
                        .WithMany("KeyConfigurations")
                        .HasForeignKey("PanelConfigurationModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.PartyLineCategoryModel", b =>
                {
                    b.HasOne("ValbeLia.Models.PartyLineModel", "PartyLine")
                        .WithMany("PartyLineCategories")
                        .HasForeignKey("PartyLineModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("PartyLine");
                });

            modelBuilder.Entity("ValbeLia.Models.PartyLineChannelAssociationModel", b =>
                {
                    // Listen and talk entities are optional, but Restrict blocks deleting an
                    // entity while it is still referenced. Deleting the party line removes the
                    // association.
                    b.HasOne("ValbeLia.Models.AudioEntityModel", "ListenAudioEntity")
                        .WithMany()
                        .HasForeignKey("ListenAudioEntityModelId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("ValbeLia.Models.PartyLineModel", "PartyLine")
                        .WithMany()
                        .HasForeignKey("PartyLineModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("ValbeLia.Models.AudioEntityModel", "TalkAudioEntity")
                        .WithMany()
                        .HasForeignKey("TalkAudioEntityModelId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.Navigation("ListenAudioEntity");

                    b.Navigation("PartyLine");

                    b.Navigation("TalkAudioEntity");
                });

            modelBuilder.Entity("ValbeLia.Models.SipCallChannelAssociationModel", b =>
                {
                    // Unlike the other AudioEntity links, deleting the source entity here deletes
                    // the SIP call associations.
                    b.HasOne("ValbeLia.Models.AudioEntityModel", "SourceEntity")
                        .WithMany()
                        .HasForeignKey("SourceEntityId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("SourceEntity");
                });

            modelBuilder.Entity("ValbeLia.Models.StreamRoutingDestinationAddressModel", b =>
                {
                    b.HasOne("ValbeLia.Models.StreamRoutingOutgoingStreamModel", "OutgoingStream")
                        .WithMany("DestinationAddresses")
                        .HasForeignKey("StreamRoutingOutgoingStreamModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("OutgoingStream");
                });

            modelBuilder.Entity("ValbeLia.Models.SystemEventModel", b =>
                {
                    b.HasOne("ValbeLia.Models.AtherInstanceModel", null)
                        .WithMany()
                        .HasForeignKey("AtherInstanceModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.WebPanelRoleModel", b =>
                {
                    // An optional link that cascades. Roles with a null value are not affected by
                    // deletes of link rows.
                    b.HasOne("ValbeLia.Models.AtherInstanceAudioNetworkConfigurationModel", null)
                        .WithMany()
                        .HasForeignKey("AtherInstanceAudioNetworkConfigurationModelId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Restrict: a network configuration with roles cannot be deleted until the
                    // roles are removed.
                    b.HasOne("ValbeLia.Models.AudioNetworkConfigurationModel", null)
                        .WithMany()
                        .HasForeignKey("AudioNetworkConfigurationModelId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.WebPanelRolePartyLineModel", b =>
                {
                    // Deleting either the party line or the role removes the pairing.
                    b.HasOne("ValbeLia.Models.PartyLineModel", "PartyLine")
                        .WithMany()
                        .HasForeignKey("PartyLineModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("ValbeLia.Models.WebPanelRoleModel", "WebPanelRole")
                        .WithMany()
                        .HasForeignKey("WebPanelRoleId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("PartyLine");

                    b.Navigation("WebPanelRole");
                });

            modelBuilder.Entity("ValbeLia.Models.WebPanelUserCoreStateModel", b =>
                {
                    // Deleting an instance or a user removes that user's state rows for the
                    // instance.
                    b.HasOne("ValbeLia.Models.AtherInstanceModel", null)
                        .WithMany()
                        .HasForeignKey("AtherInstanceModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("ValbeLia.Models.WebPanelUserModel", null)
                        .WithMany()
                        .HasForeignKey("WebPanelUserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.WebPanelUserModel", b =>
                {
                    // Restrict: a network configuration with users cannot be deleted until the
                    // users are removed.
                    b.HasOne("ValbeLia.Models.AudioNetworkConfigurationModel", null)
                        .WithMany()
                        .HasForeignKey("AudioNetworkConfigurationModelId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.WebPanelUserRoleModel", b =>
                {
                    // Deleting a role or a user removes their role assignments.
                    b.HasOne("ValbeLia.Models.WebPanelRoleModel", "WebPanelRole")
                        .WithMany()
                        .HasForeignKey("WebPanelRoleId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("ValbeLia.Models.WebPanelUserModel", "WebPanelUser")
                        .WithMany()
                        .HasForeignKey("WebPanelUserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("WebPanelRole");

                    b.Navigation("WebPanelUser");
                });

            // These collection navigations are the principal side of the relationships configured
            // above. Renaming one means renaming the matching WithMany name as well.
            modelBuilder.Entity("ValbeLia.Models.AtherInstanceModel", b =>
                {
                    b.Navigation("AudioNetworkConfigurations");

                    b.Navigation("InputAudioDevices");

                    b.Navigation("NetworkInterfaces");

                    b.Navigation("OutputAudioDevices");
                });

            modelBuilder.Entity("ValbeLia.Models.AudioEntityModel", b =>
                {
                    b.Navigation("AssociatedPanelKeys");
                });

            modelBuilder.Entity("ValbeLia.Models.AudioNetworkConfigurationModel", b =>
                {
                    b.Navigation("AtherInstances");
                });

            modelBuilder.Entity("ValbeLia.Models.AudioRecordingModel", b =>
                {
                    b.Navigation("SourceChannelAssociations");
                });

            modelBuilder.Entity("ValbeLia.Models.InboundStreamModel", b =>
                {
                    b.Navigation("ChannelConfiguration");

                    b.Navigation("OutboundStreamItems");

                    b.Navigation("PanelConfigurationItems");
                });

            modelBuilder.Entity("ValbeLia.Models.OutboundStreamModel", b =>
                {
                    b.Navigation("DestinationAddresses");

                    b.Navigation("PanelConfigurationItems");
                });

            modelBuilder.Entity("ValbeLia.Models.PacketForwardingStreamModel", b =>
                {
                    b.Navigation("DestinationAddresses");
                });

            modelBuilder.Entity("ValbeLia.Models.PanelConfigurationModel", b =>
                {
                    b.Navigation("KeyConfigurations");
                });

            modelBuilder.Entity("ValbeLia.Models.PanelKeyModel", b =>
                {
                    b.Navigation("Channels");
                });

            modelBuilder.Entity("ValbeLia.Models.PartyLineModel", b =>
                {
                    b.Navigation("PartyLineCategories");
                });

            modelBuilder.Entity("ValbeLia.Models.StreamRoutingOutgoingStreamModel", b =>
                {
                    b.Navigation("DestinationAddresses");
                });
#pragma warning restore 612, 618
        }
    }
}
