/*
 * Adds nine transcription settings columns to the PartyLine table of the SQLite database, removes
 * them again on rollback, and records the whole entity model as it stands once those columns
 * exist. Up adds each column as NOT NULL with a literal default, so rows already in PartyLine
 * receive a value. Down drops the same nine columns, and any values stored in them are lost.
 * BuildTargetModel changes no schema: it spells out, in three passes, the complete model that EF
 * Core compares against when the next change is made. The first pass covers properties, keys and
 * indexes, the second relationships and delete rules, and the third the collection navigations on
 * principal types.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261112175059_AddPartyLineTranscription")]
    public class AddPartyLineTranscription : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // SQLite will only add a NOT NULL column to a table that may already hold rows if the
            // column has a non-null default, which is why each of the nine calls here passes one.
            // For this boolean the default false is stored as INTEGER 0. Every party line that
            // existed before Up ran therefore comes out with TranscriptionEnabled false and keeps
            // that value until something writes a different one.
            migrationBuilder.AddColumn<bool>(
                name: "TranscriptionEnabled",
                table: "PartyLine",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // The default is the two-character text [], an empty JSON array, so an existing row
            // starts with an empty list of file formats rather than an empty string. No maxLength
            // is passed, which matches the target model further down: it also gives this property
            // no maximum length.
            migrationBuilder.AddColumn<string>(
                name: "TranscriptionFileFormats",
                table: "PartyLine",
                type: "TEXT",
                nullable: false,
                defaultValue: "[]");

            // Same default and shape as the file formats column. The target model declares no
            // database default for any of these nine properties, so EF Core writes an explicit
            // value for each of them on every insert it performs. The DEFAULT clause created here
            // therefore only fills rows that were present when Up ran, or rows inserted by
            // statements outside EF Core.
            migrationBuilder.AddColumn<string>(
                name: "TranscriptionHotwords",
                table: "PartyLine",
                type: "TEXT",
                nullable: false,
                defaultValue: "[]");

            // The maxLength of 16 is recorded in the model, but SQLite does not enforce declared
            // lengths on TEXT columns. A longer string is stored as given unless code elsewhere
            // checks it. Existing rows receive an empty string, which is enough to satisfy NOT
            // NULL.
            migrationBuilder.AddColumn<string>(
                name: "TranscriptionLanguage",
                table: "PartyLine",
                type: "TEXT",
                maxLength: 16,
                nullable: false,
                defaultValue: "");

            // The float default 0f becomes the REAL value 0 in existing rows. All nine new columns
            // repeat properties of TranscriberModel in the target model. Language, ModelId,
            // FileFormats, Hotwords, MinConfidence, PartialResults, RetentionDays and SaveToDisk
            // keep the same types and limits there, and TranscriptionEnabled corresponds to its
            // Enabled.
            migrationBuilder.AddColumn<float>(
                name: "TranscriptionMinConfidence",
                table: "PartyLine",
                type: "REAL",
                nullable: false,
                defaultValue: 0f);

            // Limited to 100 characters in the model, the same limit the Transcriber table gives
            // its ModelId. As with the language column, SQLite does not enforce the limit.
            // Existing rows start with an empty string.
            migrationBuilder.AddColumn<string>(
                name: "TranscriptionModelId",
                table: "PartyLine",
                type: "TEXT",
                maxLength: 100,
                nullable: false,
                defaultValue: "");

            // Stored as INTEGER 0 or 1 like the other booleans; existing rows receive 0, meaning
            // false.
            migrationBuilder.AddColumn<bool>(
                name: "TranscriptionPartialResults",
                table: "PartyLine",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // Existing rows receive 0 days. The column is a plain INTEGER with no check
            // constraint, so the database itself also accepts negative values.
            migrationBuilder.AddColumn<int>(
                name: "TranscriptionRetentionDays",
                table: "PartyLine",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            // Each AddColumn becomes its own ALTER TABLE statement on PartyLine. None of the nine
            // depends on another, so the order of the calls does not change the resulting table.
            migrationBuilder.AddColumn<bool>(
                name: "TranscriptionSaveToDisk",
                table: "PartyLine",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Reverses Up by dropping the same nine columns from PartyLine. Whatever values they
            // held are discarded, so rolling back and then applying Up again leaves every party
            // line with the defaults from Up, not its earlier transcription settings. The names
            // here must stay identical to those in Up; otherwise the rollback would fail on a
            // missing column or leave one behind.
            migrationBuilder.DropColumn(
                name: "TranscriptionEnabled",
                table: "PartyLine");

            // The two list columns need no length or default information to be dropped; DropColumn
            // takes only the column and table names.
            migrationBuilder.DropColumn(
                name: "TranscriptionFileFormats",
                table: "PartyLine");

            migrationBuilder.DropColumn(
                name: "TranscriptionHotwords",
                table: "PartyLine");

            migrationBuilder.DropColumn(
                name: "TranscriptionLanguage",
                table: "PartyLine");

            // Dropping the REAL column also removes its DEFAULT 0 clause, because that clause is
            // part of the column definition.
            migrationBuilder.DropColumn(
                name: "TranscriptionMinConfidence",
                table: "PartyLine");

            migrationBuilder.DropColumn(
                name: "TranscriptionModelId",
                table: "PartyLine");

            migrationBuilder.DropColumn(
                name: "TranscriptionPartialResults",
                table: "PartyLine");

            migrationBuilder.DropColumn(
                name: "TranscriptionRetentionDays",
                table: "PartyLine");

            // After the last drop PartyLine has exactly the columns it had before Up ran. No index
            // or relationship is affected, because none of the nine columns takes part in one.
            migrationBuilder.DropColumn(
                name: "TranscriptionSaveToDisk",
                table: "PartyLine");
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder.HasAnnotation("ProductVersion", "8.0.11");

            // The first pass runs from here until the relationship section begins. For each entity
            // it declares the properties, key, indexes and table name. Entities are named by full
            // type-name strings and properties by name and CLR type, so the model is spelled out
            // entirely in names.
            modelBuilder.Entity("ValbeLia.Models.AcmeAccountModel", b =>
                {
                    // Id is declared as a nullable long, while the column is an INTEGER primary
                    // key. With ValueGeneratedOnAdd, an entity whose Id is still null on insert
                    // gets its key from SQLite, and EF Core reads the new value back into the
                    // entity. Most entities below follow this same pattern.
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // HasMaxLength values such as 32000 are recorded as model metadata. On SQLite
                    // the column stays plain TEXT, so the database does not enforce the figure.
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

                    // A unique index on a boolean column allows at most two rows in AcmeAccount:
                    // one with Staging 0 and one with Staging 1. Inserting a second row with
                    // Staging 1 while one already exists fails with a unique constraint violation.
                    b.HasIndex("Staging")
                        .IsUnique();

                    b.ToTable("AcmeAccount");
                });

            // ActiveDirectoryGroup keys on a nullable int rather than a nullable long. Its ids are
            // therefore limited to the 32-bit range in the CLR, even though SQLite stores the
            // INTEGER column in up to eight bytes.
            modelBuilder.Entity("ValbeLia.Models.ActiveDirectoryGroupModel", b =>
                {
                    b.Property<int?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("AccessLevel")
                        .HasColumnType("INTEGER");

                    // IsRequired turns a string property into a NOT NULL column. String properties
                    // declared without it, such as Contact, Name and Url in AdminIdentity below,
                    // accept null.
                    b.Property<string>("GroupName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<string>("Section")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("ActiveDirectoryGroup");
                });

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

                    // InstallationId is the only required string in AdminIdentity; the model caps
                    // it at 32 characters.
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

                    b.ToTable("AdminIdentity");
                });

            // No relationship for AssignedLicense appears in the relationship section, so
            // AtherInstanceModelId and MasterLicenseModelId are ordinary columns. The database
            // checks neither value against another table. Deleting the instance or master license
            // they name leaves these rows and values unchanged.
            modelBuilder.Entity("ValbeLia.Models.AssignedLicenseModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("ALLOWED_BROWSER_CONNECTIONS")
                        .HasColumnType("INTEGER");

                    b.Property<long?>("AtherInstanceModelId")
                        .HasColumnType("INTEGER");

                    // DateTimeOffset has no native SQLite type and is stored as TEXT.
                    // MasterLicense further down keeps its CreatedAt as an INTEGER long, so the
                    // two license tables store creation time in different forms and need different
                    // handling when compared.
                    b.Property<DateTimeOffset>("CreatedAt")
                        .HasColumnType("TEXT");

                    // byte[] maps to BLOB. Without IsRequired the blob may be null, whereas
                    // LICENSE_ID below must always be present.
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

                    b.ToTable("AssignedLicense");
                });

            // Links an instance to an audio network configuration through two required foreign
            // keys, both of which cascade on delete as set in the relationship section. The two
            // indexes are not unique, so the schema allows the same instance and configuration
            // pair to appear in more than one row.
            modelBuilder.Entity("ValbeLia.Models.AtherInstanceAudioNetworkConfigurationModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AtherInstanceModelId")
                        .HasColumnType("INTEGER");

                    b.Property<long>("AudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    // LastAppliedAt, LastAppliedConfigurationVersion and LastAppliedSnapshot are
                    // all nullable, so a link row can be inserted without any of them.
                    b.Property<DateTimeOffset?>("LastAppliedAt")
                        .HasColumnType("TEXT");

                    b.Property<long?>("LastAppliedConfigurationVersion")
                        .HasColumnType("INTEGER");

                    b.Property<byte[]>("LastAppliedSnapshot")
                        .HasColumnType("BLOB");

                    b.HasKey("Id");

                    // A single-column index on each foreign key lets the database find link rows
                    // from either side without scanning the whole table. This matters most when a
                    // cascade delete from an instance or a configuration has to locate its
                    // dependents.
                    b.HasIndex("AtherInstanceModelId");

                    b.HasIndex("AudioNetworkConfigurationModelId");

                    b.ToTable("AtherInstanceAudioNetworkConfiguration");
                });

            // Input device rows hang off an instance through AtherInstanceModelId. That
            // relationship cascades, so deleting an instance deletes all its input devices as
            // well.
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

                    // SampleRatesJson may be null and holds up to 2000 characters in the model.
                    // The column type gives it no structure beyond plain TEXT.
                    b.Property<string>("SampleRatesJson")
                        .HasMaxLength(2000)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("AtherInstanceModelId");

                    b.ToTable("AtherInstanceInputAudioDevice");
                });

            // AtherInstance is the principal of many relationships below. Its configuration links,
            // input and output devices, network interfaces, web panel, gRPC access rows, system
            // events and core-state rows all cascade when an instance is deleted. Its own
            // CertificateAuthorityId reference is optional and is set to null if the authority is
            // deleted.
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

                    // ForwardingLeadMs, NmosControllerFacadePort, NmosEventsPort, NmosPort,
                    // PlayoutDelayMs and ResyncThresholdMs each combine a database default with
                    // ValueGeneratedOnAdd. EF Core leaves such a column out of an INSERT whenever
                    // the property still holds the CLR default. An instance saved with
                    // ForwardingLeadMs = 0 is therefore stored with 18, not 0; only nonzero values
                    // reach the database as written.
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

                    // GrpcUri is required and, through the unique index further down, distinct
                    // across all instances. Adding a second instance with a GrpcUri already in use
                    // is rejected by the database.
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

                    // The same default-value rule as for ForwardingLeadMs applies here. Saving 0
                    // through EF Core yields 5001 in this column, because 0 counts as unset and is
                    // left out of the INSERT. Likewise 0 becomes 50055 for NmosEventsPort and
                    // 50054 for NmosPort.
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

                    // PersistConfiguration is a nullable boolean, so the column can hold NULL as a
                    // third state besides 0 and 1.
                    b.Property<bool?>("PersistConfiguration")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("PlayoutDelayAuto")
                        .HasColumnType("INTEGER");

                    // Defaults to 18, the same figure as ForwardingLeadMs, with the same rule that
                    // 0 is replaced on insert. PlayoutDelayAuto above is a separate boolean and
                    // has no database default.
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

                    // ResyncThresholdMs follows the same pattern with a default of 20. Saving 0
                    // through EF Core stores 20.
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

                    // SipPort is nullable, while every other port column of the instance is a
                    // non-nullable int.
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

                    // Backs the optional CertificateAuthorityId foreign key; its delete rule is
                    // set to SetNull in the relationship section.
                    b.HasIndex("CertificateAuthorityId");

                    b.HasIndex("GrpcUri")
                        .IsUnique();

                    b.ToTable("AtherInstance");
                });

            // Each network interface row belongs to one instance and is deleted with it. IpAddress
            // is required; InterfaceName is optional.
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

                    b.ToTable("AtherInstanceNetworkInterface");
                });

            // Declares exactly the same thirteen columns as the input device entity, including
            // both IsDefaultInput and IsDefaultOutput. The two tables differ only in their names
            // and in the navigation collection they fill on AtherInstance.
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

                    b.ToTable("AtherInstanceOutputAudioDevice");
                });

            // Several association tables reference AudioEntity, each with its own delete rule.
            // Recording sources and party line talk and listen sides block its deletion, stream
            // associations use NoAction, and SIP call associations cascade. Panel key links are
            // optional and cascade nothing, and transcribers have their reference set to null.
            modelBuilder.Entity("ValbeLia.Models.AudioEntityModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("AudioDirection")
                        .HasColumnType("INTEGER");

                    // ChannelIndex and SessionId are uint in the CLR. The full uint range fits in
                    // SQLite's signed 64-bit INTEGER, so no value is lost in storage.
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

                    // The five-column unique index is what makes an entity distinct. Two rows with
                    // the same configuration link, SessionId 5, EntityType 1 and ChannelIndex 0
                    // can coexist only if their AudioDirection differs. A third row repeating all
                    // five values of either one is rejected.
                    b.HasIndex("AtherInstanceAudioNetworkConfigurationModelId", "SessionId", "EntityType", "ChannelIndex", "AudioDirection")
                        .IsUnique();

                    b.ToTable("AudioEntity");
                });

            // AtherInstanceAudioNetworkConfigurationModelId is not tied to any relationship for
            // AudioFile. The same holds for AudioRecording, the stream, device, tone, SIP account,
            // channel mapping, panel configuration, party line and transcriber tables below. For
            // those rows the database neither checks the id nor deletes them when the link they
            // name is removed. Only AutomationRule, HttpAuthProfile and WebPanelRole have
            // configured relationships to that link.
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

                    // Gain is an int in this table. Columns of the same name are long in
                    // AudioStreamChannelAssociation and float in the recording, SIP call and
                    // channel mapping tables, so values are not interchangeable without
                    // conversion.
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

                    b.ToTable("AudioFile");
                });

            // Deleting a configuration cascades to its instance link rows. The delete is refused,
            // however, while any WebPanelRole or WebPanelUser row still points to the
            // configuration, because both of those relationships use Restrict.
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

                    b.ToTable("AudioNetworkConfiguration");
                });

            // A recording owns its source channel associations through a cascading relationship,
            // so deleting the recording also deletes them.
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

                    // The duration and size limits are longs, as is SplitDurationSeconds below.
                    // The schema adds no check that any of them is positive.
                    b.Property<long>("MaxDurationSeconds")
                        .HasColumnType("INTEGER");

                    b.Property<long>("MaxFileSizeBytes")
                        .HasColumnType("INTEGER");

                    b.Property<int>("NumberOfChannels")
                        .HasColumnType("INTEGER");

                    // The six Plc columns here recur with the same names and types on
                    // OutboundStream, OutputDeviceAudio and PacketForwardingStream.
                    // PacketForwardingStream additionally has PlcCodec and PlcNumberOfChannels.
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

                    // RecordingId is an ordinary long column, separate from the key Id. It has no
                    // index and no uniqueness, so two recordings may carry the same RecordingId.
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

                    b.ToTable("AudioRecording");
                });

            // Each association joins one recording to one source AudioEntity. Deleting the
            // recording removes its associations by cascade. Deleting an AudioEntity that any
            // association still names is refused, because that side uses Restrict.
            modelBuilder.Entity("ValbeLia.Models.AudioRecordingSourceChannelAssociationModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AudioRecordingModelId")
                        .HasColumnType("INTEGER");

                    // Gain is a float stored as REAL here, unlike the integer Gain columns of
                    // AudioFile, ToneChannel and AudioStreamChannelAssociation.
                    b.Property<float>("Gain")
                        .HasColumnType("REAL");

                    b.Property<int>("RecordingChannelIndex")
                        .HasColumnType("INTEGER");

                    b.Property<long>("SourceAudioEntityModelId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("AudioRecordingModelId");

                    b.HasIndex("SourceAudioEntityModelId");

                    b.ToTable("AudioRecordingSourceChannelAssociation");
                });

            // Both ends point at AudioEntity with NoAction, so the database does not delete these
            // rows when either entity goes. A delete of an entity still named by an association
            // fails unless the association is removed first.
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

                    b.ToTable("AudioStreamChannelAssociation");
                });

            // RuleDefinitionJson is required text with no length limit in the model. A rule row is
            // deleted together with its configuration link.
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

                    b.ToTable("AutomationRule");
                });

            // Deleting a certificate authority sets CertificateAuthorityId to null on instances.
            // GrpcCredential's reference uses NoAction instead, so the database does not clear it;
            // an authority still named by credential rows that EF Core has not loaded cannot be
            // deleted.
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

                    // IsDefault is a plain boolean without a unique index, so the schema does not
                    // stop several authorities from being marked default at the same time.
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

                    b.ToTable("CertificateAuthority");
                });

            // Unlike most keys here, this Id is a non-nullable long. For a generated key EF Core
            // treats 0 as not yet assigned, so an entity saved with Id 0 receives its key from the
            // database.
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

                    b.ToTable("Domain");
                });

            // The unique index over (GrpcCredentialModelId, AtherInstanceModelId) allows one
            // access row per credential and instance pair. The separate AtherInstanceModelId index
            // serves lookups by instance alone, which the composite index cannot, because its
            // leading column is the credential.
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

                    b.ToTable("GrpcCredentialAccess");
                });

            // CertificateAuthorityId is nullable here too. Its delete rule, however, is NoAction
            // rather than the SetNull used for instances.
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

                    // RevokedUnixMs is nullable. The schema ties it in no way to CreatedUnixMs or
                    // NotAfterUnixMs, so ordering between these times is not checked.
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

                    // The (OwnerKind, OwnerName) index is not unique, so several credentials may
                    // belong to the same owner. It speeds lookups by kind alone, or by kind and
                    // name together.
                    b.HasIndex("OwnerKind", "OwnerName");

                    b.ToTable("GrpcCredential");
                });

            // Its foreign key is named InstanceAudioNetworkConfigurationModelId rather than the
            // longer name used elsewhere. It cascades, so profiles are deleted with their
            // configuration link.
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

                    b.ToTable("HttpAuthProfile");
                });

            // Each channel configuration belongs to one inbound stream and cascades with it. The
            // table name keeps the Model suffix of the type name, unlike most tables here.
            modelBuilder.Entity("ValbeLia.Models.InboundChannelConfigurationModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("InboundStreamModelId")
                        .HasColumnType("INTEGER");

                    // Label is a long INTEGER in this entity, whereas the Label properties of
                    // AudioEntity, NmosEndpoint, PanelKey and PartyLine are text.
                    b.Property<long>("Label")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("InboundStreamModelId");

                    b.ToTable("InboundChannelConfigurationModel");
                });

            // InboundStream is the principal of three relationships. Its channel configurations
            // cascade with it. Outbound streams and panel configurations only hold an optional
            // reference to it, and those rows are not deleted with it.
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

                    // MulticastSenderIp is optional; RemoteAddress and DestinationInterfaceAddress
                    // are required.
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

                    // SessionId and SessionVersion are longs here. AudioEntity, AudioFile,
                    // PacketForwardingStream, SipAccount and SipCallChannelAssociation store
                    // SessionId as uint instead.
                    b.Property<long>("SessionId")
                        .HasColumnType("INTEGER");

                    b.Property<long>("SessionVersion")
                        .HasColumnType("INTEGER");

                    b.Property<string>("StreamName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("InboundStream");
                });

            modelBuilder.Entity("ValbeLia.Models.InputDeviceAudioStreamModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    // DeviceId is a plain int with no relationship to the instance device tables,
                    // so it is matched by value only.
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

                    b.ToTable("InputDeviceAudioStream");
                });

            // The unique index on AtherInstanceModelId further down allows at most one web panel
            // row per instance. The relationship section still describes it as one of many from
            // the instance side, so the index alone enforces the limit.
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

                    // The Pending columns are all nullable and independent of the Issued ones. A
                    // row can hold a pending request and an issued result side by side, either one
                    // alone, or neither.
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

                    b.ToTable("InstanceWebPanel");
                });

            // GroupId is a non-nullable int key generated on add, so a group saved with GroupId 0
            // receives its key from the database.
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

                    b.ToTable("LocalUserGroup");
                });

            modelBuilder.Entity("ValbeLia.Models.LoginModel", b =>
                {
                    // The key is the user name text itself, at most 100 characters in the model.
                    // It is not generated, so every insert must supply it, and a second row with
                    // an existing name violates the primary key.
                    b.Property<string>("UserName")
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    // GroupId is not tied to LocalUserGroup by any relationship, so the database
                    // accepts any int here.
                    b.Property<int>("GroupId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Password")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.HasKey("UserName");

                    b.ToTable("Login");
                });

            // MasterLicense keeps most license details in nullable columns. Only IsValid,
            // CreatedAt, UpdatedAt and the two maximum counts are non-nullable, and no
            // relationship links the table to AssignedLicense or to an instance.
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

                    b.ToTable("MasterLicense");
                });

            // Kind is stored as an INTEGER. BearerToken is optional and up to 4000 characters in
            // the model.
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

                    b.ToTable("NmosEndpoint");
                });

            // Each destination address belongs to one outbound stream and is deleted with it.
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

                    // TransportProtocol is optional here and limited to 20 characters in the
                    // model, whereas SipAccount requires it.
                    b.Property<string>("TransportProtocol")
                        .HasMaxLength(20)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("OutboundStreamModelId");

                    b.ToTable("OutboundStreamDestinationAddress");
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

                    // The optional reference to an inbound stream has no explicit delete rule. For
                    // an optional relationship EF Core then uses ClientSetNull: tracked outbound
                    // streams have this id cleared in memory when the inbound stream is deleted,
                    // and the database constraint clears nothing itself.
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

                    b.ToTable("OutboundStream");
                });

            modelBuilder.Entity("ValbeLia.Models.OutputDeviceAudioModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    // DeviceId is matched by value only, as in InputDeviceAudioStream.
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

                    b.ToTable("OutputDeviceAudio");
                });

            // Forwarding destinations belong to one packet forwarding stream and cascade with it.
            // Their SrtSettingsJson, TcpRole and TransportProtocol are all optional.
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

                    // The stream below has its own SrtSettingsJson, so settings can be stored per
                    // stream and per destination.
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

                    b.ToTable("PacketForwardingDestinationAddress");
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

                    // PacketTimeMicroseconds and SampleRate are nullable on this stream, while the
                    // other stream tables declare them as non-nullable ints.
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

                    // SessionId is a uint here, unlike the long SessionId of the inbound and
                    // outbound stream tables.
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

                    b.ToTable("PacketForwardingStream");
                });

            modelBuilder.Entity("ValbeLia.Models.PanelConfigurationModel", b =>
                {
                    // This key carries a Relational:JsonPropertyName annotation with the value id;
                    // it is the only property in the model with that annotation. Its type is a
                    // non-nullable long, so 0 marks a new panel configuration whose key the
                    // database assigns.
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Enabled")
                        .HasColumnType("INTEGER");

                    // Both stream references are optional and have no explicit delete rule, so
                    // deleting the inbound or outbound stream does not delete the panel
                    // configuration.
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

                    // NumberOfKeys is a plain int. Nothing in the schema ties it to the number of
                    // PanelKey rows that belong to the configuration.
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

                    b.ToTable("PanelConfiguration");
                });

            modelBuilder.Entity("ValbeLia.Models.PanelKeyAudioEntityModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // The relationships use the nullable AudioEntityId and PanelKeyId columns.
                    // AudioEntityModelId and PanelKeyModelId are separate int columns that take
                    // part in no relationship or index.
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

                    b.ToTable("PanelKeyAudioEntity");
                });

            modelBuilder.Entity("ValbeLia.Models.PanelKeyModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("Activation")
                        .HasColumnType("INTEGER");

                    // KeyPosition has no unique index, so two keys of the same panel may share a
                    // position as far as the database is concerned.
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

                    b.ToTable("PanelKey");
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

                    // The unique index over (PartyLineModelId, Category) lets a category label
                    // appear once per party line. The same label on two different party lines is
                    // allowed.
                    b.HasIndex("PartyLineModelId", "Category")
                        .IsUnique();

                    b.ToTable("PartyLineCategory");
                });

            // Each association can name a listen entity, a talk entity, both or neither, since
            // both ids are nullable. Deleting the party line removes its associations by cascade.
            // Deleting an AudioEntity still used as either side is refused, because both of those
            // relationships use Restrict.
            modelBuilder.Entity("ValbeLia.Models.PartyLineChannelAssociationModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long?>("ListenAudioEntityModelId")
                        .HasColumnType("INTEGER");

                    // ListenDbLevel is a nullable int, so a row may carry no level at all.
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

                    b.ToTable("PartyLineChannelAssociation");
                });

            modelBuilder.Entity("ValbeLia.Models.PartyLineModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // As with AudioFile, this configuration link id is not a foreign key in the
                    // model. Party lines stay in place when the link they name is removed.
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

                    // Page is optional, while Label is required; both are limited to 200
                    // characters in the model.
                    b.Property<string>("Page")
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    // These nine properties are what Up adds. Their shapes here match the
                    // AddColumn calls: required strings, lengths 16 and 100, and no maximum for
                    // the two list columns. None has HasDefaultValue, so the defaults given in Up
                    // are not part of the model.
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

                    b.ToTable("PartyLine");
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

                    // IsActive has no unique index, so the schema allows several public keys to be
                    // active at once. KeyVersion and PublicKeyPem are required and have no length
                    // limit.
                    b.Property<bool>("IsActive")
                        .HasColumnType("INTEGER");

                    b.Property<string>("KeyVersion")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("PublicKeyPem")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("PublicKey");
                });

            modelBuilder.Entity("ValbeLia.Models.SipAccountModel", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // AllowList is required text with no length limit. StrictAllowList further
                    // down is a separate boolean stored alongside it.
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

                    b.ToTable("SipAccount");
                });

            // Deleting the source AudioEntity also deletes these rows by cascade. Recording and
            // party line associations, by contrast, block such a delete.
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

                    b.ToTable("SipCallChannelAssociation");
                });

            // No relationships or indexes are declared for channel mappings. Stream ids are uint
            // values matched by number, and channel indexes are ints.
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

                    b.ToTable("StreamChannelMapping");
                });

            // Each routing destination belongs to one outgoing stream and is deleted with it.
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

                    b.ToTable("StreamRoutingDestinationAddress");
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

                    // StreamId is a uint with no index or uniqueness, so two incoming streams may
                    // share a StreamId in the schema.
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

                    b.ToTable("StreamRoutingIncomingStream");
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

                    // SessionVersion is a uint here, while InboundStream and OutboundStream hold
                    // it as a long.
                    b.Property<uint>("SessionVersion")
                        .HasColumnType("INTEGER");

                    b.Property<uint>("StreamId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("StreamName")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("StreamRoutingOutgoingStream");
                });

            modelBuilder.Entity("ValbeLia.Models.SystemConfiguration", b =>
                {
                    b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("HiddenFeatures")
                        .HasMaxLength(1000)
                        .HasColumnType("TEXT");

                    // Another property with a database default: saving 0 through EF Core stores
                    // 90, because 0 counts as unset and is omitted from the INSERT.
                    b.Property<int>("SystemEventRetentionDays")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(90);

                    b.Property<bool>("UseLdap")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("SystemConfiguration");
                });

            // System events belong to an instance and are deleted with it. Category, EntityType,
            // Kind and Severity are stored as plain INTEGER values.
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

                    // The standalone TimestampUnixMs index serves time-range scans across all
                    // instances.
                    b.HasIndex("TimestampUnixMs");

                    // An index can be searched by its leading columns. This one serves
                    // time-ordered lookups for a single instance, and the next one also serves
                    // lookups by instance alone or by instance and boot.
                    b.HasIndex("AtherInstanceModelId", "TimestampUnixMs");

                    // None of the three indexes is unique, so two events with the same instance,
                    // BootId and Sequence are not rejected by the database.
                    b.HasIndex("AtherInstanceModelId", "BootId", "Sequence");

                    b.ToTable("SystemEvent");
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

                    // Gain and Frequency are ints; Shape is stored as an INTEGER.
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

                    b.ToTable("ToneChannel");
                });

            // Keywords belong to one transcriber and cascade with it. Phrase is required and
            // limited to 100 characters in the model.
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

                    b.ToTable("TranscriberKeyword");
                });

            // Most transcriber settings are non-nullable. Required text columns such as
            // InitialPrompt, PunctuationModelId and SpotterModelId must hold a value, even if only
            // an empty string.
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

                    // SourceAudioEntityModelId is optional. When the referenced AudioEntity is
                    // deleted, the SetNull rule clears it and the transcriber row remains.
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

                    // The unique index over (configuration link id, SessionId) stops two
                    // transcribers under the same link from sharing SessionId 3. Under different
                    // links the same SessionId is allowed.
                    b.HasIndex("AtherInstanceAudioNetworkConfigurationModelId", "SessionId")
                        .IsUnique();

                    b.ToTable("Transcriber");
                });

            modelBuilder.Entity("ValbeLia.Models.WebPanelRoleModel", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // A role may name a configuration link or not, since this id is nullable, but
                    // it must always name an audio network configuration.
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

                    // SQLite treats NULLs as distinct in a unique index. Two roles named Admin
                    // with a null link id are therefore both accepted, while two named Admin under
                    // link 7 are not. The next index, over configuration and name, is not unique,
                    // so it does not stop such duplicates either.
                    b.HasIndex("AtherInstanceAudioNetworkConfigurationModelId", "Name")
                        .IsUnique();

                    b.HasIndex("AudioNetworkConfigurationModelId", "Name");

                    b.ToTable("WebPanelRole");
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

                    // The unique index over (WebPanelRoleId, PartyLineModelId) lets a role grant
                    // access to a given party line only once. The separate PartyLineModelId index
                    // serves lookups from the party line side.
                    b.HasIndex("WebPanelRoleId", "PartyLineModelId")
                        .IsUnique();

                    b.ToTable("WebPanelRolePartyLine");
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

                    // One core-state row per user and instance pair; a second row for the same
                    // pair is rejected.
                    b.HasIndex("WebPanelUserId", "AtherInstanceModelId")
                        .IsUnique();

                    b.ToTable("WebPanelUserCoreState");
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

                    // UserId must be unique within an audio network configuration. The same UserId
                    // under two configurations is allowed.
                    b.HasIndex("AudioNetworkConfigurationModelId", "UserId")
                        .IsUnique();

                    b.ToTable("WebPanelUser");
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

                    // A user can hold a given role once; a repeated user and role pair is
                    // rejected.
                    b.HasIndex("WebPanelUserId", "WebPanelRoleId")
                        .IsUnique();

                    b.ToTable("WebPanelUserRole");
                });

            // The second pass starts here and adds only relationships, using the same entity
            // names. Each HasOne names the principal type and the navigation on this side, or null
            // for none. It then gives the inverse collection if any, the foreign key and the
            // delete rule, and IsRequired marks the key as mandatory.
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

                    // Navigation declares the reference navigations named in the HasOne calls
                    // above. EF Core can then load the linked instance and configuration from a
                    // link row.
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
                    // No navigation on either side; SetNull clears CertificateAuthorityId on
                    // instances when their authority is deleted.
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

                    // Restrict makes the database refuse to delete an AudioEntity that any
                    // recording association still uses as a source.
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
                    // NoAction on both stream association ends; the database does not touch these
                    // rows when an entity is deleted.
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
                    // Passing null as the navigation means neither the rule nor the link exposes
                    // the other in the model; the foreign key alone connects them.
                    b.HasOne("ValbeLia.Models.AtherInstanceAudioNetworkConfigurationModel", null)
                        .WithMany()
                        .HasForeignKey("AtherInstanceAudioNetworkConfigurationModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.GrpcCredentialAccessModel", b =>
                {
                    // Deleting either the instance or the credential removes the access rows that
                    // name it, since both relationships cascade.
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
                    // This optional reference to an authority uses NoAction, unlike the SetNull
                    // rule on instances above.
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
                    // The collection on InboundStream is named ChannelConfiguration; channel rows
                    // are deleted with their stream.
                    b.HasOne("ValbeLia.Models.InboundStreamModel", null)
                        .WithMany("ChannelConfiguration")
                        .HasForeignKey("InboundStreamModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.InstanceWebPanelModel", b =>
                {
                    // Cascade removes the web panel row when its instance is deleted. WithMany is
                    // used here, while the unique index limits each instance to one row.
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
                    // No OnDelete is given, so EF Core's ClientSetNull default applies: tracked
                    // outbound streams lose the reference in memory, and the database clears
                    // nothing itself.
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
                    // Both panel configuration references are optional and use the ClientSetNull
                    // default. Each principal exposes its own PanelConfigurationItems collection.
                    b.HasOne("ValbeLia.Models.InboundStreamModel", null)
                        .WithMany("PanelConfigurationItems")
                        .HasForeignKey("InboundStreamModelId");

                    b.HasOne("ValbeLia.Models.OutboundStreamModel", null)
                        .WithMany("PanelConfigurationItems")
                        .HasForeignKey("OutboundStreamModelId");
                });

            modelBuilder.Entity("ValbeLia.Models.PanelKeyAudioEntityModel", b =>
                {
                    // Both links of PanelKeyAudioEntity are optional and have no explicit delete
                    // rule. Deleting an audio entity or a panel key does not remove these rows.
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
                    // Keys belong to a panel configuration and are deleted with it, so deleting a
                    // panel removes its keys. Their audio entity links, which only have optional
                    // references to the keys, are not deleted.
                    b.HasOne("ValbeLia.Models.PanelConfigurationModel", null)
                        .WithMany("KeyConfigurations")
                        .HasForeignKey("PanelConfigurationModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.PartyLineCategoryModel", b =>
                {
                    // PartyLineCategories on PartyLineModel is the inverse of this relationship;
                    // categories are deleted with their party line.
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

                    // No inverse collection is named here, so PartyLineModel gains no navigation
                    // to its channel associations, although they are still deleted with it.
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
                    // Cascade deletes SIP call associations together with their source entity.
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
                    // Deleting an instance deletes all of its system events.
                    b.HasOne("ValbeLia.Models.AtherInstanceModel", null)
                        .WithMany()
                        .HasForeignKey("AtherInstanceModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.TranscriberKeywordModel", b =>
                {
                    // Keywords is the inverse collection on TranscriberModel; keywords are removed
                    // with their transcriber.
                    b.HasOne("ValbeLia.Models.TranscriberModel", "Transcriber")
                        .WithMany("Keywords")
                        .HasForeignKey("TranscriberModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Transcriber");
                });

            modelBuilder.Entity("ValbeLia.Models.TranscriberModel", b =>
                {
                    // SetNull keeps the transcriber when its source entity is deleted and clears
                    // only the reference.
                    b.HasOne("ValbeLia.Models.AudioEntityModel", "SourceAudioEntity")
                        .WithMany()
                        .HasForeignKey("SourceAudioEntityModelId")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.Navigation("SourceAudioEntity");
                });

            modelBuilder.Entity("ValbeLia.Models.WebPanelRoleModel", b =>
                {
                    // The optional link id cascades, so deleting a configuration link deletes the
                    // roles that name it.
                    b.HasOne("ValbeLia.Models.AtherInstanceAudioNetworkConfigurationModel", null)
                        .WithMany()
                        .HasForeignKey("AtherInstanceAudioNetworkConfigurationModelId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Restrict blocks deleting an audio network configuration while any role still
                    // names it.
                    b.HasOne("ValbeLia.Models.AudioNetworkConfigurationModel", null)
                        .WithMany()
                        .HasForeignKey("AudioNetworkConfigurationModelId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.WebPanelRolePartyLineModel", b =>
                {
                    // Removing either the party line or the role removes the grant row, since both
                    // sides cascade.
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

                    // Core-state rows disappear when either their instance or their user is
                    // deleted.
                    b.HasOne("ValbeLia.Models.WebPanelUserModel", null)
                        .WithMany()
                        .HasForeignKey("WebPanelUserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.WebPanelUserModel", b =>
                {
                    // Restrict blocks deleting an audio network configuration while web panel
                    // users still belong to it.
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

                    // Deleting either a user or a role removes the assignments that name it.
                    b.HasOne("ValbeLia.Models.WebPanelUserModel", "WebPanelUser")
                        .WithMany()
                        .HasForeignKey("WebPanelUserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("WebPanelRole");

                    b.Navigation("WebPanelUser");
                });

            // The third pass declares the collection navigations on principal types. Their names
            // match the WithMany arguments above, which is how EF Core pairs each collection with
            // its reference.
            modelBuilder.Entity("ValbeLia.Models.AtherInstanceModel", b =>
                {
                    b.Navigation("AudioNetworkConfigurations");

                    b.Navigation("InputAudioDevices");

                    b.Navigation("NetworkInterfaces");

                    b.Navigation("OutputAudioDevices");
                });

            // AssociatedPanelKeys is the only collection AudioEntity exposes; the recording,
            // stream, party line, SIP and transcriber references to it have no inverse.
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

            // InboundStream exposes all three of its dependent collections here: channel
            // configurations, outbound streams and panel configurations.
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

            // PartyLineModel exposes only PartyLineCategories. Channel associations and role
            // grants point to it without an inverse collection.
            modelBuilder.Entity("ValbeLia.Models.PartyLineModel", b =>
                {
                    b.Navigation("PartyLineCategories");
                });

            modelBuilder.Entity("ValbeLia.Models.StreamRoutingOutgoingStreamModel", b =>
                {
                    b.Navigation("DestinationAddresses");
                });

            // Keywords is the last collection declared. Apart from the nine transcription columns
            // on PartyLine, which Up and Down add and remove, nothing in this model changes the
            // database when the migration runs.
            modelBuilder.Entity("ValbeLia.Models.TranscriberModel", b =>
                {
                    b.Navigation("Keywords");
                });
#pragma warning restore 612, 618
        }
    }
}
