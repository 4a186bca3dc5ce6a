/*
 * Gives Entity Framework Core the full SQLite schema as it stands once the StreamTransportSettings
 * migration has been applied, so EF Core can compare it with other models when it builds or
 * reverses schema changes. BuildTargetModel fills one ModelBuilder in three passes. The first pass
 * sets each entity's columns, key, indexes and table name. The second adds the foreign-key
 * relationships and their delete rules, and the third adds the collection navigations on the
 * principal side. Entities are named by their full type name as a string, so this model does not
 * depend on the current shape of the model classes, and the later passes reopen entities from the
 * first pass by name and add to them.
 */
#nullable disable

using System;
using Microsoft.EntityFrameworkCore;

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    public partial class StreamTransportSettings : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        /// <inheritdoc />
        protected override void BuildTargetModel(Microsoft.EntityFrameworkCore.ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // This annotation records the EF Core product version beside the model. It is metadata
            // only and creates no table, column or index. The obsolete-member warnings 612 and 618
            // are turned off just above it for the rest of the method.
            modelBuilder
                .HasAnnotation("ProductVersion", "8.0.11");

            // Holds an ACME account: the account key PEM, the account URL, a contact email, the
            // creation time and a staging flag. The unique index on Staging further down limits
            // the table to one row for each flag value.
            modelBuilder.Entity("ValbeLia.Models.AcmeAccountModel", b =>
                {
                    // A null Id on insert leaves the value to SQLite, whose INTEGER primary key
                    // takes the next row id, and EF Core reads that value back into the entity. EF
                    // Core still treats a key as required, so a stored row never has a null Id.
                    // Most entities below use the same nullable long key and follow this rule.
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // The 32000 limit exists only in the model. The column is plain TEXT, SQLite
                    // does not enforce declared lengths, and EF Core does not check lengths on
                    // save, so a longer PEM is stored unchanged. Keeping values within the limit
                    // is left to the code that writes them.
                    b.Property<string>("AccountKeyPem")
                        .HasMaxLength(32000)
                        .HasColumnType("TEXT");

                    b.Property<string>("AccountUrl")
                        .HasMaxLength(500)
                        .HasColumnType("TEXT");

                    // Milliseconds since the Unix epoch, kept in an INTEGER column so that
                    // ordering and range filters run in SQLite as plain number comparisons. A
                    // difference of 60000 between two values is one minute.
                    b.Property<long>("CreatedUnixMs")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Email")
                        .HasMaxLength(320)
                        .HasColumnType("TEXT");

                    // SQLite has no boolean type, so EF Core stores false as 0 and true as 1 in
                    // this INTEGER column. Every bool property in this model is mapped this way.
                    b.Property<bool>("Staging")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    // This unique index is over a boolean, so the table holds at most two rows:
                    // one with Staging = 0 and one with Staging = 1. A second staging account
                    // fails with a unique-constraint error instead of being added. Code that
                    // replaces an account has to update or delete the existing row first.
                    b.HasIndex("Staging")
                        .IsUnique();

                    // Casting null to string picks the ToTable overload that takes a schema name.
                    // A null schema leaves the table without a schema qualifier, which matches
                    // SQLite because it has no schemas. Every table in this model is mapped the
                    // same way.
                    b.ToTable("AcmeAccount", (string)null);
                });

            // Maps a directory group name and a section to an integer access level. No index
            // exists besides the key, so nothing in the schema stops two rows with the same group
            // name and section.
            modelBuilder.Entity("ValbeLia.Models.ActiveDirectoryGroupModel", b =>
                {
                    // This key is a nullable int rather than a long, so its range ends at
                    // int.MaxValue (2147483647). A null value on insert still lets SQLite assign
                    // the key.
                    b.Property<int?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("AccessLevel")
                        .HasColumnType("INTEGER");

                    // IsRequired makes the column NOT NULL, which rejects null but still accepts
                    // an empty string. In this model only the IsRequired calls mark string columns
                    // NOT NULL; any string without one accepts null.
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

            // Installation identity settings: a name, contact, URL, an installation id, a hardware
            // id and whether to announce on the network. Nothing in the schema limits the table to
            // a single row.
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

                    // InstallationId is the only NOT NULL text column here. Its 32-character cap
                    // is kept in the model only, because SQLite leaves TEXT length unchecked.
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

            // Stores licenses with their raw bytes, connection and browser-connection counts,
            // capability and quantity text, a master license id and an optional instance id.
            // Column names match the upper-case property names exactly, so raw SQL must use
            // LICENSE_ID, not LicenseId.
            modelBuilder.Entity("ValbeLia.Models.AssignedLicenseModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("ALLOWED_BROWSER_CONNECTIONS")
                        .HasColumnType("INTEGER");

                    // This column is nullable and no relationship in this model uses it, so the
                    // database puts no foreign key on it. A value that matches no AtherInstance
                    // row is accepted, and deleting an instance leaves the value unchanged.
                    b.Property<long?>("AtherInstanceModelId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("CAPABILITIES")
                        .HasColumnType("TEXT");

                    // The SQLite provider stores a DateTimeOffset as TEXT. It cannot translate
                    // comparisons or ordering on DateTimeOffset columns into SQL, so LINQ filters
                    // or sorts on CreatedAt have to run after the rows are loaded.
                    b.Property<DateTimeOffset>("CreatedAt")
                        .HasColumnType("TEXT");

                    // BLOB keeps the license bytes exactly as given, with no text encoding. The
                    // column is nullable, so a row can exist without any license bytes.
                    b.Property<byte[]>("LICENSE_BLOB")
                        .HasColumnType("BLOB");

                    // LICENSE_ID is NOT NULL but has no unique index, so the same license id can
                    // appear on several rows.
                    b.Property<string>("LICENSE_ID")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // This is a plain integer column. No relationship to MasterLicense uses it, so
                    // it is not a foreign key and no index serves lookups by it.
                    b.Property<long>("MasterLicenseModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("NUMBER_OF_CONNECTIONS")
                        .HasColumnType("INTEGER");

                    b.Property<string>("QUANTITIES")
                        .HasMaxLength(1000)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("AssignedLicense", (string)null);
                });

            // A join row that links one AtherInstance to one AudioNetworkConfiguration and records
            // what was last applied: a time, a version number and a byte snapshot. Many stream,
            // rule and role tables point at this row through a column named
            // AtherInstanceAudioNetworkConfigurationModelId.
            modelBuilder.Entity("ValbeLia.Models.AtherInstanceAudioNetworkConfigurationModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AtherInstanceModelId")
                        .HasColumnType("INTEGER");

                    b.Property<long>("AudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    // A null value means no apply time is recorded. Because this is a
                    // DateTimeOffset stored as TEXT, it has the same SQLite query limits as
                    // AssignedLicense.CreatedAt.
                    b.Property<DateTimeOffset?>("LastAppliedAt")
                        .HasColumnType("TEXT");

                    b.Property<long?>("LastAppliedConfigurationVersion")
                        .HasColumnType("INTEGER");

                    // The raw bytes of the last applied state. The column is nullable and has no
                    // size cap in the model, so a large snapshot simply makes the row larger.
                    b.Property<byte[]>("LastAppliedSnapshot")
                        .HasColumnType("BLOB");

                    b.HasKey("Id");

                    // Each foreign key has its own index, so the cascades from AtherInstance and
                    // from AudioNetworkConfiguration find dependent rows without a table scan. No
                    // unique index covers the pair, so more than one row may link the same
                    // instance and configuration.
                    b.HasIndex("AtherInstanceModelId");

                    b.HasIndex("AudioNetworkConfigurationModelId");

                    b.ToTable("AtherInstanceAudioNetworkConfiguration", (string)null);
                });

            // Audio devices reported for an instance, one row per device, with channel counts,
            // sample rates, native formats and default-device flags. These rows are deleted with
            // their AtherInstance through a cascade declared further down.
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

                    // The supported sample rates are stored as a JSON string of up to 2000
                    // characters. SQLite sees only text, so filtering on a single rate means
                    // loading and parsing the JSON in code.
                    b.Property<string>("SampleRatesJson")
                        .HasMaxLength(2000)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    // This index serves both the cascade from a deleted instance and the query for
                    // all devices of one instance.
                    b.HasIndex("AtherInstanceModelId");

                    b.ToTable("AtherInstanceInputAudioDevice", (string)null);
                });

            // The central instance row holds network addresses and ports, audio and PTP settings,
            // gRPC and NMOS options, TLS material and timing values. Most other tables point at
            // it. Several columns have database defaults that SQLite fills in when EF Core leaves
            // the column out of an insert.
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

                    // NOT NULL text: an insert without AudioInterfaceAddress fails in the
                    // database, but an empty string is accepted.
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

                    // An optional link to a CertificateAuthority row. The SetNull rule further
                    // down writes null here when that authority is deleted, so the column never
                    // keeps the id of a deleted authority.
                    b.Property<long?>("CertificateAuthorityId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("FeatureOverrides")
                        .HasMaxLength(1000)
                        .HasColumnType("TEXT");

                    // ValueGeneratedOnAdd together with a database default of 18 makes EF Core
                    // leave this column out of an insert whenever the property holds the CLR
                    // default. For example, a new instance with ForwardingLeadMs = 0 is inserted
                    // without the column, SQLite stores 18, and EF Core reads 18 back. A real 0
                    // can only be stored by a later update.
                    b.Property<int>("ForwardingLeadMs")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(18);

                    // API key text of up to 1000 characters, nullable and stored as written.
                    // GrpcApiKeyId is a separate nullable column, and nothing in the schema
                    // requires both to be set together.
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

                    // A nullable int, so null and 0 are different values. Unlike the port columns
                    // below that have defaults, it has no database default.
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

                    // Defaults to 5001 by the same rule as ForwardingLeadMs, so leaving it at 0 on
                    // insert stores 5001.
                    b.Property<int>("NmosControllerFacadePort")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(5001);

                    b.Property<bool>("NmosEnabled")
                        .HasColumnType("INTEGER");

                    // Defaults to 50055 when the value is left at 0 on insert.
                    b.Property<int>("NmosEventsPort")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(50055);

                    // Defaults to 50054 when the value is left at 0 on insert. No unique index
                    // covers the port columns, so the schema does not stop them from holding equal
                    // values.
                    b.Property<int>("NmosPort")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(50054);

                    b.Property<bool>("NmosUseTls")
                        .HasColumnType("INTEGER");

                    b.Property<int>("OutboundJitterMs")
                        .HasColumnType("INTEGER");

                    // A nullable bool gives three states: null, 0 and 1. A LINQ filter
                    // PersistConfiguration == false translates to a comparison with 0, so it does
                    // not return rows where the value is null.
                    b.Property<bool?>("PersistConfiguration")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("PlayoutDelayAuto")
                        .HasColumnType("INTEGER");

                    // Defaults to 18 when the value is left at 0 on insert. PlayoutDelayAuto is a
                    // separate column, and the schema stores both values independently.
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

                    // Stays null until a retrieval time is stored. As a DateTimeOffset in TEXT, it
                    // cannot be compared or ordered inside SQLite queries.
                    b.Property<DateTimeOffset?>("PublicIpRetrievedAt")
                        .HasColumnType("TEXT");

                    // Defaults to 20 when the value is left at 0 on insert, by the same rule as
                    // ForwardingLeadMs.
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

                    // Nullable, so an instance can have no SIP port at all, and null is a
                    // different value from 0.
                    b.Property<int?>("SipPort")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SyncInterval")
                        .HasColumnType("INTEGER");

                    // PEM text whose 32000-character limit exists only in the model, as with the
                    // other PEM columns.
                    b.Property<string>("TlsCaCertificatePem")
                        .HasMaxLength(32000)
                        .HasColumnType("TEXT");

                    b.Property<int>("WebRtcUdpPort")
                        .HasColumnType("INTEGER");

                    b.Property<int>("WsPort")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    // This index covers the CertificateAuthority foreign key, so SQLite can find
                    // the instances of a deleted authority quickly when it applies SetNull.
                    b.HasIndex("CertificateAuthorityId");

                    // Two instances cannot share a GrpcUri, so a second insert or update with the
                    // same value fails. SQLite compares TEXT here with its default BINARY
                    // collation, so values that differ only in letter case count as different
                    // URIs.
                    b.HasIndex("GrpcUri")
                        .IsUnique();

                    b.ToTable("AtherInstance", (string)null);
                });

            // Network interface addresses of an instance. IpAddress is NOT NULL, InterfaceName may
            // be null, and the rows are deleted with their instance through a cascade declared
            // below.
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

            // Same column layout as the input-device table, but in a separate table. These rows
            // are deleted with their instance through a separate cascade.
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

            // One addressable audio channel in an instance configuration, identified by session,
            // entity type, channel index and direction, with a required label. Several association
            // tables point at these rows, each with a different delete rule declared further down.
            modelBuilder.Entity("ValbeLia.Models.AudioEntityModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // A plain column: no relationship in this model uses it. Deleting the
                    // configuration link row therefore does not remove these entities through the
                    // database.
                    b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("AudioDirection")
                        .HasColumnType("INTEGER");

                    // A uint is stored in SQLite's 64-bit INTEGER, which holds the whole uint
                    // range, so 4294967295 is stored and read back unchanged.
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

                    // Unique across five columns, so two entities clash only when all five values
                    // match. For example, (configuration 5, session 1, type 0, channel 2,
                    // direction 0) and the same values with direction 1 can both exist, but a
                    // second row with direction 0 is rejected. Because the configuration column
                    // comes first, this index also serves lookups by configuration alone.
                    b.HasIndex("AtherInstanceAudioNetworkConfigurationModelId", "SessionId", "EntityType", "ChannelIndex", "AudioDirection")
                        .IsUnique();

                    b.ToTable("AudioEntity", (string)null);
                });

            // A playable audio file with its location, gain, start time, duration, channel count,
            // and flags for auto-play, repeat and mesh-wide use. No index or relationship covers
            // the configuration column, so the database does not remove these rows with their
            // configuration.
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

                    // Gain is a whole number here, unlike the REAL gain columns of the recording,
                    // SIP and mapping tables, so this table cannot store a fractional gain.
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

            // A named audio network configuration. Instances join it through
            // AtherInstanceAudioNetworkConfiguration, while clusters, web panel users and roles
            // point at it directly.
            modelBuilder.Entity("ValbeLia.Models.AudioNetworkConfigurationModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IntrameshEnabled")
                        .HasColumnType("INTEGER");

                    // An optional license profile link. The Restrict rule below makes SQLite
                    // refuse to delete a LicenseProfile while any configuration still points to
                    // it, so this link has to be cleared first.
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

            // Settings for a recording: target path, format, sample rate, channel count, size and
            // duration limits, file splitting, a time-reference flag and loss-concealment options.
            // Its source channels are stored in AudioRecordingSourceChannelAssociation.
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

                    // These limits are 64-bit integers with no range constraint in the schema, so
                    // 0 or negative values are stored as given.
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

                    // RecordingId is a plain integer with no unique index, so the schema allows
                    // two rows with the same value.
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

            // Maps one source audio entity to one channel index of a recording, with a gain
            // factor.
            modelBuilder.Entity("ValbeLia.Models.AudioRecordingSourceChannelAssociationModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AudioRecordingModelId")
                        .HasColumnType("INTEGER");

                    // Gain is a float stored as REAL, so fractional values such as 0.5 are stored
                    // and read back.
                    b.Property<float>("Gain")
                        .HasColumnType("REAL");

                    b.Property<int>("RecordingChannelIndex")
                        .HasColumnType("INTEGER");

                    b.Property<long>("SourceAudioEntityModelId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    // Both foreign keys are indexed. The cascade from a deleted recording and the
                    // Restrict check on a deleted audio entity each look up rows by one of these
                    // columns.
                    b.HasIndex("AudioRecordingModelId");

                    b.HasIndex("SourceAudioEntityModelId");

                    b.ToTable("AudioRecordingSourceChannelAssociation", (string)null);
                });

            // Connects a source audio entity to a destination audio entity with a gain. Both ends
            // point at AudioEntity with NoAction, so deleting either entity does not remove the
            // association through the database.
            modelBuilder.Entity("ValbeLia.Models.AudioStreamChannelAssociationModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("DestinationEntityId")
                        .HasColumnType("INTEGER");

                    // Gain is a 64-bit integer here, so this association stores whole-number gains
                    // only.
                    b.Property<long>("Gain")
                        .HasColumnType("INTEGER");

                    b.Property<long>("SourceEntityId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("DestinationEntityId");

                    b.HasIndex("SourceEntityId");

                    b.ToTable("AudioStreamChannelAssociation", (string)null);
                });

            // A rule stored as a JSON document, with an enabled flag. It belongs to one instance
            // configuration link and is deleted with it through a cascade.
            modelBuilder.Entity("ValbeLia.Models.AutomationRuleModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Enabled")
                        .HasColumnType("INTEGER");

                    // NOT NULL TEXT with no length limit, so the JSON can be any size. An empty
                    // string still satisfies the constraint.
                    b.Property<string>("RuleDefinitionJson")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("AtherInstanceAudioNetworkConfigurationModelId");

                    b.ToTable("AutomationRule", (string)null);
                });

            // Certificate authorities with certificate PEM, an optional private key PEM, subject,
            // fingerprint, expiry in Unix milliseconds and a default flag. Instances and gRPC
            // credentials point at these rows, each with its own delete rule.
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

                    // No unique or filtered index covers IsDefault, so the schema allows several
                    // rows with IsDefault = 1 at the same time. Keeping a single default is up to
                    // the code that writes the rows.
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

                    // The fingerprint is NOT NULL but not unique, so the same certificate can be
                    // stored twice.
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

            // LDAP domain settings: base DN, domain name, server address and port.
            modelBuilder.Entity("ValbeLia.Models.DomainModel", b =>
                {
                    // A non-nullable long key, so EF Core treats 0 as not set. An entity with Id =
                    // 0 gets a key assigned by SQLite on insert. A non-zero Id is inserted as
                    // given and fails if that key is already taken.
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

            // A two-way stream in one instance configuration. It has separate send and receive
            // addresses, interfaces, ports and transport options, plus codec, channels, sample
            // rate, packet time, clock reference and session data.
            modelBuilder.Entity("ValbeLia.Models.DuplexStreamModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // Unlike several other stream tables, this column is backed by a cascading
                    // foreign key declared below, so duplex streams are deleted with their
                    // configuration link.
                    b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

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

                    b.Property<int>("PacketTimeMicroseconds")
                        .HasColumnType("INTEGER");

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

                    // SRT settings as JSON text of up to 2000 characters, stored separately for
                    // the receive and send directions. Null means no settings are stored.
                    b.Property<string>("ReceiveSrtSettingsJson")
                        .HasMaxLength(2000)
                        .HasColumnType("TEXT");

                    // Short text of up to 20 characters in the model only. SQLite does not limit
                    // it to a set of values, so any string is accepted.
                    b.Property<string>("ReceiveTcpRole")
                        .HasMaxLength(20)
                        .HasColumnType("TEXT");

                    b.Property<string>("ReceiveTransportProtocol")
                        .HasMaxLength(20)
                        .HasColumnType("TEXT");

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

                    b.Property<string>("SendSrtSettingsJson")
                        .HasMaxLength(2000)
                        .HasColumnType("TEXT");

                    b.Property<string>("SendTcpRole")
                        .HasMaxLength(20)
                        .HasColumnType("TEXT");

                    b.Property<string>("SendTransportProtocol")
                        .HasMaxLength(20)
                        .HasColumnType("TEXT");

                    b.Property<long>("SessionId")
                        .HasColumnType("INTEGER");

                    b.Property<long>("SessionVersion")
                        .HasColumnType("INTEGER");

                    b.Property<string>("StreamName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    // Unique per configuration and session. For example, two duplex streams in
                    // configuration 3 cannot both use session 7, but configuration 4 can also use
                    // session 7. Because the configuration column comes first, this index also
                    // serves the cascade from the configuration link.
                    b.HasIndex("AtherInstanceAudioNetworkConfigurationModelId", "SessionId")
                        .IsUnique();

                    b.ToTable("DuplexStream", (string)null);
                });

            // Per-instance access to a gRPC credential: whether access is allowed, the API key and
            // key id, the last error, and when access was provisioned.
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

                    // EF Core adds an index for a foreign key only when no other index starts with
                    // that column. The unique index below starts with GrpcCredentialModelId, so
                    // only AtherInstanceModelId needs its own index.
                    b.HasIndex("AtherInstanceModelId");

                    // One row per credential and instance: a second access row for the same pair
                    // is rejected.
                    b.HasIndex("GrpcCredentialModelId", "AtherInstanceModelId")
                        .IsUnique();

                    b.ToTable("GrpcCredentialAccess", (string)null);
                });

            // Certificates for gRPC use, with owner kind and name, role, source, serial number,
            // fingerprint, validity and revocation times, and PEM material. Each can optionally be
            // tied to a certificate authority.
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

                    // A non-unique composite index for lookups by owner kind and then owner name.
                    // One owner can hold several credentials, and the index also serves queries on
                    // OwnerKind alone.
                    b.HasIndex("OwnerKind", "OwnerName");

                    b.ToTable("GrpcCredential", (string)null);
                });

            // An HTTP auth profile stored as a JSON definition for one instance configuration
            // link. Its foreign key column is named InstanceAudioNetworkConfigurationModelId,
            // without the Ather prefix used in other tables, and raw SQL has to use that name.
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

            // Labels for an inbound stream, stored as 64-bit integers rather than text. The table
            // name keeps the Model suffix, unlike most tables here, so SQL must use
            // InboundChannelConfigurationModel.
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

            // An inbound stream with remote address and port, local interface, codec, sample rate,
            // packet time, clock reference, session data and transport options. Its channel
            // labels, outbound streams and panels point back at it.
            modelBuilder.Entity("ValbeLia.Models.InboundStreamModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // No relationship or index covers this column, so the database does not remove
                    // inbound streams with their configuration link.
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

                    b.Property<string>("SrtSettingsJson")
                        .HasMaxLength(2000)
                        .HasColumnType("TEXT");

                    b.Property<string>("StreamName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<string>("TcpRole")
                        .HasMaxLength(20)
                        .HasColumnType("TEXT");

                    b.Property<string>("TransportProtocol")
                        .HasMaxLength(20)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("InboundStream", (string)null);
                });

            // A stream fed from a local audio device, identified by device id and session, with a
            // sample rate and flags.
            modelBuilder.Entity("ValbeLia.Models.InputDeviceAudioStreamModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // This column and DeviceId are plain integers with no relationship, so neither
                    // is checked against another table.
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

            // Web panel state for one instance: public hostname, exposure flag, details of the
            // issued certificate, a pending order with its TXT record name and value, and the last
            // error.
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

                    // Unique on the instance column, so each instance has at most one panel row,
                    // and a second row for the same instance is rejected.
                    b.HasIndex("AtherInstanceModelId")
                        .IsUnique();

                    b.ToTable("InstanceWebPanel", (string)null);
                });

            // Records that an instance is a member of an intramesh cluster.
            modelBuilder.Entity("ValbeLia.Models.IntrameshClusterMemberModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AtherInstanceModelId")
                        .HasColumnType("INTEGER");

                    b.Property<long>("IntrameshClusterModelId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    // Same index rule as for gRPC credential access: the unique pair index below
                    // starts with the cluster column, so the instance column gets its own index
                    // for the cascade from a deleted instance.
                    b.HasIndex("AtherInstanceModelId");

                    // An instance can join a given cluster only once, but it can join several
                    // different clusters.
                    b.HasIndex("IntrameshClusterModelId", "AtherInstanceModelId")
                        .IsUnique();

                    b.ToTable("IntrameshClusterMember", (string)null);
                });

            // A named cluster in one audio network configuration, deleted with that configuration.
            modelBuilder.Entity("ValbeLia.Models.IntrameshClusterModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("AudioNetworkConfigurationModelId");

                    b.ToTable("IntrameshCluster", (string)null);
                });

            // Quantities allocated from a license profile to one instance, stored as text of up to
            // 1000 characters.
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

                    // One allocation per profile and instance. The separate instance index exists
                    // for the same reason as in the membership table.
                    b.HasIndex("LicenseProfileModelId", "AtherInstanceModelId")
                        .IsUnique();

                    b.ToTable("LicenseProfileAllocation", (string)null);
                });

            // A license profile with a name, an active flag, an activation time and creation and
            // update times.
            modelBuilder.Entity("ValbeLia.Models.LicenseProfileModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset?>("ActivatedAt")
                        .HasColumnType("TEXT");

                    // ActiveConfigurationId is a plain nullable integer, not a foreign key in this
                    // model, so it can hold an id that matches no row.
                    b.Property<long?>("ActiveConfigurationId")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("CreatedAt")
                        .HasColumnType("TEXT");

                    // IsActive has no unique index, so the schema allows several profiles to be
                    // active at once.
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

            // Local user groups keyed by a non-nullable int. A GroupId of 0 on insert lets SQLite
            // assign the value.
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
                    // The user name is the key and has no value generation, so code must set it
                    // before insert, and a second login with the same name violates the primary
                    // key. Under SQLite's BINARY comparison, 'Operator' and 'operator' are
                    // different keys.
                    b.Property<string>("UserName")
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    // GroupId is not a foreign key to LocalUserGroup in this model, so a login can
                    // name a group id that does not exist.
                    b.Property<int>("GroupId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Password")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.HasKey("UserName");

                    b.ToTable("Login", (string)null);
                });

            // Master licenses with issuer, key version, signature, raw license bytes, capability
            // and quantity text, maximum connection counts, a validity flag, expiry, revocation,
            // and creation and update times.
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

                    // CreatedAt and UpdatedAt are 64-bit integers here, while
                    // AssignedLicense.CreatedAt is a DateTimeOffset in TEXT. Comparing the two
                    // tables on these columns needs a conversion.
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

                    b.Property<string>("QUANTITIES")
                        .HasMaxLength(1000)
                        .HasColumnType("TEXT");

                    // RevokedAt is a DateTimeOffset in TEXT, unlike the integer times beside it,
                    // so it has the SQLite provider's query limits for that type.
                    b.Property<DateTimeOffset?>("RevokedAt")
                        .HasColumnType("TEXT");

                    b.Property<string>("SIGNATURE_BASE64")
                        .HasColumnType("TEXT");

                    b.Property<long>("UpdatedAt")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("MasterLicense", (string)null);
                });

            // Named NMOS endpoints with a kind, a base URL and an optional bearer token of up to
            // 4000 characters.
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

            // One destination of an outbound stream: target address and port, local interface and
            // transport options. Destinations are deleted with their outbound stream.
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

                    b.HasIndex("OutboundStreamModelId");

                    b.ToTable("OutboundStreamDestinationAddress", (string)null);
                });

            // An outbound stream with codec, sample rate, packet time, loss-concealment settings
            // and session data, optionally tied to an inbound stream.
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

                    // An optional inbound stream link. The relationship below sets no delete rule,
                    // so EF Core's default for optional links applies. The database neither
                    // deletes these rows nor clears the link when the inbound stream is deleted.
                    b.Property<long?>("InboundStreamModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PacketTimeMicroseconds")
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

            // Audio sent to a local output device, with device id, sample rate, session, stream
            // name and loss-concealment settings.
            modelBuilder.Entity("ValbeLia.Models.OutputDeviceAudioModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // No relationship covers this column, so the database does not delete these
                    // rows with their configuration link.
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

            // One destination of a packet-forwarding stream, deleted with its stream.
            modelBuilder.Entity("ValbeLia.Models.PacketForwardingDestinationAddressModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // DestinationInterfaceAddress is nullable here while IpAddress is NOT NULL, so
                    // a destination may leave out the interface.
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

            // A packet-forwarding stream with a source address and port, transport, jitter, clock,
            // channel and loss-concealment settings. Its destinations are stored in
            // PacketForwardingDestinationAddress.
            modelBuilder.Entity("ValbeLia.Models.PacketForwardingStreamModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // No relationship covers this column, so the database does not delete
                    // forwarding streams with their configuration link.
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

                    // IdBytesJson holds JSON text of up to 500 characters, which SQLite treats as
                    // plain text.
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

                    // PacketTimeMicroseconds and SampleRate are nullable here, unlike in the other
                    // stream tables, so code that reads them has to handle null.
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

                    // SessionId is a uint here while several other stream tables use long, so
                    // comparing sessions across those tables needs a conversion.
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

            // Panel configuration with separate talk and listen settings for codec, port, sample
            // rate and packet time, a key count, and optional links to an inbound and an outbound
            // stream.
            modelBuilder.Entity("ValbeLia.Models.PanelConfigurationModel", b =>
                {
                    // A non-nullable long key, so Id = 0 on insert lets SQLite assign the key. The
                    // Relational:JsonPropertyName annotation names the property 'id' for JSON
                    // mapping. The table column keeps the property name Id.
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

                    // NumberOfKeys is stored on its own, and nothing in the schema ties it to the
                    // number of PanelKey rows for the panel.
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

            // Links a panel key to an audio entity with a direction.
            modelBuilder.Entity("ValbeLia.Models.PanelKeyAudioEntityModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // The relationships below use AudioEntityId and PanelKeyId, which are both
                    // nullable. The int columns AudioEntityModelId and PanelKeyModelId are plain
                    // values that no relationship in this model uses.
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

                    // These indexes on the two nullable foreign keys support lookups from either
                    // side. A row with both keys null is allowed.
                    b.HasIndex("AudioEntityId");

                    b.HasIndex("PanelKeyId");

                    b.ToTable("PanelKeyAudioEntity", (string)null);
                });

            // A panel key with a label, a position and an activation mode.
            modelBuilder.Entity("ValbeLia.Models.PanelKeyModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("Activation")
                        .HasColumnType("INTEGER");

                    // KeyPosition has no unique index, so the schema allows two keys of one panel
                    // to share a position.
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

            // A category name attached to a party line.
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

            // Connects a party line to an optional listen audio entity and an optional talk audio
            // entity, with an optional listen level.
            modelBuilder.Entity("ValbeLia.Models.PartyLineChannelAssociationModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long?>("ListenAudioEntityModelId")
                        .HasColumnType("INTEGER");

                    // ListenDbLevel is a nullable whole number, so null and 0 are different
                    // values.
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

            // A labelled party line with an optional page, a mesh-wide flag and transcription
            // settings: language, model id, minimum confidence, hotwords, file formats, retention
            // and flags.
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

                    // NOT NULL TEXT with no length limit. The format list is stored as one string,
                    // and an empty string satisfies the constraint.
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

                    // The minimum confidence is a float stored as REAL.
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

            // Public keys with a key version, algorithm, PEM text, creation time and active flag.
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

                    // KeyVersion is NOT NULL but not unique, and IsActive has no unique index, so
                    // the schema allows several keys with one version or several active keys.
                    b.Property<string>("KeyVersion")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("PublicKeyPem")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("PublicKey", (string)null);
                });

            // A redundancy cluster in one configuration that names active, standby and witness
            // instances, with a hold time and an optional virtual IP of up to 64 characters.
            modelBuilder.Entity("ValbeLia.Models.RedundancyClusterModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // The active, standby and witness ids are plain integers with no relationship
                    // in this model. Deleting an instance leaves them unchanged; only the
                    // configuration link cascades.
                    b.Property<long>("ActiveInstanceId")
                        .HasColumnType("INTEGER");

                    b.Property<long>("AudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("HoldMs")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<long>("StandbyInstanceId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("VirtualIp")
                        .HasMaxLength(64)
                        .HasColumnType("TEXT");

                    b.Property<long>("WitnessInstanceId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("AudioNetworkConfigurationModelId");

                    b.ToTable("RedundancyCluster", (string)null);
                });

            // A SIP account with user name, password, domain, display name, outbound proxy, port,
            // transport, session, allow list and flags for auto-answer and registration.
            modelBuilder.Entity("ValbeLia.Models.SipAccountModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // AllowList is NOT NULL TEXT with no length limit, so an empty list has to be
                    // stored as an empty string, not as null.
                    b.Property<string>("AllowList")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // No relationship covers this column, so the database does not delete SIP
                    // accounts with their configuration link.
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

            // Maps a source audio entity to a transmit channel of a SIP session with a REAL gain.
            // Deleting the source entity deletes the mapping through a cascade.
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

            // Maps a channel of an incoming stream to a channel of an outgoing stream by stream id
            // and channel index, with a float gain.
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

                    // The incoming and outgoing stream ids are uint values with no relationship,
                    // so code matches them to streams; no foreign keys do.
                    b.Property<uint>("IncomingStreamId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("OutgoingChannelIndex")
                        .HasColumnType("INTEGER");

                    b.Property<uint>("OutgoingStreamId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("StreamChannelMapping", (string)null);
                });

            // A destination of a routed outgoing stream, deleted with that stream.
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

                    // The foreign key to StreamRoutingOutgoingStream. The index below serves the
                    // cascade from a deleted outgoing stream.
                    b.Property<long>("StreamRoutingOutgoingStreamModelId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("StreamRoutingOutgoingStreamModelId");

                    b.ToTable("StreamRoutingDestinationAddress", (string)null);
                });

            // An incoming routed stream with source address and port, codec, channels, sample
            // rate, packet time, stream id, name, interface, transport and channel labels as JSON.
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

                    // StreamId has no unique index, so the schema allows two incoming streams with
                    // the same id.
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

            // An outgoing routed stream with codec, channels, sample rate, packet time, stream id,
            // session version and channel labels. Its destinations are stored in
            // StreamRoutingDestinationAddress.
            modelBuilder.Entity("ValbeLia.Models.StreamRoutingOutgoingStreamModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // No relationship covers this column, so the database does not delete routed
                    // streams with their configuration link.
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

            // System-wide settings: hidden features text, event retention days and whether LDAP is
            // used.
            modelBuilder.Entity("ValbeLia.Models.SystemConfiguration", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("HiddenFeatures")
                        .HasMaxLength(1000)
                        .HasColumnType("TEXT");

                    // Defaults to 90 when the value is left at 0 on insert, by the same
                    // database-default rule as the instance ports. A retention of 0 can only be
                    // stored by a later update.
                    b.Property<int>("SystemEventRetentionDays")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(90);

                    b.Property<bool>("UseLdap")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("SystemConfiguration", (string)null);
                });

            // Events raised by an instance, with severity, category, kind, entity type, title,
            // detail, condition id, boot id, sequence, session and three Unix millisecond times.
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

                    // Serves queries across all instances that filter or order by event time, such
                    // as selecting events before a cut-off time.
                    b.HasIndex("TimestampUnixMs");

                    // Serves the events of one instance in time order. Because it starts with
                    // AtherInstanceModelId, it also covers the foreign key, so EF Core adds no
                    // separate instance index for this table.
                    b.HasIndex("AtherInstanceModelId", "TimestampUnixMs");

                    // Not unique, so a repeated instance, boot and sequence combination is stored
                    // rather than rejected. The index speeds up finding the events of one boot in
                    // sequence order.
                    b.HasIndex("AtherInstanceModelId", "BootId", "Sequence");

                    b.ToTable("SystemEvent", (string)null);
                });

            // A tone generator with frequency, gain, shape, sample rate, session and flags.
            modelBuilder.Entity("ValbeLia.Models.ToneChannelModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // No relationship covers this column, so the database does not delete tone
                    // channels with their configuration link.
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

            // A keyword phrase for a transcriber with a debounce time, an allowed edit distance
            // and a sensitivity. Keywords are deleted with their transcriber.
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

            // A transcriber with engine, model ids, language, VAD thresholds, beam size, threads,
            // hotwords, output directory, retention and an optional source audio entity.
            modelBuilder.Entity("ValbeLia.Models.TranscriberModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // Unlike the column in several other tables, this one has no relationship, but
                    // it is the first column of the unique session index below.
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

                    // An optional source entity. The SetNull rule further down clears it when that
                    // audio entity is deleted, and the transcriber row stays.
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

                    // One transcriber per session within a configuration: a second row with the
                    // same pair is rejected.
                    b.HasIndex("AtherInstanceAudioNetworkConfigurationModelId", "SessionId")
                        .IsUnique();

                    b.ToTable("Transcriber", (string)null);
                });

            // A named web panel role with an admin flag. It is tied to an audio network
            // configuration and optionally to one instance configuration link.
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

                    // Unique over a nullable column. SQLite treats NULLs as distinct in unique
                    // indexes, so roles with a null link can share a Name, but two roles of the
                    // same instance configuration cannot.
                    b.HasIndex("AtherInstanceAudioNetworkConfigurationModelId", "Name")
                        .IsUnique();

                    // Not unique, so names can repeat within one audio network configuration. The
                    // index serves lookups by configuration and name, and it covers that
                    // configuration's foreign key.
                    b.HasIndex("AudioNetworkConfigurationModelId", "Name");

                    b.ToTable("WebPanelRole", (string)null);
                });

            // Grants a web panel role access to a party line. The pair is unique, and the row is
            // deleted when either side is deleted.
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

            // Per-instance state of a web panel user: last login, reset flags and token, and
            // whether the state was reported and when.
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

                    // One state row per user and instance. The separate instance index covers the
                    // foreign key that the unique index does not start with.
                    b.HasIndex("WebPanelUserId", "AtherInstanceModelId")
                        .IsUnique();

                    b.ToTable("WebPanelUserCoreState", (string)null);
                });

            // Web panel users of one audio network configuration, with display name, user id,
            // creation time and a flag that allows an empty password.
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

                    // A UserId is unique within its configuration but can appear again in another
                    // configuration. The comparison is case-sensitive under SQLite's default
                    // collation.
                    b.HasIndex("AudioNetworkConfigurationModelId", "UserId")
                        .IsUnique();

                    b.ToTable("WebPanelUser", (string)null);
                });

            // Assigns a role to a user, with a flag that marks forced roles. Each user and role
            // pair can appear only once.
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

            // Relationships start here and reopen the entities declared above. Cascade makes
            // SQLite delete dependent rows with their principal, because EF Core's SQLite provider
            // turns on foreign-key enforcement for its connections. EF Core applies the same rule
            // to tracked entities. Deleting an AtherInstance therefore removes its configuration
            // links and, through them, their automation rules, duplex streams, HTTP auth profiles
            // and instance-scoped web panel roles.
            modelBuilder.Entity("ValbeLia.Models.AtherInstanceAudioNetworkConfigurationModel", b =>
                {
                    // A required link to the instance, so the foreign key column is NOT NULL.
                    // AudioNetworkConfigurations is the matching collection on the instance side.
                    b.HasOne("ValbeLia.Models.AtherInstanceModel", "AtherInstance")
                        .WithMany("AudioNetworkConfigurations")
                        .HasForeignKey("AtherInstanceModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // The link also cascades from the configuration side. Deleting an
                    // AudioNetworkConfiguration removes every instance link to it and whatever
                    // cascades from those links, unless a Restrict link from web panel users or
                    // roles refuses the delete.
                    b.HasOne("ValbeLia.Models.AudioNetworkConfigurationModel", "AudioNetworkConfiguration")
                        .WithMany("AtherInstances")
                        .HasForeignKey("AudioNetworkConfigurationModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // Registers the reference navigations, so EF Core can fill AtherInstance and
                    // AudioNetworkConfiguration on loaded link rows.
                    b.Navigation("AtherInstance");

                    b.Navigation("AudioNetworkConfiguration");
                });

            modelBuilder.Entity("ValbeLia.Models.AtherInstanceInputAudioDeviceModel", b =>
                {
                    // Input devices are deleted with their instance and appear in its
                    // InputAudioDevices collection.
                    b.HasOne("ValbeLia.Models.AtherInstanceModel", "AtherInstance")
                        .WithMany("InputAudioDevices")
                        .HasForeignKey("AtherInstanceModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("AtherInstance");
                });

            modelBuilder.Entity("ValbeLia.Models.AtherInstanceModel", b =>
                {
                    // There is no navigation on either side, because the name is null and WithMany
                    // is empty. SetNull makes SQLite write null into CertificateAuthorityId on
                    // each instance that used a deleted authority.
                    b.HasOne("ValbeLia.Models.CertificateAuthorityModel", null)
                        .WithMany()
                        .HasForeignKey("CertificateAuthorityId")
                        .OnDelete(DeleteBehavior.SetNull);
                });

            modelBuilder.Entity("ValbeLia.Models.AtherInstanceNetworkInterfaceModel", b =>
                {
                    // Network interfaces are deleted with their instance.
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

            modelBuilder.Entity("ValbeLia.Models.AudioNetworkConfigurationModel", b =>
                {
                    // Optional with Restrict: SQLite refuses to delete a LicenseProfile that a
                    // configuration still references, rather than clearing the link. Without
                    // IsRequired, the column can be null.
                    b.HasOne("ValbeLia.Models.LicenseProfileModel", null)
                        .WithMany()
                        .HasForeignKey("LicenseProfileModelId")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            modelBuilder.Entity("ValbeLia.Models.AudioRecordingSourceChannelAssociationModel", b =>
                {
                    // Source channel rows are deleted with their recording.
                    b.HasOne("ValbeLia.Models.AudioRecordingModel", "AudioRecording")
                        .WithMany("SourceChannelAssociations")
                        .HasForeignKey("AudioRecordingModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // Restrict on the audio entity side: an audio entity used as a recording
                    // source cannot be deleted until its association rows are removed.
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
                    // SQLite checks NoAction when the delete statement ends. Deleting an audio
                    // entity that is still a destination here fails unless these rows were removed
                    // or pointed elsewhere first.
                    b.HasOne("ValbeLia.Models.AudioEntityModel", "DestinationEntity")
                        .WithMany()
                        .HasForeignKey("DestinationEntityId")
                        .OnDelete(DeleteBehavior.NoAction)
                        .IsRequired();

                    // The same rule applies to the source end. Two relationships from one table to
                    // AudioEntity need separate navigations, DestinationEntity and SourceEntity.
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
                    // Automation rules are deleted with their configuration link. Neither side has
                    // a navigation.
                    b.HasOne("ValbeLia.Models.AtherInstanceAudioNetworkConfigurationModel", null)
                        .WithMany()
                        .HasForeignKey("AtherInstanceAudioNetworkConfigurationModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.DuplexStreamModel", b =>
                {
                    // Duplex streams are deleted with their configuration link through this
                    // required foreign key.
                    b.HasOne("ValbeLia.Models.AtherInstanceAudioNetworkConfigurationModel", null)
                        .WithMany()
                        .HasForeignKey("AtherInstanceAudioNetworkConfigurationModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.GrpcCredentialAccessModel", b =>
                {
                    // Access rows are deleted with either the instance or the credential,
                    // whichever is deleted.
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
                    // NoAction on an optional link: deleting an authority that credentials still
                    // point to fails at the end of the statement unless their
                    // CertificateAuthorityId was cleared first. EF Core clears it on credentials
                    // it is tracking. This differs from the SetNull rule used for instances.
                    b.HasOne("ValbeLia.Models.CertificateAuthorityModel", null)
                        .WithMany()
                        .HasForeignKey("CertificateAuthorityId")
                        .OnDelete(DeleteBehavior.NoAction);
                });

            modelBuilder.Entity("ValbeLia.Models.HttpAuthProfileModel", b =>
                {
                    // HTTP auth profiles are deleted with their configuration link through the
                    // differently named column.
                    b.HasOne("ValbeLia.Models.AtherInstanceAudioNetworkConfigurationModel", null)
                        .WithMany()
                        .HasForeignKey("InstanceAudioNetworkConfigurationModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.InboundChannelConfigurationModel", b =>
                {
                    // Channel configurations form the ChannelConfiguration collection of an
                    // inbound stream and are deleted with it.
                    b.HasOne("ValbeLia.Models.InboundStreamModel", null)
                        .WithMany("ChannelConfiguration")
                        .HasForeignKey("InboundStreamModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.InstanceWebPanelModel", b =>
                {
                    // The panel is deleted with its instance. With the unique index, an instance
                    // has at most one panel row.
                    b.HasOne("ValbeLia.Models.AtherInstanceModel", null)
                        .WithMany()
                        .HasForeignKey("AtherInstanceModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.IntrameshClusterMemberModel", b =>
                {
                    // Membership rows are deleted with the instance.
                    b.HasOne("ValbeLia.Models.AtherInstanceModel", null)
                        .WithMany()
                        .HasForeignKey("AtherInstanceModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // Membership rows are also deleted with their cluster, whose Members
                    // collection lists them.
                    b.HasOne("ValbeLia.Models.IntrameshClusterModel", "Cluster")
                        .WithMany("Members")
                        .HasForeignKey("IntrameshClusterModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Cluster");
                });

            modelBuilder.Entity("ValbeLia.Models.IntrameshClusterModel", b =>
                {
                    // Clusters are deleted with their configuration, which also deletes their
                    // members.
                    b.HasOne("ValbeLia.Models.AudioNetworkConfigurationModel", null)
                        .WithMany()
                        .HasForeignKey("AudioNetworkConfigurationModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.LicenseProfileAllocationModel", b =>
                {
                    // Allocations are deleted with the instance.
                    b.HasOne("ValbeLia.Models.AtherInstanceModel", null)
                        .WithMany()
                        .HasForeignKey("AtherInstanceModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // Allocations are also deleted with their profile, which exposes them as
                    // Allocations. If a configuration still references the profile, the earlier
                    // Restrict link refuses the delete, and the allocations remain.
                    b.HasOne("ValbeLia.Models.LicenseProfileModel", "LicenseProfile")
                        .WithMany("Allocations")
                        .HasForeignKey("LicenseProfileModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("LicenseProfile");
                });

            modelBuilder.Entity("ValbeLia.Models.OutboundStreamDestinationAddressModel", b =>
                {
                    // Destinations are deleted with their outbound stream.
                    b.HasOne("ValbeLia.Models.OutboundStreamModel", null)
                        .WithMany("DestinationAddresses")
                        .HasForeignKey("OutboundStreamModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.OutboundStreamModel", b =>
                {
                    // No OnDelete and no IsRequired, so this is an optional link with EF Core's
                    // default rule. EF Core sets the link to null on outbound streams it is
                    // tracking, and the database neither deletes nor clears outbound rows when
                    // their inbound stream is deleted.
                    b.HasOne("ValbeLia.Models.InboundStreamModel", null)
                        .WithMany("OutboundStreamItems")
                        .HasForeignKey("InboundStreamModelId");
                });

            modelBuilder.Entity("ValbeLia.Models.PacketForwardingDestinationAddressModel", b =>
                {
                    // Forwarding destinations are deleted with their stream.
                    b.HasOne("ValbeLia.Models.PacketForwardingStreamModel", "PacketForwardingStream")
                        .WithMany("DestinationAddresses")
                        .HasForeignKey("PacketForwardingStreamModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("PacketForwardingStream");
                });

            modelBuilder.Entity("ValbeLia.Models.PanelConfigurationModel", b =>
                {
                    // Both panel links are optional and use the default rule. A panel can outlive
                    // its streams only if its links are cleared, which EF Core does for panels it
                    // is tracking.
                    b.HasOne("ValbeLia.Models.InboundStreamModel", null)
                        .WithMany("PanelConfigurationItems")
                        .HasForeignKey("InboundStreamModelId");

                    b.HasOne("ValbeLia.Models.OutboundStreamModel", null)
                        .WithMany("PanelConfigurationItems")
                        .HasForeignKey("OutboundStreamModelId");
                });

            modelBuilder.Entity("ValbeLia.Models.PanelKeyAudioEntityModel", b =>
                {
                    // Optional links through AudioEntityId and PanelKeyId with the default rule.
                    // AssociatedPanelKeys and Channels are the collections on the other side.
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
                    // Panel keys are deleted with their panel configuration, which lists them as
                    // KeyConfigurations.
                    b.HasOne("ValbeLia.Models.PanelConfigurationModel", null)
                        .WithMany("KeyConfigurations")
                        .HasForeignKey("PanelConfigurationModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.PartyLineCategoryModel", b =>
                {
                    // Categories are deleted with their party line.
                    b.HasOne("ValbeLia.Models.PartyLineModel", "PartyLine")
                        .WithMany("PartyLineCategories")
                        .HasForeignKey("PartyLineModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("PartyLine");
                });

            modelBuilder.Entity("ValbeLia.Models.PartyLineChannelAssociationModel", b =>
                {
                    // The listen and talk links use Restrict, so an audio entity that is still a
                    // listen or talk entity cannot be deleted.
                    b.HasOne("ValbeLia.Models.AudioEntityModel", "ListenAudioEntity")
                        .WithMany()
                        .HasForeignKey("ListenAudioEntityModelId")
                        .OnDelete(DeleteBehavior.Restrict);

                    // The association itself is deleted with its party line.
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

            modelBuilder.Entity("ValbeLia.Models.RedundancyClusterModel", b =>
                {
                    // Redundancy clusters are deleted with their configuration. Deleting an
                    // instance does not change their three instance id columns.
                    b.HasOne("ValbeLia.Models.AudioNetworkConfigurationModel", null)
                        .WithMany()
                        .HasForeignKey("AudioNetworkConfigurationModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.SipCallChannelAssociationModel", b =>
                {
                    // This link cascades, unlike the Restrict and NoAction links from other tables
                    // to AudioEntity. Deleting an entity removes its SIP channel mappings, but
                    // those other links can still refuse the delete.
                    b.HasOne("ValbeLia.Models.AudioEntityModel", "SourceEntity")
                        .WithMany()
                        .HasForeignKey("SourceEntityId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("SourceEntity");
                });

            modelBuilder.Entity("ValbeLia.Models.StreamRoutingDestinationAddressModel", b =>
                {
                    // Destinations are deleted with their routed outgoing stream.
                    b.HasOne("ValbeLia.Models.StreamRoutingOutgoingStreamModel", "OutgoingStream")
                        .WithMany("DestinationAddresses")
                        .HasForeignKey("StreamRoutingOutgoingStreamModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("OutgoingStream");
                });

            modelBuilder.Entity("ValbeLia.Models.SystemEventModel", b =>
                {
                    // Events are deleted with their instance, so deleting an instance with many
                    // events deletes many rows in one statement.
                    b.HasOne("ValbeLia.Models.AtherInstanceModel", null)
                        .WithMany()
                        .HasForeignKey("AtherInstanceModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.TranscriberKeywordModel", b =>
                {
                    // Keywords are deleted with their transcriber.
                    b.HasOne("ValbeLia.Models.TranscriberModel", "Transcriber")
                        .WithMany("Keywords")
                        .HasForeignKey("TranscriberModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Transcriber");
                });

            modelBuilder.Entity("ValbeLia.Models.TranscriberModel", b =>
                {
                    // Optional with SetNull: the transcriber stays when its source audio entity is
                    // deleted, and SourceAudioEntityModelId becomes null.
                    b.HasOne("ValbeLia.Models.AudioEntityModel", "SourceAudioEntity")
                        .WithMany()
                        .HasForeignKey("SourceAudioEntityModelId")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.Navigation("SourceAudioEntity");
                });

            modelBuilder.Entity("ValbeLia.Models.WebPanelRoleModel", b =>
                {
                    // An optional cascade: a role tied to a configuration link is deleted with it,
                    // and a role whose link is null is not affected.
                    b.HasOne("ValbeLia.Models.AtherInstanceAudioNetworkConfigurationModel", null)
                        .WithMany()
                        .HasForeignKey("AtherInstanceAudioNetworkConfigurationModelId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Restrict: a configuration that still has roles cannot be deleted until those
                    // roles are removed.
                    b.HasOne("ValbeLia.Models.AudioNetworkConfigurationModel", null)
                        .WithMany()
                        .HasForeignKey("AudioNetworkConfigurationModelId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.WebPanelRolePartyLineModel", b =>
                {
                    // The grant is deleted with either the party line or the role.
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
                    // Core state rows are deleted with the instance or with the user.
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
                    // Restrict: an audio network configuration that has web panel users cannot be
                    // deleted until they are removed. Removing a user then cascades to its core
                    // states and role assignments.
                    b.HasOne("ValbeLia.Models.AudioNetworkConfigurationModel", null)
                        .WithMany()
                        .HasForeignKey("AudioNetworkConfigurationModelId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.WebPanelUserRoleModel", b =>
                {
                    // Role assignments are deleted with the role or with the user.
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

            // Principal-side navigations name the collections from the WithMany calls above, so EF
            // Core can fill them when it loads an instance.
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

            // ChannelConfiguration, OutboundStreamItems and PanelConfigurationItems are filled
            // from the three relationships that point at InboundStream.
            modelBuilder.Entity("ValbeLia.Models.InboundStreamModel", b =>
                {
                    b.Navigation("ChannelConfiguration");

                    b.Navigation("OutboundStreamItems");

                    b.Navigation("PanelConfigurationItems");
                });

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
