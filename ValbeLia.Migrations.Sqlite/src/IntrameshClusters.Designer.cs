using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using ValbeLia;

#nullable disable

namespace ValbeLia.Migrations
{
    public partial class IntrameshClusters : Migration
    {
        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // Recorded by the tooling that generated this snapshot. The next migration is computed
            // by diffing the live model against everything declared in this method, so this method
            // must describe the schema exactly as it stands after this step.
            modelBuilder.HasAnnotation("ProductVersion", "8.0.11");

            // AcmeAccount keeps one ACME account per environment. The unique index on the boolean
            // Staging column allows at most two rows in the whole table: one with Staging = 0 and
            // one with Staging = 1. Adding a third account for either environment fails with a
            // unique-constraint error.
            modelBuilder.Entity("ValbeLia.Models.AcmeAccountModel", b =>
                {
                    // A nullable long key with ValueGeneratedOnAdd maps to an SQLite INTEGER
                    // primary key, so the database assigns the value on insert. A null Id on a new
                    // entity means "not yet saved". Most entities below follow this pattern.
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // HasMaxLength is kept in the model, but SQLite does not enforce a length on
                    // TEXT columns. A key longer than 32000 characters is still stored unless
                    // application code checks the length first. The same applies to every
                    // HasMaxLength in this snapshot.
                    b.Property<string>("AccountKeyPem")
                        .HasMaxLength(32000)
                        .HasColumnType("TEXT");

                    b.Property<string>("AccountUrl")
                        .HasMaxLength(500)
                        .HasColumnType("TEXT");

                    // Creation time as Unix epoch milliseconds in an INTEGER column. Example: 1000
                    // is one second after the epoch. Storing a number rather than a DateTimeOffset
                    // keeps ordering and range comparisons numeric inside SQLite.
                    b.Property<long>("CreatedUnixMs")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Email")
                        .HasMaxLength(320)
                        .HasColumnType("TEXT");

                    // Booleans are stored as INTEGER 0 or 1, because SQLite has no boolean type.
                    b.Property<bool>("Staging")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    // Unique on a single boolean column. This is what limits the table to one row
                    // per ACME environment, described above.
                    b.HasIndex("Staging")
                        .IsUnique();

                    b.ToTable("AcmeAccount", (string)null);
                });

            // The Id is a nullable int rather than a long here. The column is still an SQLite
            // INTEGER, so the database value range is the same. The limit to the int range comes
            // from the CLR type.
            modelBuilder.Entity("ValbeLia.Models.ActiveDirectoryGroupModel", b =>
                {
                    b.Property<int?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // Stored as a plain INTEGER with no check constraint, so any int value is
                    // accepted at the database level.
                    b.Property<int>("AccessLevel")
                        .HasColumnType("INTEGER");

                    // IsRequired makes the column NOT NULL. An empty string still satisfies it.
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

            // Identity of this installation. It has no unique index, so the schema itself does not
            // limit the table to one row.
            modelBuilder.Entity("ValbeLia.Models.AdminIdentityModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("AnnounceOnNetwork")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Contact")
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<long>("CreatedUnixMs")
                        .HasColumnType("INTEGER");

                    b.Property<string>("InstallationHardwareId")
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    // Required and at most 32 characters in the model. As noted above, the length
                    // limit is not enforced by SQLite.
                    b.Property<string>("InstallationId")
                        .IsRequired()
                        .HasMaxLength(32)
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<string>("Url")
                        .HasMaxLength(300)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("AdminIdentity", (string)null);
                });

            // AssignedLicense has no relationships declared in this snapshot. MasterLicenseModelId
            // and AtherInstanceModelId are plain columns, with no foreign key or cascade. Deleting
            // a master license or an instance leaves these rows in place.
            modelBuilder.Entity("ValbeLia.Models.AssignedLicenseModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // Upper-case property names map to identically named columns. Renaming the
                    // property renames the column in the next migration.
                    b.Property<int>("ALLOWED_BROWSER_CONNECTIONS")
                        .HasColumnType("INTEGER");

                    b.Property<long?>("AtherInstanceModelId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("CAPABILITIES")
                        .HasColumnType("TEXT");

                    // DateTimeOffset is stored as TEXT by the SQLite provider. Comparisons done in
                    // SQL therefore compare strings, not instants. Values with different offsets
                    // do not sort chronologically unless they are normalised first.
                    b.Property<DateTimeOffset>("CreatedAt")
                        .HasColumnType("TEXT");

                    // A raw binary column. There is no length limit, so the size is bounded only
                    // by SQLite's own blob limit.
                    b.Property<byte[]>("LICENSE_BLOB")
                        .HasColumnType("BLOB");

                    b.Property<string>("LICENSE_ID")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // Non-nullable, so every assigned license carries a master license id. Nothing
                    // in the schema checks that the id exists.
                    b.Property<long>("MasterLicenseModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("NUMBER_OF_CONNECTIONS")
                        .HasColumnType("INTEGER");

                    // Free-form text capped at 1000 characters in the model. Its contents are not
                    // interpreted by the database.
                    b.Property<string>("QUANTITIES")
                        .HasMaxLength(1000)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("AssignedLicense", (string)null);
                });

            // Join entity between an instance and an audio network configuration, carrying data of
            // its own: the last-applied version, snapshot and time. There is no unique index on
            // the pair, so the same instance and configuration can be linked by more than one row.
            // Many per-configuration tables below key on this row's Id rather than on the instance
            // or configuration directly.
            modelBuilder.Entity("ValbeLia.Models.AtherInstanceAudioNetworkConfigurationModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // Required foreign key to AtherInstance, with cascade delete. Deleting an
                    // instance removes its configuration links, and through them every dependent
                    // row whose relationship is also declared as cascade.
                    b.Property<long>("AtherInstanceModelId")
                        .HasColumnType("INTEGER");

                    // Required foreign key to AudioNetworkConfiguration, also with cascade delete.
                    // This link goes away whichever side is deleted first.
                    b.Property<long>("AudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    // Null until a configuration has been applied. It is stored as TEXT, like the
                    // other DateTimeOffset values.
                    b.Property<DateTimeOffset?>("LastAppliedAt")
                        .HasColumnType("TEXT");

                    // Nullable, so "never applied" can be told apart from an applied version of 0.
                    b.Property<long?>("LastAppliedConfigurationVersion")
                        .HasColumnType("INTEGER");

                    // Opaque bytes. The database does not interpret them.
                    b.Property<byte[]>("LastAppliedSnapshot")
                        .HasColumnType("BLOB");

                    b.HasKey("Id");

                    // Separate single-column indexes on each foreign key. They back lookups by
                    // either side and the cascade scans.
                    b.HasIndex("AtherInstanceModelId");

                    b.HasIndex("AudioNetworkConfigurationModelId");

                    b.ToTable("AtherInstanceAudioNetworkConfiguration", (string)null);
                });

            // Audio device reported for an instance. The input and output device tables have
            // identical columns. Only the table they live in and the navigation name on
            // AtherInstance tell them apart.
            modelBuilder.Entity("ValbeLia.Models.AtherInstanceInputAudioDeviceModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AtherInstanceModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("CurrentSampleRate")
                        .HasColumnType("INTEGER");

                    // Device number as reported. There is no unique index, so one instance can
                    // hold several rows with the same DeviceId.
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

                    // A 64-bit INTEGER. Its meaning is not described by the schema.
                    b.Property<long>("NativeFormats")
                        .HasColumnType("INTEGER");

                    b.Property<int>("OutputChannels")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PreferredSampleRate")
                        .HasColumnType("INTEGER");

                    // A JSON list stored as text, capped at 2000 characters in the model. The
                    // database never parses it.
                    b.Property<string>("SampleRatesJson")
                        .HasMaxLength(2000)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("AtherInstanceModelId");

                    b.ToTable("AtherInstanceInputAudioDevice", (string)null);
                });

            // Central instance row. Most per-instance tables reference it with cascade delete.
            // Exceptions: CertificateAuthorityId is nullable and uses SetNull, and AssignedLicense
            // and MasterLicense hold instance ids without any foreign key.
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

                    // Required text. NOT NULL is the only database-level check. The value is not
                    // validated as an address.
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

                    // Optional link to a certificate authority. Deleting that authority sets this
                    // column to NULL (see the relationship block), so the instance row survives.
                    b.Property<long?>("CertificateAuthorityId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("FeatureOverrides")
                        .HasMaxLength(1000)
                        .HasColumnType("TEXT");

                    // Declared with a database default of 18 and ValueGeneratedOnAdd. On insert,
                    // Entity Framework omits a property that still holds the CLR default. So
                    // saving a new instance with ForwardingLeadMs = 0 stores 18, not 0. Writing 0
                    // only sticks on a later update of an existing row. The same rule applies to
                    // the other HasDefaultValue columns below.
                    b.Property<int>("ForwardingLeadMs")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(18);

                    // Credential text stored in a plain TEXT column. The schema adds no
                    // encryption.
                    b.Property<string>("GrpcApiKey")
                        .HasMaxLength(1000)
                        .HasColumnType("TEXT");

                    b.Property<string>("GrpcApiKeyId")
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<bool>("GrpcTlsActive")
                        .HasColumnType("INTEGER");

                    // Required, and unique through the index further down. Two instances cannot
                    // share the same gRPC URI. Inserting a duplicate fails at the database.
                    b.Property<string>("GrpcUri")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<int>("HttpPort")
                        .HasColumnType("INTEGER");

                    // A per-instance flag read by code that is not part of the schema.
                    b.Property<bool>("IgnoreMasterClock")
                        .HasColumnType("INTEGER");

                    b.Property<int>("InboundJitterMs")
                        .HasColumnType("INTEGER");

                    // Enum stored as its integer value. Reordering the enum members changes the
                    // meaning of rows that are already stored.
                    b.Property<int>("InstanceType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("LogFile")
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<int>("LogLevel")
                        .HasColumnType("INTEGER");

                    // Nullable int, so "no mesh core id" is stored as NULL rather than 0.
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

                    // Database default 5001. Saving a new row with 0 gets 5001, for the reason
                    // given at ForwardingLeadMs.
                    b.Property<int>("NmosControllerFacadePort")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(5001);

                    b.Property<bool>("NmosEnabled")
                        .HasColumnType("INTEGER");

                    // Database default 50055. A new row saved with 0 gets this value instead.
                    b.Property<int>("NmosEventsPort")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(50055);

                    // Database default 50054. A new row saved with 0 gets this value instead.
                    b.Property<int>("NmosPort")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(50054);

                    b.Property<bool>("NmosUseTls")
                        .HasColumnType("INTEGER");

                    b.Property<int>("OutboundJitterMs")
                        .HasColumnType("INTEGER");

                    // A nullable bool, so there are three states: NULL, 0 and 1. Code has to
                    // handle NULL separately from false.
                    b.Property<bool?>("PersistConfiguration")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("PlayoutDelayAuto")
                        .HasColumnType("INTEGER");

                    // Database default 18, with the same insert rule for 0 as ForwardingLeadMs.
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

                    // A limit of 45 characters, which fits the longest textual IPv6 form
                    // (including an embedded IPv4 tail).
                    b.Property<string>("PublicIpAddress")
                        .HasMaxLength(45)
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset?>("PublicIpRetrievedAt")
                        .HasColumnType("TEXT");

                    // Database default 20. A new row saved with 0 gets 20.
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

                    // Nullable, so an instance can have no SIP port at all, as opposed to port 0.
                    b.Property<int?>("SipPort")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SyncInterval")
                        .HasColumnType("INTEGER");

                    // PEM text, capped at 32000 characters in the model. SQLite does not enforce
                    // that cap.
                    b.Property<string>("TlsCaCertificatePem")
                        .HasMaxLength(32000)
                        .HasColumnType("TEXT");

                    b.Property<int>("WebRtcUdpPort")
                        .HasColumnType("INTEGER");

                    b.Property<int>("WsPort")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    // Supports the SetNull action when a certificate authority is deleted. All
                    // instances pointing at it are found through this index.
                    b.HasIndex("CertificateAuthorityId");

                    // Unique index backing the one-instance-per-URI rule. Lookups by URI can
                    // return at most one row.
                    b.HasIndex("GrpcUri")
                        .IsUnique();

                    b.ToTable("AtherInstance", (string)null);
                });

            // Network interface reported for an instance. Rows cascade away with the instance.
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

                    // Required, but there is no uniqueness, so an instance can list the same
                    // address more than once.
                    b.Property<string>("IpAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("AtherInstanceModelId");

                    b.ToTable("AtherInstanceNetworkInterface", (string)null);
                });

            // Output devices. The columns mirror the input-device table exactly.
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

            // A labelled audio channel endpoint within one instance-configuration link. The unique
            // index below allows only one entity per combination of link, SessionId, EntityType,
            // ChannelIndex and AudioDirection. Example: link 3, session 7, type 1, channel 0,
            // direction 0 may exist only once. The same values with channel 1 form a new row.
            modelBuilder.Entity("ValbeLia.Models.AudioEntityModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // The instance-configuration link this entity belongs to. No relationship is
                    // declared for it in this snapshot, so there is no foreign key and no cascade.
                    // Rows stay in place when the link is deleted.
                    b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("AudioDirection")
                        .HasColumnType("INTEGER");

                    // An unsigned int in a signed 64-bit INTEGER column. Every uint value fits, so
                    // there is no overflow on storage.
                    b.Property<uint>("ChannelIndex")
                        .HasColumnType("INTEGER");

                    b.Property<int>("EntityType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Label")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    // Also a uint. It is part of the composite unique key.
                    b.Property<uint>("SessionId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    // Column order matters for index use. Queries filtering on the link id, or on
                    // the link id plus SessionId, can use this index. A query on ChannelIndex
                    // alone cannot.
                    b.HasIndex("AtherInstanceAudioNetworkConfigurationModelId", "SessionId", "EntityType", "ChannelIndex", "AudioDirection")
                        .IsUnique();

                    b.ToTable("AudioEntity", (string)null);
                });

            // Audio file playback settings. There is no foreign key to the instance-configuration
            // link, so these rows are not cascaded when the link is removed.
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

                    // Present here and on several stream-like tables. The schema treats it as a
                    // plain flag. How it relates to clusters is not expressed in the database.
                    b.Property<bool>("IntrameshGlobal")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Repeat")
                        .HasColumnType("INTEGER");

                    b.Property<uint>("SessionId")
                        .HasColumnType("INTEGER");

                    // An unsigned 64-bit value in a signed 64-bit INTEGER column. Values above
                    // long.MaxValue do not fit the column's signed range as-is.
                    b.Property<ulong>("StartTime")
                        .HasColumnType("INTEGER");

                    b.Property<string>("StreamName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("AudioFile", (string)null);
                });

            // Top-level audio network configuration. Clusters, web panel users and web panel roles
            // hang off it, each with a different delete rule: Cascade, Restrict and Restrict.
            modelBuilder.Entity("ValbeLia.Models.AudioNetworkConfigurationModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // The per-configuration switch. Cluster rows exist independently of it.
                    // Nothing in the schema ties IntrameshCluster rows to this flag being set.
                    b.Property<bool>("IntrameshEnabled")
                        .HasColumnType("INTEGER");

                    // Optional link to a license profile with Restrict. A license profile cannot
                    // be deleted while any configuration still references it. Clearing or changing
                    // this column first lets the delete go through.
                    b.Property<long?>("LicenseProfileModelId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("LicenseProfileModelId");

                    b.ToTable("AudioNetworkConfiguration", (string)null);
                });

            // Recording definition. Its source channels cascade away with it, but the recording
            // itself has no declared foreign key to its instance-configuration link.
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

                    // Limits are stored as 64-bit integers. Whether 0 means "unlimited" is decided
                    // by code outside the schema.
                    b.Property<long>("MaxDurationSeconds")
                        .HasColumnType("INTEGER");

                    b.Property<long>("MaxFileSizeBytes")
                        .HasColumnType("INTEGER");

                    b.Property<int>("NumberOfChannels")
                        .HasColumnType("INTEGER");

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

                    // A separate RecordingId alongside the database Id. It has no unique index.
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

                    b.Property<bool>("WriteTimeReference")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("AudioRecording", (string)null);
                });

            // Maps an audio entity onto one channel of a recording. Deleting the recording
            // cascades here. Deleting the source audio entity is restricted while any association
            // references it.
            modelBuilder.Entity("ValbeLia.Models.AudioRecordingSourceChannelAssociationModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AudioRecordingModelId")
                        .HasColumnType("INTEGER");

                    // Gain is a REAL here, but an integer on AudioStreamChannelAssociation,
                    // AudioFile and ToneChannel. Code that copies gain between these tables
                    // crosses types.
                    b.Property<float>("Gain")
                        .HasColumnType("REAL");

                    // No unique index, so two associations can target the same recording channel.
                    b.Property<int>("RecordingChannelIndex")
                        .HasColumnType("INTEGER");

                    b.Property<long>("SourceAudioEntityModelId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("AudioRecordingModelId");

                    b.HasIndex("SourceAudioEntityModelId");

                    b.ToTable("AudioRecordingSourceChannelAssociation", (string)null);
                });

            // Routes a source audio entity to a destination entity. Both foreign keys use
            // NoAction: deleting an AudioEntity that appears on either side fails when the
            // constraint is checked, so associations must be removed first. Both sides point at
            // the same table. NoAction on both avoids two cascade paths reaching this table from
            // AudioEntity.
            modelBuilder.Entity("ValbeLia.Models.AudioStreamChannelAssociationModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("DestinationEntityId")
                        .HasColumnType("INTEGER");

                    // Gain is stored as a 64-bit integer in this table.
                    b.Property<long>("Gain")
                        .HasColumnType("INTEGER");

                    b.Property<long>("SourceEntityId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("DestinationEntityId");

                    b.HasIndex("SourceEntityId");

                    b.ToTable("AudioStreamChannelAssociation", (string)null);
                });

            // Automation rule whose definition is a JSON string with no size limit. It cascades
            // away with its instance-configuration link.
            modelBuilder.Entity("ValbeLia.Models.AutomationRuleModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Enabled")
                        .HasColumnType("INTEGER");

                    // Required, with no maximum length. The JSON is not validated by the database.
                    b.Property<string>("RuleDefinitionJson")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("AtherInstanceAudioNetworkConfigurationModelId");

                    b.ToTable("AutomationRule", (string)null);
                });

            // Certificate authority. Instances are detached (SetNull) when it is deleted. gRPC
            // credentials use NoAction instead, so deleting an authority that still has
            // credentials fails.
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

                    // There is no unique or filtered index, so the schema does not stop several
                    // rows from having IsDefault = 1.
                    b.Property<bool>("IsDefault")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    // Expiry as Unix epoch milliseconds, so it can be compared numerically against
                    // the current time.
                    b.Property<long>("NotAfterUnixMs")
                        .HasColumnType("INTEGER");

                    // Optional. A null value means only the certificate is held.
                    b.Property<string>("PrivateKeyPem")
                        .HasMaxLength(32000)
                        .HasColumnType("TEXT");

                    // Required, but not indexed and not unique.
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

            // Directory domain for LDAP. Unlike most tables, the key is a non-nullable long. A new
            // entity has Id 0 until it is saved, which Entity Framework treats as "generate on
            // insert".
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

                    // Port is a plain int with no range check. Values outside 1-65535 are accepted
                    // by the database.
                    b.Property<int>("LdapServerPort")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("Domain", (string)null);
                });

            // Stream that both sends and receives. The unique index allows only one stream per
            // SessionId within an instance-configuration link, and the link cascades its streams
            // on delete.
            modelBuilder.Entity("ValbeLia.Models.DuplexStreamModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    // Enum stored as an integer.
                    b.Property<int>("ClockReference")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Codec")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<bool>("Enabled")
                        .HasColumnType("INTEGER");

                    b.Property<string>("MulticastSenderIp")
                        .HasMaxLength(45)
                        .HasColumnType("TEXT");

                    b.Property<int>("NumberOfChannels")
                        .HasColumnType("INTEGER");

                    // Packet time in microseconds. Example: 1000 means 1 ms packets. At 48000 Hz
                    // that is 48 samples per packet per channel.
                    b.Property<int>("PacketTimeMicroseconds")
                        .HasColumnType("INTEGER");

                    // A 64-bit integer timestamp. The unit is set by the writing code.
                    b.Property<long>("ProvisionedAt")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ReceiveAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<string>("ReceiveInterfaceAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<int>("ReceivePort")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SampleRate")
                        .HasColumnType("INTEGER");

                    b.Property<string>("SendAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<string>("SendInterfaceAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<int>("SendPort")
                        .HasColumnType("INTEGER");

                    // Optional. NULL leaves the protocol to code-side defaults.
                    b.Property<string>("SendTransportProtocol")
                        .HasMaxLength(20)
                        .HasColumnType("TEXT");

                    // A long here, whereas AudioEntity and others use uint for SessionId. The
                    // value ranges only match while sessions stay within 0 to 4294967295.
                    b.Property<long>("SessionId")
                        .HasColumnType("INTEGER");

                    b.Property<long>("SessionVersion")
                        .HasColumnType("INTEGER");

                    b.Property<string>("StreamName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    // Uniqueness is scoped to the link. The same SessionId can appear under a
                    // different instance-configuration link.
                    b.HasIndex("AtherInstanceAudioNetworkConfigurationModelId", "SessionId")
                        .IsUnique();

                    b.ToTable("DuplexStream", (string)null);
                });

            // Per-instance access record for a gRPC credential. The unique index allows one row
            // per credential-instance pair. Deleting either the instance or the credential
            // cascades it away.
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

                    // Null until provisioning has happened.
                    b.Property<long?>("ProvisionedUnixMs")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("AtherInstanceModelId");

                    // The composite index leads with the credential id. The separate
                    // AtherInstanceModelId index above serves lookups and cascades by instance.
                    b.HasIndex("GrpcCredentialModelId", "AtherInstanceModelId")
                        .IsUnique();

                    b.ToTable("GrpcCredentialAccess", (string)null);
                });

            // Issued gRPC credential. Its certificate authority link is optional and uses
            // NoAction, so the authority cannot be deleted while credentials still reference it.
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

                    // Enum as an integer. Together with OwnerName it forms a non-unique index, so
                    // one owner can hold several credentials.
                    b.Property<int>("OwnerKind")
                        .HasColumnType("INTEGER");

                    b.Property<string>("OwnerName")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<string>("PrivateKeyPem")
                        .HasMaxLength(32000)
                        .HasColumnType("TEXT");

                    // Null means not revoked. A value is the revocation time in Unix epoch
                    // milliseconds.
                    b.Property<long?>("RevokedUnixMs")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Role")
                        .HasColumnType("INTEGER");

                    // Required, but not unique at the database level.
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

            // HTTP auth profile attached to an instance-configuration link. Note that its foreign
            // key column is named InstanceAudioNetworkConfigurationModelId, without the Ather
            // prefix used elsewhere.
            modelBuilder.Entity("ValbeLia.Models.HttpAuthProfileModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Enabled")
                        .HasColumnType("INTEGER");

                    b.Property<long>("InstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    // Required JSON with no length limit.
                    b.Property<string>("ProfileDefinitionJson")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("InstanceAudioNetworkConfigurationModelId");

                    b.ToTable("HttpAuthProfile", (string)null);
                });

            // The table name keeps the Model suffix, unlike the other tables. Queries written in
            // raw SQL must use this exact name.
            modelBuilder.Entity("ValbeLia.Models.InboundChannelConfigurationModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("InboundStreamModelId")
                        .HasColumnType("INTEGER");

                    // Label is stored as a 64-bit integer, not text.
                    b.Property<long>("Label")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("InboundStreamModelId");

                    b.ToTable("InboundChannelConfigurationModel", (string)null);
                });

            // Inbound stream. It has no declared foreign key to its instance-configuration link,
            // so no cascade comes from that side. Its own children (channel configuration) do
            // cascade from it.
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

                    // Plain int port with no range check.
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

            // Input-device stream. There is no foreign key to the link and no uniqueness on
            // SessionId.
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

            // Web panel settings per instance. The unique index on AtherInstanceModelId makes this
            // at most one row per instance. A second insert for the same instance fails. It
            // cascades with the instance.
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

                    // 253 characters is the maximum length of a DNS name in text form.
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

                    // The Pending fields hold an in-progress certificate order. They are nullable
                    // so an empty order can be represented as all NULL.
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

                    // TXT record name and value for a pending DNS challenge. Each is capped in the
                    // model only.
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

            // New in this step. This table lists which instances belong to a cluster. The unique
            // (cluster, instance) index stops the same instance from being added to one cluster
            // twice. The same instance can still be a member of several different clusters.
            modelBuilder.Entity("ValbeLia.Models.IntrameshClusterMemberModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // Cascade from AtherInstance: deleting an instance removes its memberships in
                    // every cluster.
                    b.Property<long>("AtherInstanceModelId")
                        .HasColumnType("INTEGER");

                    // Cascade from IntrameshCluster: deleting a cluster removes all its member
                    // rows.
                    b.Property<long>("IntrameshClusterModelId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    // A single-column index for lookups and cascades by instance. The composite
                    // index below leads with the cluster id, so it cannot serve queries on
                    // instance alone.
                    b.HasIndex("AtherInstanceModelId");

                    // Column order puts the cluster first, so "members of cluster X" is an index
                    // range scan.
                    b.HasIndex("IntrameshClusterModelId", "AtherInstanceModelId")
                        .IsUnique();

                    b.ToTable("IntrameshClusterMember", (string)null);
                });

            // New in this step. A named cluster belonging to one audio network configuration. It
            // is removed together with its configuration. Nothing in the schema requires the
            // member instances to be linked to that same configuration.
            modelBuilder.Entity("ValbeLia.Models.IntrameshClusterModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    // Required. Names are not unique, even within one configuration.
                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    // A non-unique index backing the cascade from AudioNetworkConfiguration and
                    // the per-configuration lookups.
                    b.HasIndex("AudioNetworkConfigurationModelId");

                    b.ToTable("IntrameshCluster", (string)null);
                });

            // How much of a license profile is allocated to one instance. There is one row per
            // profile-instance pair (unique index), and it cascades from either side.
            modelBuilder.Entity("ValbeLia.Models.LicenseProfileAllocationModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AtherInstanceModelId")
                        .HasColumnType("INTEGER");

                    b.Property<long>("LicenseProfileModelId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("QUANTITIES")
                        .HasMaxLength(1000)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("AtherInstanceModelId");

                    b.HasIndex("LicenseProfileModelId", "AtherInstanceModelId")
                        .IsUnique();

                    b.ToTable("LicenseProfileAllocation", (string)null);
                });

            // License profile. Allocations cascade from it, but any AudioNetworkConfiguration that
            // references it blocks deletion (Restrict).
            modelBuilder.Entity("ValbeLia.Models.LicenseProfileModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset?>("ActivatedAt")
                        .HasColumnType("TEXT");

                    // A plain nullable column. No foreign key is declared.
                    b.Property<long?>("ActiveConfigurationId")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("CreatedAt")
                        .HasColumnType("TEXT");

                    // Not unique, so the schema allows more than one active profile.
                    b.Property<bool>("IsActive")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("UpdatedAt")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("LicenseProfile", (string)null);
                });

            // The int key is not nullable. Key generation on insert works as for DomainModel: 0
            // means unsaved.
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

            // Keyed by UserName, a string. Usernames are unique because the key is the primary
            // key, and SQLite's default comparison is case-sensitive for TEXT, so usernames
            // differing only in case are separate rows. GroupId has no foreign key to
            // LocalUserGroup.
            modelBuilder.Entity("ValbeLia.Models.LoginModel", b =>
                {
                    b.Property<string>("UserName")
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    // No relationship is declared, so deleting a LocalUserGroup leaves logins with
                    // its id in place.
                    b.Property<int>("GroupId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Password")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.HasKey("UserName");

                    b.ToTable("Login", (string)null);
                });

            // Master license. The times here are 64-bit integers, unlike the DateTimeOffset text
            // columns on AssignedLicense and LicenseProfile, except RevokedAt.
            modelBuilder.Entity("ValbeLia.Models.MasterLicenseModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("ALLOWED_BROWSER_CONNECTIONS_MAX")
                        .HasColumnType("INTEGER");

                    b.Property<long?>("AtherInstanceModelId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("CAPABILITIES")
                        .HasColumnType("TEXT");

                    b.Property<long>("CreatedAt")
                        .HasColumnType("INTEGER");

                    // Nullable, so a license with no expiry is stored as NULL.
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

                    b.Property<string>("QUANTITIES")
                        .HasMaxLength(1000)
                        .HasColumnType("TEXT");

                    // The only DateTimeOffset in this table. It is stored as TEXT.
                    b.Property<DateTimeOffset?>("RevokedAt")
                        .HasColumnType("TEXT");

                    b.Property<string>("SIGNATURE_BASE64")
                        .HasColumnType("TEXT");

                    b.Property<long>("UpdatedAt")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("MasterLicense", (string)null);
                });

            // External endpoint record. It has no relationships.
            modelBuilder.Entity("ValbeLia.Models.NmosEndpointModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("BaseUrl")
                        .IsRequired()
                        .HasMaxLength(500)
                        .HasColumnType("TEXT");

                    // Token text capped at 4000 characters in the model. It is stored as plain
                    // TEXT.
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

            // Destination of an outbound stream. It cascades with its stream.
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

            // Outbound stream. Its link to an inbound stream is optional and declares no OnDelete,
            // so Entity Framework's default for optional relationships applies. Tracked dependents
            // have the key nulled client-side, and the database itself takes no action.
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

                    // Nullable, so an outbound stream can exist without an inbound stream.
                    b.Property<long?>("InboundStreamModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PacketTimeMicroseconds")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("PlcEnabled")
                        .HasColumnType("INTEGER");

                    // The PLC settings repeat on OutboundStream, OutputDeviceAudio,
                    // PacketForwardingStream and AudioRecording, with the same names and types.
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

            // Output-device audio configuration. It has no foreign key to the link, so it is not
            // cascaded.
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

            // Destination of a packet-forwarding stream. It cascades with the stream.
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

                    // JSON capped at 2000 characters in the model and not parsed by the database.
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

            // Packet-forwarding stream. SampleRate and PacketTimeMicroseconds are nullable here,
            // but non-nullable on the other stream tables. Code must handle NULL for them on this
            // table.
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

                    b.Property<bool>("DisabledByLicense")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Enabled")
                        .HasColumnType("INTEGER");

                    // A JSON-encoded value capped at 500 characters in the model.
                    b.Property<string>("IdBytesJson")
                        .HasMaxLength(500)
                        .HasColumnType("TEXT");

                    b.Property<int>("JitterMilliseconds")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Kind")
                        .HasColumnType("INTEGER");

                    b.Property<string>("MulticastSenderIp")
                        .HasMaxLength(45)
                        .HasColumnType("TEXT");

                    b.Property<int>("NumberOfChannels")
                        .HasColumnType("INTEGER");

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

                    // SessionId is a uint here and a long on DuplexStream and InboundStream.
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

            // Panel configuration. The key is a non-nullable long, unlike most entities. The
            // JsonPropertyName annotation only affects JSON-mapped use of the property. The column
            // name stays Id.
            modelBuilder.Entity("ValbeLia.Models.PanelConfigurationModel", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("DisabledByLicense")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Enabled")
                        .HasColumnType("INTEGER");

                    // Both stream links are optional with no OnDelete, so the database takes no
                    // action when either stream is deleted.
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

            // Links a panel key to an audio entity. The relationships use the nullable
            // AudioEntityId and PanelKeyId columns. AudioEntityModelId and PanelKeyModelId are
            // separate plain int columns, not part of any foreign key.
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

                    // Optional with no OnDelete. Deleting a PanelKey or AudioEntity leaves no
                    // database action on these rows.
                    b.Property<long?>("PanelKeyId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PanelKeyModelId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("AudioEntityId");

                    b.HasIndex("PanelKeyId");

                    b.ToTable("PanelKeyAudioEntity", (string)null);
                });

            // Panel key. It cascades from its PanelConfiguration, and KeyPosition has no
            // uniqueness within a panel.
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

            // Category of a party line. The unique (party line, category) index stops the same
            // category from being listed twice for one party line. It cascades with the party
            // line.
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

            // Party line channel link. Talk and listen entities are both optional with Restrict:
            // an AudioEntity referenced as talk or listen cannot be deleted until this row is
            // removed or the column is cleared. The party line side cascades.
            modelBuilder.Entity("ValbeLia.Models.PartyLineChannelAssociationModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long?>("ListenAudioEntityModelId")
                        .HasColumnType("INTEGER");

                    // Nullable, so "no level set" is NULL rather than 0 dB.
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

            // Party line. The transcription settings live on the same row. The text fields are
            // required, so they must be at least an empty string.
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

                    b.Property<bool>("TranscriptionEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<string>("TranscriptionFileFormats")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("TranscriptionHotwords")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("TranscriptionLanguage")
                        .IsRequired()
                        .HasMaxLength(16)
                        .HasColumnType("TEXT");

                    // A REAL column. Any range (for example 0-1) is enforced outside the database,
                    // if at all.
                    b.Property<float>("TranscriptionMinConfidence")
                        .HasColumnType("REAL");

                    b.Property<string>("TranscriptionModelId")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<bool>("TranscriptionPartialResults")
                        .HasColumnType("INTEGER");

                    b.Property<int>("TranscriptionRetentionDays")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("TranscriptionSaveToDisk")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("PartyLine", (string)null);
                });

            // Public key record. KeyVersion is not unique, so several rows can share a version.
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

            // SIP account. It has no declared foreign key to its link, so it is not cascaded.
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

                    b.Property<bool>("DisabledByLicense")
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

                    // Stored as plain TEXT. The schema adds no hashing or encryption.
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

            // Associates a SIP call channel with a source audio entity. Unlike
            // AudioStreamChannelAssociation, deleting the audio entity cascades these rows away.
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

            // Channel mapping between two streams by their uint stream ids. There are no foreign
            // keys, so a mapping can refer to stream ids that no longer exist.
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

            // Routing destination. It cascades with its outgoing stream.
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

            // Incoming routing stream. StreamId is a uint with no unique index.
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

            // Outgoing routing stream. SessionVersion is a uint here but a long on DuplexStream,
            // InboundStream and OutboundStream.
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

            // System-wide settings. There is no constraint limiting this table to a single row.
            modelBuilder.Entity("ValbeLia.Models.SystemConfiguration", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("HiddenFeatures")
                        .HasMaxLength(1000)
                        .HasColumnType("TEXT");

                    // Database default 90. Saving a new row with 0 gets 90, following the same
                    // insert rule as the instance defaults.
                    b.Property<int>("SystemEventRetentionDays")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(90);

                    b.Property<bool>("UseLdap")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("SystemConfiguration", (string)null);
                });

            // System event log. It cascades with its instance. There are three indexes: global
            // time, instance plus time for per-instance timelines, and instance plus boot plus
            // sequence for ordered replay within one boot. None is unique, so the same sequence
            // can be stored twice.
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

                    // Raised, received and timestamp are separate Unix epoch millisecond values.
                    // Only TimestampUnixMs is indexed.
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

                    // Supports time-range queries and retention pruning across all instances.
                    b.HasIndex("TimestampUnixMs");

                    b.HasIndex("AtherInstanceModelId", "TimestampUnixMs");

                    b.HasIndex("AtherInstanceModelId", "BootId", "Sequence");

                    b.ToTable("SystemEvent", (string)null);
                });

            // Tone generator channel. It has no foreign key to its link, and Gain is an integer
            // here.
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

            // Keyword for a transcriber. It cascades with the transcriber and is not unique per
            // phrase.
            modelBuilder.Entity("ValbeLia.Models.TranscriberKeywordModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("DebounceMs")
                        .HasColumnType("INTEGER");

                    b.Property<int>("MaxEditDistance")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Phrase")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<float>("Sensitivity")
                        .HasColumnType("REAL");

                    b.Property<long>("TranscriberModelId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("TranscriberModelId");

                    b.ToTable("TranscriberKeyword", (string)null);
                });

            // Transcriber. The unique (link, SessionId) index allows one transcriber per session
            // within an instance-configuration link. The source audio entity is optional and is
            // set to NULL when that entity is deleted.
            modelBuilder.Entity("ValbeLia.Models.TranscriberModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("AutoStart")
                        .HasColumnType("INTEGER");

                    b.Property<int>("BeamSize")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Enabled")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Engine")
                        .HasColumnType("INTEGER");

                    b.Property<string>("FileFormats")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<float>("HotwordBoost")
                        .HasColumnType("REAL");

                    b.Property<string>("Hotwords")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("IncludePartialsInFiles")
                        .HasColumnType("INTEGER");

                    b.Property<string>("InitialPrompt")
                        .IsRequired()
                        .HasMaxLength(1000)
                        .HasColumnType("TEXT");

                    b.Property<bool>("KeywordMatchPartials")
                        .HasColumnType("INTEGER");

                    b.Property<int>("KeywordMode")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Language")
                        .IsRequired()
                        .HasMaxLength(16)
                        .HasColumnType("TEXT");

                    b.Property<long>("MaxTotalBytes")
                        .HasColumnType("INTEGER");

                    b.Property<float>("MinConfidence")
                        .HasColumnType("REAL");

                    b.Property<string>("ModelId")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<string>("OutputDirectory")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<bool>("PartialResults")
                        .HasColumnType("INTEGER");

                    b.Property<string>("PunctuationModelId")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<int>("RetentionDays")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("SaveToDisk")
                        .HasColumnType("INTEGER");

                    b.Property<long>("SessionId")
                        .HasColumnType("INTEGER");

                    // Nullable, because deleting the source AudioEntity sets it to NULL through
                    // SetNull.
                    b.Property<long?>("SourceAudioEntityModelId")
                        .HasColumnType("INTEGER");

                    b.Property<long>("SplitDurationSeconds")
                        .HasColumnType("INTEGER");

                    b.Property<string>("SpotterModelId")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<int>("Threads")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("TranslateToEnglish")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("VadEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<int>("VadMaxSegmentMs")
                        .HasColumnType("INTEGER");

                    b.Property<int>("VadMinSilenceMs")
                        .HasColumnType("INTEGER");

                    b.Property<int>("VadMinSpeechMs")
                        .HasColumnType("INTEGER");

                    b.Property<int>("VadPaddingMs")
                        .HasColumnType("INTEGER");

                    b.Property<float>("VadThreshold")
                        .HasColumnType("REAL");

                    b.Property<bool>("WordTimestamps")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("SourceAudioEntityModelId");

                    b.HasIndex("AtherInstanceAudioNetworkConfigurationModelId", "SessionId")
                        .IsUnique();

                    b.ToTable("Transcriber", (string)null);
                });

            // Web panel role. The unique index covers
            // (AtherInstanceAudioNetworkConfigurationModelId, Name). That first column is
            // nullable, and SQLite treats NULLs as distinct in unique indexes, so roles with a
            // NULL link are not kept unique by name through this index. Example: two roles both
            // named "ops" with a NULL link are both accepted.
            modelBuilder.Entity("ValbeLia.Models.WebPanelRoleModel", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long?>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    // Required, with Restrict: a configuration cannot be deleted while roles still
                    // reference it.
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

                    // Not unique. Names under the same configuration can repeat across different
                    // links.
                    b.HasIndex("AudioNetworkConfigurationModelId", "Name");

                    b.ToTable("WebPanelRole", (string)null);
                });

            // Grants a role access to a party line. There is one row per role-party line pair, and
            // it cascades when either side is deleted.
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

            // Per-instance state for a web panel user. There is one row per user-instance pair,
            // and it cascades from both.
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

                    // Token capped at 64 characters in the model and stored as plain text.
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

            // Web panel user scoped to a configuration. UserId is unique within one configuration
            // but can repeat across configurations. The configuration side uses Restrict, so a
            // configuration cannot be deleted while it has users.
            modelBuilder.Entity("ValbeLia.Models.WebPanelUserModel", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // A per-user flag. The schema itself does not enforce anything about
                    // passwords.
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

            // Relationship blocks start here. They are declared after all entities so every
            // referenced type exists. The link is removed when either its instance or its
            // configuration is deleted.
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

            // SetNull: deleting a certificate authority clears CertificateAuthorityId on its
            // instances instead of deleting them.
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

            // Restrict: a license profile still referenced by a configuration cannot be deleted.
            modelBuilder.Entity("ValbeLia.Models.AudioNetworkConfigurationModel", b =>
                {
                    b.HasOne("ValbeLia.Models.LicenseProfileModel", null)
                        .WithMany()
                        .HasForeignKey("LicenseProfileModelId")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            modelBuilder.Entity("ValbeLia.Models.AudioRecordingSourceChannelAssociationModel", b =>
                {
                    b.HasOne("ValbeLia.Models.AudioRecordingModel", "AudioRecording")
                        .WithMany("SourceChannelAssociations")
                        .HasForeignKey("AudioRecordingModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // Restrict: an AudioEntity used as a recording source cannot be deleted until
                    // the association is removed.
                    b.HasOne("ValbeLia.Models.AudioEntityModel", "SourceAudioEntity")
                        .WithMany()
                        .HasForeignKey("SourceAudioEntityModelId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation("AudioRecording");

                    b.Navigation("SourceAudioEntity");
                });

            // NoAction on both ends. Both point at AudioEntity, so deleting an entity still
            // referenced as source or destination fails at the database.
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

            modelBuilder.Entity("ValbeLia.Models.DuplexStreamModel", b =>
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

            // NoAction: deleting an authority with issued credentials fails. This differs from the
            // SetNull rule used for instances.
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

            // Membership rows cascade from both the instance and the cluster. Deleting either
            // removes the membership and nothing else.
            modelBuilder.Entity("ValbeLia.Models.IntrameshClusterMemberModel", b =>
                {
                    b.HasOne("ValbeLia.Models.AtherInstanceModel", null)
                        .WithMany()
                        .HasForeignKey("AtherInstanceModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("ValbeLia.Models.IntrameshClusterModel", "Cluster")
                        .WithMany("Members")
                        .HasForeignKey("IntrameshClusterModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Cluster");
                });

            // Clusters cascade from their configuration, and members cascade from the cluster in
            // turn. Deleting a configuration removes its clusters and all their memberships.
            modelBuilder.Entity("ValbeLia.Models.IntrameshClusterModel", b =>
                {
                    b.HasOne("ValbeLia.Models.AudioNetworkConfigurationModel", null)
                        .WithMany()
                        .HasForeignKey("AudioNetworkConfigurationModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.LicenseProfileAllocationModel", b =>
                {
                    b.HasOne("ValbeLia.Models.AtherInstanceModel", null)
                        .WithMany()
                        .HasForeignKey("AtherInstanceModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("ValbeLia.Models.LicenseProfileModel", "LicenseProfile")
                        .WithMany("Allocations")
                        .HasForeignKey("LicenseProfileModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("LicenseProfile");
                });

            modelBuilder.Entity("ValbeLia.Models.OutboundStreamDestinationAddressModel", b =>
                {
                    b.HasOne("ValbeLia.Models.OutboundStreamModel", null)
                        .WithMany("DestinationAddresses")
                        .HasForeignKey("OutboundStreamModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Optional, with no OnDelete. Entity Framework's default ClientSetNull applies, so
            // only tracked entities are nulled and the database does nothing.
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

            // No OnDelete on either optional side, so deleting a referenced key or entity leaves
            // these rows to client-side handling.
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

            // Restrict on talk and listen entities, cascade on the party line. Clearing the entity
            // columns or deleting the party line lets the audio entities be deleted.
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

            // Cascade from AudioEntity, in contrast to the NoAction used on
            // AudioStreamChannelAssociation for the same target.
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

            modelBuilder.Entity("ValbeLia.Models.TranscriberKeywordModel", b =>
                {
                    b.HasOne("ValbeLia.Models.TranscriberModel", "Transcriber")
                        .WithMany("Keywords")
                        .HasForeignKey("TranscriberModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Transcriber");
                });

            // SetNull: the transcriber survives deletion of its source entity, with the source
            // column cleared.
            modelBuilder.Entity("ValbeLia.Models.TranscriberModel", b =>
                {
                    b.HasOne("ValbeLia.Models.AudioEntityModel", "SourceAudioEntity")
                        .WithMany()
                        .HasForeignKey("SourceAudioEntityModelId")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.Navigation("SourceAudioEntity");
                });

            // Cascade from the optional link, and Restrict from the configuration. Deleting a link
            // removes its roles, while deleting a configuration with roles fails.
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

            // Restrict: users must be removed before their configuration can be deleted.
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

            // Navigation-only blocks. These record the collection navigations on principal types
            // and have no effect on the database schema.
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

            // The Members collection on a cluster, paired with the Cluster navigation on a member.
            modelBuilder.Entity("ValbeLia.Models.IntrameshClusterModel", b =>
                {
                    b.Navigation("Members");
                });

            modelBuilder.Entity("ValbeLia.Models.LicenseProfileModel", b =>
                {
                    b.Navigation("Allocations");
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

            modelBuilder.Entity("ValbeLia.Models.TranscriberModel", b =>
                {
                    b.Navigation("Keywords");
                });
#pragma warning restore 612, 618
        }
    }
}
