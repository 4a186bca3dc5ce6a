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
    [Migration("20261110065759_AddPacketLossConcealment")]
    partial class AddPacketLossConcealment
    {
        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder.HasAnnotation("ProductVersion", "8.0.11");
#pragma warning restore 612, 618

            modelBuilder.Entity("ValbeLia.Models.AcmeAccountModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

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

                    b.Property<bool>("Staging")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("Staging")
                        .IsUnique();

                    b.ToTable("AcmeAccount", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.ActiveDirectoryGroupModel", b =>
                {
                    b.Property<int?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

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

                    b.Property<int>("ALLOWED_BROWSER_CONNECTIONS")
                        .HasColumnType("INTEGER");

                    b.Property<long?>("AtherInstanceModelId")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("CreatedAt")
                        .HasColumnType("TEXT");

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

                    b.Property<long>("AtherInstanceModelId")
                        .HasColumnType("INTEGER");

                    b.Property<long>("AudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset?>("LastAppliedAt")
                        .HasColumnType("TEXT");

                    b.Property<long?>("LastAppliedConfigurationVersion")
                        .HasColumnType("INTEGER");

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

                    b.Property<int>("NmosControllerFacadePort")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(5001);

                    b.Property<bool>("NmosEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<int>("NmosEventsPort")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(50055);

                    b.Property<int>("NmosPort")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(50054);

                    b.Property<bool>("NmosUseTls")
                        .HasColumnType("INTEGER");

                    b.Property<int>("OutboundJitterMs")
                        .HasColumnType("INTEGER");

                    b.Property<bool?>("PersistConfiguration")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("PlayoutDelayAuto")
                        .HasColumnType("INTEGER");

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

                    b.Property<string>("PublicIpAddress")
                        .HasMaxLength(45)
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset?>("PublicIpRetrievedAt")
                        .HasColumnType("TEXT");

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

                    b.HasIndex("CertificateAuthorityId");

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

                    b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("AudioDirection")
                        .HasColumnType("INTEGER");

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

                    b.Property<long>("Label")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("InboundStreamModelId");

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
                    b.Property<string>("UserName")
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<int>("GroupId")
                        .HasColumnType("INTEGER");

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

                    b.Property<long?>("InboundStreamModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PacketTimeMicroseconds")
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

                    b.Property<int?>("PacketTimeMicroseconds")
                        .HasColumnType("INTEGER");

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

                    b.Property<long?>("AudioEntityId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("AudioEntityModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Direction")
                        .HasColumnType("INTEGER");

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

                    b.HasIndex("TimestampUnixMs");

                    b.HasIndex("AtherInstanceModelId", "TimestampUnixMs");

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

                    b.HasIndex("AtherInstanceAudioNetworkConfigurationModelId", "Name")
                        .IsUnique();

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

                    b.HasIndex("WebPanelUserId", "WebPanelRoleId")
                        .IsUnique();

                    b.ToTable("WebPanelUserRole", (string)null);
                });

            modelBuilder.Entity("ValbeLia.Models.AtherInstanceAudioNetworkConfigurationModel", b =>
                {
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
                    b.HasOne("ValbeLia.Models.InboundStreamModel", null)
                        .WithMany("PanelConfigurationItems")
                        .HasForeignKey("InboundStreamModelId");

                    b.HasOne("ValbeLia.Models.OutboundStreamModel", null)
                        .WithMany("PanelConfigurationItems")
                        .HasForeignKey("OutboundStreamModelId");
                });

            modelBuilder.Entity("ValbeLia.Models.PanelKeyAudioEntityModel", b =>
                {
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
                    b.HasOne("ValbeLia.Models.AtherInstanceAudioNetworkConfigurationModel", null)
                        .WithMany()
                        .HasForeignKey("AtherInstanceAudioNetworkConfigurationModelId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("ValbeLia.Models.AudioNetworkConfigurationModel", null)
                        .WithMany()
                        .HasForeignKey("AudioNetworkConfigurationModelId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.WebPanelRolePartyLineModel", b =>
                {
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
                    b.HasOne("ValbeLia.Models.AudioNetworkConfigurationModel", null)
                        .WithMany()
                        .HasForeignKey("AudioNetworkConfigurationModelId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.WebPanelUserRoleModel", b =>
                {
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
