/*
 * Adds two nullable columns, LastAppliedAt (datetimeoffset) and LastAppliedConfigurationVersion
 * (bigint), to the AtherInstanceAudioNetworkConfiguration table, and removes them again on
 * rollback. EF Core calls Up when a database moves forward past this migration and Down when it is
 * reverted below it. The two methods must stay exact mirrors, so a round trip leaves the schema as
 * it was. BuildTargetModel describes the whole entity model that the schema should match once Up
 * has run. Its AtherInstanceAudioNetworkConfiguration block carries the same two properties with
 * matching types and nullability, so a change to either column has to be made in all three
 * methods.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261105180428_TrackAppliedConfiguration")]
    public partial class TrackAppliedConfiguration : Migration
    {
        /// <summary>
        /// Schema changes run when the database is migrated forward past this migration. Each
        /// AddColumn call becomes one ALTER TABLE ... ADD statement against SQL Server. Both
        /// columns are nullable, so the table can already hold rows: they get NULL in the new
        /// columns, and no default value or data backfill is needed for the statements to succeed.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable datetimeoffset keeps the offset alongside the timestamp. Existing rows read
            // back as null on the entity's DateTimeOffset? property until code writes a value. The
            // discard only drops the returned operation builder, which would otherwise allow
            // further chained configuration of the column.
            _ = migrationBuilder.AddColumn<DateTimeOffset>(name: "LastAppliedAt", table: "AtherInstanceAudioNetworkConfiguration", type: "datetimeoffset", nullable: true);

            // Nullable bigint matching the long? property declared in the target model below. If
            // this were made non-nullable, SQL Server would refuse to add the column to a table
            // with existing rows unless a default value were also supplied.
            _ = migrationBuilder.AddColumn<long>(name: "LastAppliedConfigurationVersion", table: "AtherInstanceAudioNetworkConfiguration", type: "bigint", nullable: true);
        }

        /// <summary>
        /// Reverses Up when the database is rolled back below this migration. It touches only the
        /// two columns Up added and leaves the rest of AtherInstanceAudioNetworkConfiguration
        /// intact. The order of the two drops does not matter, because neither column is part of a
        /// key, index or constraint.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any LastAppliedAt values stored in it. Running Up again
            // afterwards brings the column back empty, with every row at NULL.
            _ = migrationBuilder.DropColumn(name: "LastAppliedAt", table: "AtherInstanceAudioNetworkConfiguration");

            // Same as the drop above: stored version numbers are lost on rollback and are not
            // restored by a later Up.
            _ = migrationBuilder.DropColumn(name: "LastAppliedConfigurationVersion", table: "AtherInstanceAudioNetworkConfiguration");
        }

        /// <summary>
        /// Describes the full entity model EF Core associates with this migration, which is the
        /// shape the database should have once Up has run. Entities are given by name string, not
        /// CLR type, so the model does not depend on the current entity classes. It is built in two
        /// passes: first every entity's columns, keys, indexes and table, then relationships and
        /// navigations. The second pass can only name entities and foreign-key properties that the
        /// first pass declared.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // The annotation chain records model-wide metadata. MaxIdentifierLength 128 is the SQL
            // Server identifier limit; EF Core shortens generated names for keys, indexes and
            // constraints that would exceed it.
            _ = modelBuilder
                .HasAnnotation("ProductVersion", "8.0.11")
                .HasAnnotation("Relational:MaxIdentifierLength", 128);

            // Makes SQL Server IDENTITY the default value-generation strategy for integer keys in
            // this model. The per-property UseIdentityColumn calls below then mark each key
            // explicitly. Inserted rows get their key from the database, starting at 1 and
            // increasing by 1, rather than from the application.
            SqlServerModelBuilderExtensions.UseIdentityColumns(modelBuilder);

            // Each Entity block below configures one table. The CLR type name is a string, and
            // ToTable at the end sets the table name that migrations and queries use.
            _ = modelBuilder.Entity("ValbeLia.Models.ActiveDirectoryGroupModel", b =>
                {
                    // The key is a nullable int on the CLR side, but a primary key column is
                    // always NOT NULL in the database. A null Id marks an entity that has not been
                    // inserted yet, and the identity column fills it in on insert.
                    _ = b.Property<int?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    // Configures the int key as a SQL Server IDENTITY column, so the INSERT omits
                    // Id and EF Core reads the generated value back into the entity after saving.
                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int?>("Id"));

                    // Stored as a plain int with no check constraint, so any int value is accepted
                    // at the database level.
                    _ = b.Property<int>("AccessLevel")
                        .HasColumnType("int");

                    // IsRequired makes the column NOT NULL. HasMaxLength(100) together with
                    // nvarchar(100) means a 101-character GroupName fails on save with a SQL
                    // Server truncation error rather than being cut short.
                    _ = b.Property<string>("GroupName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.Property<string>("Section")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    // Declares Id as the primary key, giving the table a clustered primary key by
                    // SQL Server default.
                    _ = b.HasKey("Id");

                    // Table name without the "Model" suffix of the CLR type name. Renaming it here
                    // alone would not rename the table; a migration with a rename operation is
                    // needed for that.
                    _ = b.ToTable("ActiveDirectoryGroup");
                });

            // License assignment rows. They hold two foreign-key-like columns,
            // AtherInstanceModelId and MasterLicenseModelId, but the relationship section below
            // declares no relationship for this entity. The database therefore enforces no link or
            // cascade from either column.
            _ = modelBuilder.Entity("ValbeLia.Models.AssignedLicenseModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    // Upper-case property names are used as the column names unchanged, because no
                    // HasColumnName call renames them.
                    _ = b.Property<int>("ALLOWED_BROWSER_CONNECTIONS")
                        .HasColumnType("int");

                    // Nullable bigint; a row may exist with no instance id. Without a declared
                    // relationship, deleting an AtherInstance row leaves this value pointing at a
                    // missing row instead of clearing it.
                    _ = b.Property<long?>("AtherInstanceModelId")
                        .HasColumnType("bigint");

                    // Non-nullable datetimeoffset. An entity inserted without setting it stores
                    // DateTimeOffset's default value, because no database default is configured.
                    _ = b.Property<DateTimeOffset>("CreatedAt")
                        .HasColumnType("datetimeoffset");

                    // varbinary(max) with no IsRequired, so the blob column accepts NULL as well
                    // as byte arrays of any size up to the SQL Server max type limit.
                    _ = b.Property<byte[]>("LICENSE_BLOB")
                        .HasColumnType("varbinary(max)");

                    // Required but unbounded nvarchar(max). Because it is a max type, SQL Server
                    // cannot use it as an index key, and no index on it is declared here.
                    _ = b.Property<string>("LICENSE_ID")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    // Non-nullable bigint, so every assigned license row carries a value. Nothing
                    // at the database level checks it against the MasterLicense table.
                    _ = b.Property<long>("MasterLicenseModelId")
                        .HasColumnType("bigint");

                    // Plain int counts. Nothing in the model relates them to the *_MAX columns on
                    // MasterLicense, so any limit between them must be checked in application
                    // code.
                    _ = b.Property<int>("NUMBER_OF_CONNECTIONS")
                        .HasColumnType("int");

                    _ = b.HasKey("Id");

                    _ = b.ToTable("AssignedLicense");
                });

            // Join table between AtherInstance and AudioNetworkConfiguration that also carries its
            // own data. Several other tables reference its Id, and the two columns this migration
            // adds live here.
            _ = modelBuilder.Entity("ValbeLia.Models.AtherInstanceAudioNetworkConfigurationModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    // Required foreign key to AtherInstance, configured as cascading in the
                    // relationship section. Deleting an instance deletes its rows here, and their
                    // own cascading dependents with them.
                    _ = b.Property<long>("AtherInstanceModelId")
                        .HasColumnType("bigint");

                    // Required foreign key to AudioNetworkConfiguration, also cascading. Removing
                    // a configuration removes every instance link to it.
                    _ = b.Property<long>("AudioNetworkConfigurationModelId")
                        .HasColumnType("bigint");

                    // Matches the column Up adds: DateTimeOffset? maps to a nullable
                    // datetimeoffset. If the type or nullability changed here without a matching
                    // migration, the model and the schema would disagree.
                    _ = b.Property<DateTimeOffset?>("LastAppliedAt")
                        .HasColumnType("datetimeoffset");

                    // Matches the bigint column Up adds. Nullable long? on the entity lets a null
                    // value stand for rows where nothing has been stored yet.
                    _ = b.Property<long?>("LastAppliedConfigurationVersion")
                        .HasColumnType("bigint");

                    // Identity primary key. Dependents such as AutomationRule and WebPanelRole
                    // reference this value in their AtherInstanceAudioNetworkConfigurationModelId
                    // or InstanceAudioNetworkConfigurationModelId columns.
                    _ = b.HasKey("Id");

                    // Non-unique indexes on both foreign keys. They serve lookups by instance or
                    // by configuration, and let SQL Server find the rows to cascade-delete without
                    // scanning the table. Because the indexes are non-unique, the same instance
                    // and configuration pair may appear in more than one row.
                    _ = b.HasIndex("AtherInstanceModelId");

                    _ = b.HasIndex("AudioNetworkConfigurationModelId");

                    _ = b.ToTable("AtherInstanceAudioNetworkConfiguration");
                });

            // Audio device rows per AtherInstance. The column layout is identical to
            // AtherInstanceOutputAudioDevice, but the rows are kept in a separate table and
            // reached through a different navigation.
            _ = modelBuilder.Entity("ValbeLia.Models.AtherInstanceInputAudioDeviceModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    // Required and cascading: all of an instance's input device rows disappear
                    // when the instance is deleted.
                    _ = b.Property<long>("AtherInstanceModelId")
                        .HasColumnType("bigint");

                    _ = b.Property<int>("CurrentSampleRate")
                        .HasColumnType("int");

                    _ = b.Property<int>("DeviceId")
                        .HasColumnType("int");

                    _ = b.Property<int>("DuplexChannels")
                        .HasColumnType("int");

                    _ = b.Property<int>("InputChannels")
                        .HasColumnType("int");

                    // Two bit flags per row. The model does not stop more than one device of the
                    // same instance from being flagged as default.
                    _ = b.Property<bool>("IsDefaultInput")
                        .HasColumnType("bit");

                    _ = b.Property<bool>("IsDefaultOutput")
                        .HasColumnType("bit");

                    // Device names are required and limited to 500 characters; longer names fail
                    // on insert with a truncation error.
                    _ = b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(500)
                        .HasColumnType("nvarchar(500)");

                    // NativeFormats is stored as a bigint with no interpretation at the database
                    // level.
                    _ = b.Property<long>("NativeFormats")
                        .HasColumnType("bigint");

                    _ = b.Property<int>("OutputChannels")
                        .HasColumnType("int");

                    _ = b.Property<int>("PreferredSampleRate")
                        .HasColumnType("int");

                    // Optional text holding serialized sample rates, capped at 2000 characters.
                    // The database does not parse or validate its contents.
                    _ = b.Property<string>("SampleRatesJson")
                        .HasMaxLength(2000)
                        .HasColumnType("nvarchar(2000)");

                    _ = b.HasKey("Id");

                    // Non-unique index on the owning instance, used by the cascade and by
                    // per-instance queries.
                    _ = b.HasIndex("AtherInstanceModelId");

                    _ = b.ToTable("AtherInstanceInputAudioDevice");
                });

            // Central instance table. It is the principal for the device, network-interface,
            // audio-network-configuration, gRPC-access and system-event tables, all of which
            // cascade from it. Its own optional link to CertificateAuthority uses SetNull instead.
            _ = modelBuilder.Entity("ValbeLia.Models.AtherInstanceModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    // Nullable and limited to 50 characters. A null value is distinct from an
                    // empty string here.
                    _ = b.Property<string>("AcknowledgedAdminVersion")
                        .HasMaxLength(50)
                        .HasColumnType("nvarchar(50)");

                    _ = b.Property<string>("AcknowledgedCoreVersion")
                        .HasMaxLength(50)
                        .HasColumnType("nvarchar(50)");

                    _ = b.Property<int>("AudioDriftPackets")
                        .HasColumnType("int");

                    // Required strings are NOT NULL, so an insert with a null
                    // AudioInterfaceAddress fails. An empty string is still accepted.
                    _ = b.Property<string>("AudioInterfaceAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.Property<string>("AudioProvider")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.Property<string>("AudioRecordingFilePathTemplate")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("nvarchar(200)");

                    _ = b.Property<int>("AudioRecordingLength")
                        .HasColumnType("int");

                    // Optional link to CertificateAuthority. Deleting that authority sets this
                    // column to NULL instead of deleting the instance (see the SetNull
                    // relationship below).
                    _ = b.Property<long?>("CertificateAuthorityId")
                        .HasColumnType("bigint");

                    // Has a SQL default of 18 and is marked as generated on add. EF Core leaves a
                    // property out of the INSERT when it holds the CLR default, so an entity
                    // inserted with ForwardingLeadMs = 0 is stored as 18, not 0. Any nonzero value
                    // is written as given.
                    _ = b.Property<int>("ForwardingLeadMs")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasDefaultValue(18);

                    // Nullable and limited to 1000 characters. No index is declared on this
                    // column.
                    _ = b.Property<string>("GrpcApiKey")
                        .HasMaxLength(1000)
                        .HasColumnType("nvarchar(1000)");

                    // Optional identifier column, up to 100 characters, independent of the
                    // GrpcApiKey column above at the database level.
                    _ = b.Property<string>("GrpcApiKeyId")
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.Property<bool>("GrpcTlsActive")
                        .HasColumnType("bit");

                    // Required and backed by a unique index further down, so two instances cannot
                    // be saved with the same GrpcUri. A duplicate fails on SaveChanges with a
                    // unique-constraint error.
                    _ = b.Property<string>("GrpcUri")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("nvarchar(200)");

                    // Port numbers are plain ints with no range check; values outside 0 to 65535
                    // are stored as given.
                    _ = b.Property<int>("HttpPort")
                        .HasColumnType("int");

                    _ = b.Property<bool>("IgnoreMasterClock")
                        .HasColumnType("bit");

                    _ = b.Property<int>("InboundJitterMs")
                        .HasColumnType("int");

                    _ = b.Property<int>("InstanceType")
                        .HasColumnType("int");

                    // Optional log path, limited to 100 characters.
                    _ = b.Property<string>("LogFile")
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.Property<int>("LogLevel")
                        .HasColumnType("int");

                    _ = b.Property<int>("MulticastTtl")
                        .HasColumnType("int");

                    _ = b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("nvarchar(200)");

                    _ = b.Property<bool>("NmosAuthRequired")
                        .HasColumnType("bit");

                    // Optional text up to 1000 characters, stored as plain nvarchar with no
                    // transformation by the model.
                    _ = b.Property<string>("NmosAuthSecret")
                        .HasMaxLength(1000)
                        .HasColumnType("nvarchar(1000)");

                    _ = b.Property<bool>("NmosControllerEnabled")
                        .HasColumnType("bit");

                    // Same default rule as ForwardingLeadMs: a zero value on insert is replaced by
                    // the database default of 5001.
                    _ = b.Property<int>("NmosControllerFacadePort")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasDefaultValue(5001);

                    _ = b.Property<bool>("NmosEnabled")
                        .HasColumnType("bit");

                    // Database default 50055, applied whenever the property is 0 at insert time.
                    // Updates write the value as it is, including 0.
                    _ = b.Property<int>("NmosEventsPort")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasDefaultValue(50055);

                    // Database default 50054, with the same zero-on-insert behaviour as the other
                    // defaulted ports.
                    _ = b.Property<int>("NmosPort")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasDefaultValue(50054);

                    _ = b.Property<bool>("NmosUseTls")
                        .HasColumnType("bit");

                    _ = b.Property<int>("OutboundJitterMs")
                        .HasColumnType("int");

                    // Plain bit flag. Nothing in the model links it to PlayoutDelayMs.
                    _ = b.Property<bool>("PlayoutDelayAuto")
                        .HasColumnType("bit");

                    // Database default 18 whenever the property is 0 at insert. To store an
                    // explicit 0 delay, the row has to be updated after it is inserted.
                    _ = b.Property<int>("PlayoutDelayMs")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasDefaultValue(18);

                    _ = b.Property<int>("PtpDomain")
                        .HasColumnType("int");

                    _ = b.Property<string>("PtpInterfaceAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    // Database default 20, applied on insert when the property is 0.
                    _ = b.Property<int>("ResyncThresholdMs")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasDefaultValue(20);

                    _ = b.Property<int>("RpcPort")
                        .HasColumnType("int");

                    _ = b.Property<string>("SdpAddress")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("nvarchar(200)");

                    _ = b.Property<int>("SdpPort")
                        .HasColumnType("int");

                    _ = b.Property<int>("SyncInterval")
                        .HasColumnType("int");

                    // HasMaxLength(32000) is recorded on the property, but the column type is
                    // nvarchar(max). The length has no effect on the SQL column, which accepts
                    // text longer than 32000 characters.
                    _ = b.Property<string>("TlsCaCertificatePem")
                        .HasMaxLength(32000)
                        .HasColumnType("nvarchar(max)");

                    _ = b.Property<int>("WebRtcUdpPort")
                        .HasColumnType("int");

                    _ = b.Property<int>("WsPort")
                        .HasColumnType("int");

                    // Identity key of type long?, like most tables here.
                    _ = b.HasKey("Id");

                    // Non-unique index on the optional authority link. It lets SQL Server find the
                    // instances to set to NULL when an authority is deleted.
                    _ = b.HasIndex("CertificateAuthorityId");

                    // Unique index over a required column. Each GrpcUri appears in at most one
                    // instance row; the index also speeds up lookups by URI.
                    _ = b.HasIndex("GrpcUri")
                        .IsUnique();

                    _ = b.ToTable("AtherInstance");
                });

            // Network interface rows owned by an AtherInstance through a required, cascading key.
            _ = modelBuilder.Entity("ValbeLia.Models.AtherInstanceNetworkInterfaceModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    _ = b.Property<long>("AtherInstanceModelId")
                        .HasColumnType("bigint");

                    // Optional name; the IpAddress below is required. A row can have an address
                    // without a name, but not the reverse.
                    _ = b.Property<string>("InterfaceName")
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.Property<string>("IpAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.HasKey("Id");

                    _ = b.HasIndex("AtherInstanceModelId");

                    _ = b.ToTable("AtherInstanceNetworkInterface");
                });

            // Output device rows. The columns are the same as the input device table, with their
            // own cascade from AtherInstance.
            _ = modelBuilder.Entity("ValbeLia.Models.AtherInstanceOutputAudioDeviceModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    _ = b.Property<long>("AtherInstanceModelId")
                        .HasColumnType("bigint");

                    _ = b.Property<int>("CurrentSampleRate")
                        .HasColumnType("int");

                    _ = b.Property<int>("DeviceId")
                        .HasColumnType("int");

                    _ = b.Property<int>("DuplexChannels")
                        .HasColumnType("int");

                    _ = b.Property<int>("InputChannels")
                        .HasColumnType("int");

                    _ = b.Property<bool>("IsDefaultInput")
                        .HasColumnType("bit");

                    _ = b.Property<bool>("IsDefaultOutput")
                        .HasColumnType("bit");

                    // Required device name, up to 500 characters.
                    _ = b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(500)
                        .HasColumnType("nvarchar(500)");

                    _ = b.Property<long>("NativeFormats")
                        .HasColumnType("bigint");

                    _ = b.Property<int>("OutputChannels")
                        .HasColumnType("int");

                    _ = b.Property<int>("PreferredSampleRate")
                        .HasColumnType("int");

                    _ = b.Property<string>("SampleRatesJson")
                        .HasMaxLength(2000)
                        .HasColumnType("nvarchar(2000)");

                    _ = b.HasKey("Id");

                    // Index for cascade and per-instance lookups, matching the input device table.
                    _ = b.HasIndex("AtherInstanceModelId");

                    _ = b.ToTable("AtherInstanceOutputAudioDevice");
                });

            // Audio entities tied to one instance-configuration row by
            // AtherInstanceAudioNetworkConfigurationModelId. No relationship is declared for that
            // column, so the database does not cascade these rows when the link row is deleted.
            // Several association tables reference AudioEntity with different delete rules.
            _ = modelBuilder.Entity("ValbeLia.Models.AudioEntityModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    _ = b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("bigint");

                    // Enum-like ints stored without constraints. AudioDirection, EntityType and
                    // the other columns together make up the unique index below.
                    _ = b.Property<int>("AudioDirection")
                        .HasColumnType("int");

                    // ChannelIndex is a bigint on this table, while some mapping tables use int
                    // channel indexes.
                    _ = b.Property<long>("ChannelIndex")
                        .HasColumnType("bigint");

                    _ = b.Property<int>("EntityType")
                        .HasColumnType("int");

                    // Required label up to 200 characters.
                    _ = b.Property<string>("Label")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("nvarchar(200)");

                    _ = b.Property<long>("SessionId")
                        .HasColumnType("bigint");

                    _ = b.HasKey("Id");

                    // Unique over five columns: configuration link, session, entity type, channel
                    // index and direction. Two rows may differ in only one of these. For example,
                    // channel 3 of session 7 can exist once as one direction and once as another,
                    // but a second identical row is rejected.
                    _ = b.HasIndex("AtherInstanceAudioNetworkConfigurationModelId", "SessionId", "EntityType", "ChannelIndex", "AudioDirection")
                        .IsUnique();

                    _ = b.ToTable("AudioEntity");
                });

            // Audio file rows. They carry a configuration link column with no declared
            // relationship and no index.
            _ = modelBuilder.Entity("ValbeLia.Models.AudioFileModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    // Non-nullable bigint that the database does not check against
                    // AtherInstanceAudioNetworkConfiguration.
                    _ = b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("bigint");

                    _ = b.Property<bool>("AutoPlay")
                        .HasColumnType("bit");

                    _ = b.Property<long>("ChannelCount")
                        .HasColumnType("bigint");

                    _ = b.Property<int>("Duration")
                        .HasColumnType("int");

                    // Required file location up to 500 characters, stored as text with no
                    // uniqueness rule.
                    _ = b.Property<string>("FileLocation")
                        .IsRequired()
                        .HasMaxLength(500)
                        .HasColumnType("nvarchar(500)");

                    // Gain here is an int, unlike the real-typed Gain columns on the recording and
                    // SIP association tables.
                    _ = b.Property<int>("Gain")
                        .HasColumnType("int");

                    _ = b.Property<bool>("Repeat")
                        .HasColumnType("bit");

                    _ = b.Property<long>("SessionId")
                        .HasColumnType("bigint");

                    // StartTime is stored as a bigint without a unit recorded in the model.
                    _ = b.Property<long>("StartTime")
                        .HasColumnType("bigint");

                    _ = b.Property<string>("StreamName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.HasKey("Id");

                    _ = b.ToTable("AudioFile");
                });

            // Named configuration rows. AtherInstanceAudioNetworkConfiguration links them to
            // instances, and deleting one removes those links through the cascade.
            _ = modelBuilder.Entity("ValbeLia.Models.AudioNetworkConfigurationModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    // Required name, up to 200 characters, with no unique index, so duplicate
                    // names are allowed.
                    _ = b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("nvarchar(200)");

                    _ = b.HasKey("Id");

                    _ = b.ToTable("AudioNetworkConfiguration");
                });

            // Recording definitions. They own source channel associations through a cascading key.
            _ = modelBuilder.Entity("ValbeLia.Models.AudioRecordingModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    _ = b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("bigint");

                    _ = b.Property<bool>("AutoStart")
                        .HasColumnType("bit");

                    _ = b.Property<string>("FilePath")
                        .IsRequired()
                        .HasMaxLength(500)
                        .HasColumnType("nvarchar(500)");

                    _ = b.Property<int>("Format")
                        .HasColumnType("int");

                    // Limits are stored as bigints; the database puts no range or sign rule on
                    // them.
                    _ = b.Property<long>("MaxDurationSeconds")
                        .HasColumnType("bigint");

                    _ = b.Property<long>("MaxFileSizeBytes")
                        .HasColumnType("bigint");

                    _ = b.Property<int>("NumberOfChannels")
                        .HasColumnType("int");

                    _ = b.Property<long>("RecordingId")
                        .HasColumnType("bigint");

                    // Required recording name, up to 200 characters.
                    _ = b.Property<string>("RecordingName")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("nvarchar(200)");

                    _ = b.Property<int>("SampleRate")
                        .HasColumnType("int");

                    _ = b.Property<long>("SplitDurationSeconds")
                        .HasColumnType("bigint");

                    _ = b.Property<bool>("SplitFiles")
                        .HasColumnType("bit");

                    _ = b.Property<bool>("StartImmediately")
                        .HasColumnType("bit");

                    _ = b.HasKey("Id");

                    _ = b.ToTable("AudioRecording");
                });

            // Maps source audio entities into recording channels. Its two foreign keys have
            // opposite delete rules: deleting the recording cascades here, while deleting a
            // referenced AudioEntity is refused.
            _ = modelBuilder.Entity("ValbeLia.Models.AudioRecordingSourceChannelAssociationModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    _ = b.Property<long>("AudioRecordingModelId")
                        .HasColumnType("bigint");

                    // Gain is a real, SQL Server's 4-byte float, matching the C# float property.
                    _ = b.Property<float>("Gain")
                        .HasColumnType("real");

                    // Recording channel index as an int. No uniqueness rule stops two rows from
                    // targeting the same channel of one recording.
                    _ = b.Property<int>("RecordingChannelIndex")
                        .HasColumnType("int");

                    _ = b.Property<long>("SourceAudioEntityModelId")
                        .HasColumnType("bigint");

                    _ = b.HasKey("Id");

                    // One index per foreign key, for joins and for the checks SQL Server runs when
                    // a referenced row is deleted.
                    _ = b.HasIndex("AudioRecordingModelId");

                    _ = b.HasIndex("SourceAudioEntityModelId");

                    _ = b.ToTable("AudioRecordingSourceChannelAssociation");
                });

            // Source-to-destination links between two AudioEntity rows. Both foreign keys point at
            // the same table and both use NoAction.
            _ = modelBuilder.Entity("ValbeLia.Models.AudioStreamChannelAssociationModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    _ = b.Property<long>("DestinationEntityId")
                        .HasColumnType("bigint");

                    // Gain here is a bigint, unlike the real Gain on other association tables.
                    _ = b.Property<long>("Gain")
                        .HasColumnType("bigint");

                    _ = b.Property<long>("SourceEntityId")
                        .HasColumnType("bigint");

                    _ = b.HasKey("Id");

                    // Indexes on both entity references, used when SQL Server checks whether an
                    // AudioEntity can be deleted.
                    _ = b.HasIndex("DestinationEntityId");

                    _ = b.HasIndex("SourceEntityId");

                    _ = b.ToTable("AudioStreamChannelAssociation");
                });

            // Automation rules attached to an instance-configuration row by a required, cascading
            // key with no navigation on either side.
            _ = modelBuilder.Entity("ValbeLia.Models.AutomationRuleModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    _ = b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("bigint");

                    // Required JSON text in nvarchar(max); the database stores it as text and does
                    // not validate it.
                    _ = b.Property<string>("RuleDefinitionJson")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    _ = b.HasKey("Id");

                    _ = b.HasIndex("AtherInstanceAudioNetworkConfigurationModelId");

                    _ = b.ToTable("AutomationRule");
                });

            // Certificate authority rows. AtherInstance references them with SetNull, and
            // GrpcCredential references them with NoAction, so deleting an authority has different
            // effects on the two tables.
            _ = modelBuilder.Entity("ValbeLia.Models.CertificateAuthorityModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    // Required PEM text. The 32000 length sits on the property, but the column is
                    // nvarchar(max).
                    _ = b.Property<string>("CertificatePem")
                        .IsRequired()
                        .HasMaxLength(32000)
                        .HasColumnType("nvarchar(max)");

                    // Times on this table are bigint Unix milliseconds, not datetimeoffset.
                    _ = b.Property<long>("CreatedUnixMs")
                        .HasColumnType("bigint");

                    // IsDefault is a plain bit. No filtered unique index limits how many rows can
                    // have it set.
                    _ = b.Property<bool>("IsDefault")
                        .HasColumnType("bit");

                    _ = b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("nvarchar(200)");

                    _ = b.Property<long>("NotAfterUnixMs")
                        .HasColumnType("bigint");

                    // Optional, so an authority row can hold a certificate without a private key.
                    // The column is nvarchar(max).
                    _ = b.Property<string>("PrivateKeyPem")
                        .HasMaxLength(32000)
                        .HasColumnType("nvarchar(max)");

                    // Required fingerprint text up to 200 characters. No unique index is declared,
                    // so duplicates are not rejected by the database.
                    _ = b.Property<string>("Sha256Fingerprint")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("nvarchar(200)");

                    _ = b.Property<string>("Subject")
                        .IsRequired()
                        .HasMaxLength(500)
                        .HasColumnType("nvarchar(500)");

                    _ = b.HasKey("Id");

                    _ = b.ToTable("CertificateAuthority");
                });

            // The key here is a non-nullable long, unlike the long? keys elsewhere. An unsaved
            // entity has Id 0, which EF Core treats as unset, so the database still generates the
            // identity value.
            _ = modelBuilder.Entity("ValbeLia.Models.DomainModel", b =>
                {
                    _ = b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long>("Id"));

                    _ = b.Property<string>("BaseDn")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.Property<string>("Domain")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.Property<string>("LdapServerIp")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    // Port stored as a plain int with no range check.
                    _ = b.Property<int>("LdapServerPort")
                        .HasColumnType("int");

                    _ = b.HasKey("Id");

                    _ = b.ToTable("Domain");
                });

            // Access rows pairing a GrpcCredential with an AtherInstance. Both keys are required
            // and both cascade, so deleting either side removes the pairing.
            _ = modelBuilder.Entity("ValbeLia.Models.GrpcCredentialAccessModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    // Allowed is a plain bit per pairing, separate from the credential's
                    // RevokedUnixMs.
                    _ = b.Property<bool>("Allowed")
                        .HasColumnType("bit");

                    _ = b.Property<string>("ApiKey")
                        .HasMaxLength(1000)
                        .HasColumnType("nvarchar(1000)");

                    _ = b.Property<string>("ApiKeyId")
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.Property<long>("AtherInstanceModelId")
                        .HasColumnType("bigint");

                    _ = b.Property<long>("GrpcCredentialModelId")
                        .HasColumnType("bigint");

                    _ = b.Property<string>("LastError")
                        .HasMaxLength(1000)
                        .HasColumnType("nvarchar(1000)");

                    // Nullable Unix milliseconds; null means no value has been stored.
                    _ = b.Property<long?>("ProvisionedUnixMs")
                        .HasColumnType("bigint");

                    _ = b.HasKey("Id");

                    // The composite unique index below starts with GrpcCredentialModelId, so it
                    // cannot efficiently serve lookups by AtherInstanceModelId alone. This
                    // separate index covers those lookups.
                    _ = b.HasIndex("AtherInstanceModelId");

                    // Unique per credential and instance. Saving a second access row for the same
                    // pair fails, so existing rows must be updated instead.
                    _ = b.HasIndex("GrpcCredentialModelId", "AtherInstanceModelId")
                        .IsUnique();

                    _ = b.ToTable("GrpcCredentialAccess");
                });

            // Credential rows with optional authority, PEM and key text. CreatedUnixMs,
            // NotAfterUnixMs and RevokedUnixMs use Unix milliseconds.
            _ = modelBuilder.Entity("ValbeLia.Models.GrpcCredentialModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    // Optional authority link with NoAction on delete. An authority still
                    // referenced here cannot be deleted until these rows are cleared or removed.
                    _ = b.Property<long?>("CertificateAuthorityId")
                        .HasColumnType("bigint");

                    _ = b.Property<string>("CertificatePem")
                        .HasMaxLength(32000)
                        .HasColumnType("nvarchar(max)");

                    _ = b.Property<long>("CreatedUnixMs")
                        .HasColumnType("bigint");

                    _ = b.Property<long>("NotAfterUnixMs")
                        .HasColumnType("bigint");

                    _ = b.Property<int>("OwnerKind")
                        .HasColumnType("int");

                    _ = b.Property<string>("OwnerName")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("nvarchar(200)");

                    _ = b.Property<string>("PrivateKeyPem")
                        .HasMaxLength(32000)
                        .HasColumnType("nvarchar(max)");

                    // Nullable; null means the credential has no revocation time stored.
                    _ = b.Property<long?>("RevokedUnixMs")
                        .HasColumnType("bigint");

                    _ = b.Property<int>("Role")
                        .HasColumnType("int");

                    // Required serial number up to 100 characters, with no unique index.
                    _ = b.Property<string>("SerialNumber")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.Property<string>("Sha256Fingerprint")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("nvarchar(200)");

                    _ = b.Property<int>("Source")
                        .HasColumnType("int");

                    _ = b.Property<string>("Subject")
                        .IsRequired()
                        .HasMaxLength(500)
                        .HasColumnType("nvarchar(500)");

                    _ = b.HasKey("Id");

                    _ = b.HasIndex("CertificateAuthorityId");

                    // Non-unique composite index for lookups by owner kind, optionally narrowed by
                    // owner name. A single owner may hold several credentials.
                    _ = b.HasIndex("OwnerKind", "OwnerName");

                    _ = b.ToTable("GrpcCredential");
                });

            // HTTP auth profiles owned by an instance-configuration row through a cascading key.
            // The column is named InstanceAudioNetworkConfigurationModelId, without the "Ather"
            // prefix the other tables use.
            _ = modelBuilder.Entity("ValbeLia.Models.HttpAuthProfileModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    _ = b.Property<long>("InstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("bigint");

                    // Required JSON text, stored as nvarchar(max) with no validation in the
                    // database.
                    _ = b.Property<string>("ProfileDefinitionJson")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    _ = b.HasKey("Id");

                    // Index on the owning link for cascade and lookups.
                    _ = b.HasIndex("InstanceAudioNetworkConfigurationModelId");

                    _ = b.ToTable("HttpAuthProfile");
                });

            // Per-channel rows owned by an InboundStream through the ChannelConfiguration
            // collection; deleting the stream deletes them.
            _ = modelBuilder.Entity("ValbeLia.Models.InboundChannelConfigurationModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    _ = b.Property<long>("InboundStreamModelId")
                        .HasColumnType("bigint");

                    // Label is a bigint here, not text.
                    _ = b.Property<long>("Label")
                        .HasColumnType("bigint");

                    _ = b.HasKey("Id");

                    _ = b.HasIndex("InboundStreamModelId");

                    // The table name keeps the "Model" suffix, unlike most other tables here.
                    // Queries and later migrations must use this exact name.
                    _ = b.ToTable("InboundChannelConfigurationModel");
                });

            // Inbound stream rows. They are the principal for channel configurations (cascading)
            // and for optional links from OutboundStream and PanelConfiguration (non-cascading).
            _ = modelBuilder.Entity("ValbeLia.Models.InboundStreamModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    _ = b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("bigint");

                    _ = b.Property<int>("ClockReference")
                        .HasColumnType("int");

                    _ = b.Property<string>("Codec")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.Property<string>("DestinationInterfaceAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    // Optional sender address up to 45 characters.
                    _ = b.Property<string>("MulticastSenderIp")
                        .HasMaxLength(45)
                        .HasColumnType("nvarchar(45)");

                    _ = b.Property<int>("PacketTimeMicroseconds")
                        .HasColumnType("int");

                    // ProvisionedAt is a bigint here, not a datetimeoffset.
                    _ = b.Property<long>("ProvisionedAt")
                        .HasColumnType("bigint");

                    _ = b.Property<string>("RemoteAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.Property<int>("RemoteAddressPort")
                        .HasColumnType("int");

                    _ = b.Property<int>("SampleRate")
                        .HasColumnType("int");

                    _ = b.Property<long>("SessionId")
                        .HasColumnType("bigint");

                    _ = b.Property<long>("SessionVersion")
                        .HasColumnType("bigint");

                    // Required stream name up to 100 characters, with no unique index.
                    _ = b.Property<string>("StreamName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.HasKey("Id");

                    _ = b.ToTable("InboundStream");
                });

            // Input device stream rows with a plain configuration link column and no declared
            // relationship.
            _ = modelBuilder.Entity("ValbeLia.Models.InputDeviceAudioStreamModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    _ = b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("bigint");

                    _ = b.Property<int>("DeviceId")
                        .HasColumnType("int");

                    _ = b.Property<long>("ProvisionedAt")
                        .HasColumnType("bigint");

                    _ = b.Property<int>("SampleRate")
                        .HasColumnType("int");

                    _ = b.Property<long>("SessionId")
                        .HasColumnType("bigint");

                    _ = b.Property<string>("StreamName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.HasKey("Id");

                    _ = b.ToTable("InputDeviceAudioStream");
                });

            // Group table whose key is GroupId, an int identity, not Id.
            _ = modelBuilder.Entity("ValbeLia.Models.LocalUserGroupModel", b =>
                {
                    _ = b.Property<int>("GroupId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("GroupId"));

                    // Required group name up to 100 characters, not unique at the database level.
                    _ = b.Property<string>("GroupName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.HasKey("GroupId");

                    _ = b.ToTable("LocalUserGroup");
                });

            // Login rows keyed by UserName. The key has no value generation, so every insert must
            // supply a non-null UserName, and a duplicate UserName fails as a primary key
            // violation.
            _ = modelBuilder.Entity("ValbeLia.Models.LoginModel", b =>
                {
                    // As the primary key, this column is NOT NULL even without IsRequired.
                    // Usernames are limited to 100 characters.
                    _ = b.Property<string>("UserName")
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    // Plain int. No relationship to LocalUserGroup is declared, so the database
                    // accepts a GroupId that matches no group.
                    _ = b.Property<int>("GroupId")
                        .HasColumnType("int");

                    // Required, up to 100 characters, stored as given by the entity with no
                    // transformation in the model.
                    _ = b.Property<string>("Password")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.HasKey("UserName");

                    _ = b.ToTable("Login");
                });

            // Master license rows. They mix bigint timestamps (CreatedAt, UpdatedAt) with a
            // datetimeoffset RevokedAt.
            _ = modelBuilder.Entity("ValbeLia.Models.MasterLicenseModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    _ = b.Property<int>("ALLOWED_BROWSER_CONNECTIONS_MAX")
                        .HasColumnType("int");

                    _ = b.Property<long?>("AtherInstanceModelId")
                        .HasColumnType("bigint");

                    // CreatedAt is a bigint here but a datetimeoffset on AssignedLicense, so code
                    // comparing the two must convert between them.
                    _ = b.Property<long>("CreatedAt")
                        .HasColumnType("bigint");

                    // Nullable, so a license row may have no expiry value stored.
                    _ = b.Property<long?>("DATE_TIME_OF_EXPIRY")
                        .HasColumnType("bigint");

                    // Optional nvarchar(max) text columns; none of them is indexed.
                    _ = b.Property<string>("ISSUER")
                        .HasColumnType("nvarchar(max)");

                    _ = b.Property<bool>("IsValid")
                        .HasColumnType("bit");

                    _ = b.Property<string>("KEY_VERSION")
                        .HasColumnType("nvarchar(max)");

                    _ = b.Property<byte[]>("LICENSE_BLOB")
                        .HasColumnType("varbinary(max)");

                    _ = b.Property<string>("LICENSE_ID")
                        .HasColumnType("nvarchar(max)");

                    _ = b.Property<int>("NUMBER_OF_CONNECTIONS_MAX")
                        .HasColumnType("int");

                    // Nullable datetimeoffset; null means no revocation time is stored.
                    _ = b.Property<DateTimeOffset?>("RevokedAt")
                        .HasColumnType("datetimeoffset");

                    _ = b.Property<string>("SIGNATURE_BASE64")
                        .HasColumnType("nvarchar(max)");

                    // Non-nullable bigint without a default. An entity inserted without setting it
                    // stores 0.
                    _ = b.Property<long>("UpdatedAt")
                        .HasColumnType("bigint");

                    _ = b.HasKey("Id");

                    _ = b.ToTable("MasterLicense");
                });

            // Endpoint rows with a required base URL and label, and an optional bearer token.
            _ = modelBuilder.Entity("ValbeLia.Models.NmosEndpointModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    _ = b.Property<string>("BaseUrl")
                        .IsRequired()
                        .HasMaxLength(500)
                        .HasColumnType("nvarchar(500)");

                    // Optional token text up to 4000 characters, which is the largest fixed
                    // nvarchar length SQL Server allows before max.
                    _ = b.Property<string>("BearerToken")
                        .HasMaxLength(4000)
                        .HasColumnType("nvarchar(4000)");

                    _ = b.Property<int>("Kind")
                        .HasColumnType("int");

                    _ = b.Property<string>("Label")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("nvarchar(200)");

                    _ = b.HasKey("Id");

                    _ = b.ToTable("NmosEndpoint");
                });

            // Destination addresses owned by an OutboundStream through the DestinationAddresses
            // collection, with cascade delete.
            _ = modelBuilder.Entity("ValbeLia.Models.OutboundStreamDestinationAddressModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    _ = b.Property<string>("InterfaceAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.Property<string>("IpAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.Property<long>("OutboundStreamModelId")
                        .HasColumnType("bigint");

                    _ = b.Property<int>("Port")
                        .HasColumnType("int");

                    // TransportProtocol is optional and up to 20 characters. Null is a valid
                    // stored value.
                    _ = b.Property<string>("TransportProtocol")
                        .HasMaxLength(20)
                        .HasColumnType("nvarchar(20)");

                    _ = b.HasKey("Id");

                    // Index on the owning stream, used by the cascade and when loading a stream's
                    // destinations.
                    _ = b.HasIndex("OutboundStreamModelId");

                    _ = b.ToTable("OutboundStreamDestinationAddress");
                });

            // Outbound stream rows with an optional link to InboundStream. They own destination
            // addresses and are referenced by PanelConfiguration.
            _ = modelBuilder.Entity("ValbeLia.Models.OutboundStreamModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    _ = b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("bigint");

                    _ = b.Property<string>("Codec")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    // Nullable foreign key with no OnDelete, so EF Core's default applies: the
                    // database uses NO ACTION. An InboundStream still referenced here cannot be
                    // deleted by plain SQL. Deleting it through a context that has these rows
                    // loaded sets the link to null first.
                    _ = b.Property<long?>("InboundStreamModelId")
                        .HasColumnType("bigint");

                    _ = b.Property<int>("PacketTimeMicroseconds")
                        .HasColumnType("int");

                    _ = b.Property<long>("ProvisionedAt")
                        .HasColumnType("bigint");

                    _ = b.Property<int>("SampleRate")
                        .HasColumnType("int");

                    _ = b.Property<long>("SessionId")
                        .HasColumnType("bigint");

                    _ = b.Property<long>("SessionVersion")
                        .HasColumnType("bigint");

                    _ = b.Property<string>("StreamName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.HasKey("Id");

                    // Index on the optional inbound link, used for lookups and delete checks.
                    _ = b.HasIndex("InboundStreamModelId");

                    _ = b.ToTable("OutboundStream");
                });

            // Output device stream rows with a plain configuration link and no declared
            // relationship.
            _ = modelBuilder.Entity("ValbeLia.Models.OutputDeviceAudioModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    _ = b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("bigint");

                    _ = b.Property<int>("DeviceId")
                        .HasColumnType("int");

                    _ = b.Property<long>("ProvisionedAt")
                        .HasColumnType("bigint");

                    _ = b.Property<int>("SampleRate")
                        .HasColumnType("int");

                    _ = b.Property<long>("SessionId")
                        .HasColumnType("bigint");

                    _ = b.Property<string>("StreamName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.HasKey("Id");

                    _ = b.ToTable("OutputDeviceAudio");
                });

            // Destination addresses owned by a PacketForwardingStream through a required,
            // cascading key.
            _ = modelBuilder.Entity("ValbeLia.Models.PacketForwardingDestinationAddressModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    _ = b.Property<string>("DestinationInterfaceAddress")
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.Property<string>("IpAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.Property<long>("PacketForwardingStreamModelId")
                        .HasColumnType("bigint");

                    _ = b.Property<int>("Port")
                        .HasColumnType("int");

                    // Optional JSON settings up to 2000 characters; the database does not validate
                    // them.
                    _ = b.Property<string>("SrtSettingsJson")
                        .HasMaxLength(2000)
                        .HasColumnType("nvarchar(2000)");

                    // Optional role and protocol strings, each limited to 20 characters.
                    _ = b.Property<string>("TcpRole")
                        .HasMaxLength(20)
                        .HasColumnType("nvarchar(20)");

                    _ = b.Property<string>("TransportProtocol")
                        .HasMaxLength(20)
                        .HasColumnType("nvarchar(20)");

                    _ = b.HasKey("Id");

                    _ = b.HasIndex("PacketForwardingStreamModelId");

                    _ = b.ToTable("PacketForwardingDestinationAddress");
                });

            // Forwarding stream rows. They own destination addresses and carry a configuration
            // link column with no declared relationship.
            _ = modelBuilder.Entity("ValbeLia.Models.PacketForwardingStreamModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    _ = b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("bigint");

                    _ = b.Property<int>("ClockReference")
                        .HasColumnType("int");

                    _ = b.Property<string>("DestinationInterfaceAddress")
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    // Optional JSON text up to 500 characters, stored without validation.
                    _ = b.Property<string>("IdBytesJson")
                        .HasMaxLength(500)
                        .HasColumnType("nvarchar(500)");

                    _ = b.Property<int>("JitterMilliseconds")
                        .HasColumnType("int");

                    _ = b.Property<string>("MulticastSenderIp")
                        .HasMaxLength(45)
                        .HasColumnType("nvarchar(45)");

                    // PacketTimeMicroseconds and SampleRate are nullable on this table, unlike the
                    // required int versions on the other stream tables.
                    _ = b.Property<int?>("PacketTimeMicroseconds")
                        .HasColumnType("int");

                    _ = b.Property<long>("ProvisionedAt")
                        .HasColumnType("bigint");

                    _ = b.Property<int?>("SampleRate")
                        .HasColumnType("int");

                    _ = b.Property<long>("SessionId")
                        .HasColumnType("bigint");

                    // Required source address up to 100 characters; SourcePort below is a plain
                    // int.
                    _ = b.Property<string>("SourceIpAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.Property<int>("SourcePort")
                        .HasColumnType("int");

                    _ = b.Property<string>("SrtSettingsJson")
                        .HasMaxLength(2000)
                        .HasColumnType("nvarchar(2000)");

                    _ = b.Property<string>("StreamName")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("nvarchar(200)");

                    _ = b.Property<string>("TcpRole")
                        .HasMaxLength(20)
                        .HasColumnType("nvarchar(20)");

                    _ = b.Property<string>("TransportProtocol")
                        .HasMaxLength(20)
                        .HasColumnType("nvarchar(20)");

                    // Bit flag stored per stream.
                    _ = b.Property<bool>("UpdateMediaClockOnSend")
                        .HasColumnType("bit");

                    _ = b.HasKey("Id");

                    _ = b.ToTable("PacketForwardingStream");
                });

            // Panel configuration rows with two optional links, one to InboundStream and one to
            // OutboundStream. Both use EF Core's default non-cascading delete rule, and the rows
            // own PanelKey children through a cascade.
            _ = modelBuilder.Entity("ValbeLia.Models.PanelConfigurationModel", b =>
                {
                    // The annotation records "id" as the property's JSON name. The table column is
                    // still named Id.
                    _ = b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long>("Id"));

                    _ = b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("bigint");

                    // Optional inbound link. Deleting the InboundStream is refused by the database
                    // while this row still points at it.
                    _ = b.Property<long?>("InboundStreamModelId")
                        .HasColumnType("bigint");

                    _ = b.Property<string>("ListenCodec")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.Property<int>("ListenPacketTimeMicroseconds")
                        .HasColumnType("int");

                    _ = b.Property<int>("ListenPort")
                        .HasColumnType("int");

                    _ = b.Property<int>("ListenSampleRate")
                        .HasColumnType("int");

                    // NumberOfKeys is a plain int that the database does not check against the
                    // number of PanelKey rows.
                    _ = b.Property<int>("NumberOfKeys")
                        .HasColumnType("int");

                    _ = b.Property<long?>("OutboundStreamModelId")
                        .HasColumnType("bigint");

                    _ = b.Property<string>("PanelName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.Property<string>("TalkCodec")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.Property<int>("TalkPacketTimeMicroseconds")
                        .HasColumnType("int");

                    _ = b.Property<int>("TalkPort")
                        .HasColumnType("int");

                    _ = b.Property<int>("TalkSampleRate")
                        .HasColumnType("int");

                    _ = b.HasKey("Id");

                    // One index per optional stream link, used for lookups and delete checks.
                    _ = b.HasIndex("InboundStreamModelId");

                    _ = b.HasIndex("OutboundStreamModelId");

                    _ = b.ToTable("PanelConfiguration");
                });

            // Links panel keys to audio entities. The relationships below use the nullable long
            // columns AudioEntityId and PanelKeyId. AudioEntityModelId and PanelKeyModelId are
            // separate int columns that no relationship uses.
            _ = modelBuilder.Entity("ValbeLia.Models.PanelKeyAudioEntityModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    // Nullable foreign key to AudioEntity with the default non-cascading rule. A
                    // row can exist without an entity.
                    _ = b.Property<long?>("AudioEntityId")
                        .HasColumnType("bigint");

                    _ = b.Property<int>("AudioEntityModelId")
                        .HasColumnType("int");

                    // Direction is a plain int.
                    _ = b.Property<int>("Direction")
                        .HasColumnType("int");

                    // Nullable foreign key to PanelKey, shown on PanelKey as its Channels
                    // collection.
                    _ = b.Property<long?>("PanelKeyId")
                        .HasColumnType("bigint");

                    _ = b.Property<int>("PanelKeyModelId")
                        .HasColumnType("int");

                    _ = b.HasKey("Id");

                    _ = b.HasIndex("AudioEntityId");

                    _ = b.HasIndex("PanelKeyId");

                    _ = b.ToTable("PanelKeyAudioEntity");
                });

            // Panel key rows owned by a PanelConfiguration through KeyConfigurations. Deleting the
            // configuration cascades to its keys.
            _ = modelBuilder.Entity("ValbeLia.Models.PanelKeyModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    _ = b.Property<int>("Activation")
                        .HasColumnType("int");

                    // KeyPosition is a bigint with no unique index, so two keys on one panel may
                    // share a position.
                    _ = b.Property<long>("KeyPosition")
                        .HasColumnType("bigint");

                    _ = b.Property<string>("Label")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.Property<long>("PanelConfigurationModelId")
                        .HasColumnType("bigint");

                    _ = b.HasKey("Id");

                    _ = b.HasIndex("PanelConfigurationModelId");

                    _ = b.ToTable("PanelKey");
                });

            // Category tags per PartyLine. The key is a non-nullable long identity.
            _ = modelBuilder.Entity("ValbeLia.Models.PartyLineCategoryModel", b =>
                {
                    _ = b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long>("Id"));

                    _ = b.Property<string>("Category")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("nvarchar(200)");

                    _ = b.Property<long>("PartyLineModelId")
                        .HasColumnType("bigint");

                    _ = b.HasKey("Id");

                    // Unique per party line and category. The same category can appear on many
                    // lines, but only once on each. Saving a duplicate pair fails.
                    _ = b.HasIndex("PartyLineModelId", "Category")
                        .IsUnique();

                    _ = b.ToTable("PartyLineCategory");
                });

            // Associates a PartyLine with optional talk and listen audio entities. The party-line
            // key cascades; the two entity keys are Restrict.
            _ = modelBuilder.Entity("ValbeLia.Models.PartyLineChannelAssociationModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    _ = b.Property<long?>("ListenAudioEntityModelId")
                        .HasColumnType("bigint");

                    // Nullable int; null is stored when no level is set.
                    _ = b.Property<int?>("ListenDbLevel")
                        .HasColumnType("int");

                    _ = b.Property<long>("PartyLineModelId")
                        .HasColumnType("bigint");

                    _ = b.Property<long?>("TalkAudioEntityModelId")
                        .HasColumnType("bigint");

                    _ = b.HasKey("Id");

                    // One index per foreign key, used by the cascade from PartyLine and by delete
                    // checks on AudioEntity.
                    _ = b.HasIndex("ListenAudioEntityModelId");

                    _ = b.HasIndex("PartyLineModelId");

                    _ = b.HasIndex("TalkAudioEntityModelId");

                    _ = b.ToTable("PartyLineChannelAssociation");
                });

            // Party line rows. Category rows and web panel role links cascade from them; the
            // configuration link column has no declared relationship.
            _ = modelBuilder.Entity("ValbeLia.Models.PartyLineModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    _ = b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("bigint");

                    _ = b.Property<string>("Label")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("nvarchar(200)");

                    // Optional page name up to 200 characters.
                    _ = b.Property<string>("Page")
                        .HasMaxLength(200)
                        .HasColumnType("nvarchar(200)");

                    _ = b.HasKey("Id");

                    _ = b.ToTable("PartyLine");
                });

            // Public key rows with an IsActive flag. No unique or filtered index limits how many
            // keys can be active.
            _ = modelBuilder.Entity("ValbeLia.Models.PublicKeyModel", b =>
                {
                    _ = b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long>("Id"));

                    _ = b.Property<string>("Algorithm")
                        .HasColumnType("nvarchar(max)");

                    _ = b.Property<DateTimeOffset>("CreatedAt")
                        .HasColumnType("datetimeoffset");

                    _ = b.Property<bool>("IsActive")
                        .HasColumnType("bit");

                    // Required key version and PEM text, both in nvarchar(max).
                    _ = b.Property<string>("KeyVersion")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    _ = b.Property<string>("PublicKeyPem")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    _ = b.HasKey("Id");

                    _ = b.ToTable("PublicKey");
                });

            // SIP account rows tied to a configuration by a plain column with no declared
            // relationship.
            _ = modelBuilder.Entity("ValbeLia.Models.SipAccountModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    // Required nvarchar(max) text. Used with the StrictAllowList flag, though the
                    // database does not link the two.
                    _ = b.Property<string>("AllowList")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    _ = b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("bigint");

                    _ = b.Property<bool>("AutoAnswer")
                        .HasColumnType("bit");

                    _ = b.Property<string>("DisplayName")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("nvarchar(200)");

                    _ = b.Property<string>("Domain")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("nvarchar(200)");

                    _ = b.Property<string>("OutboundProxy")
                        .IsRequired()
                        .HasMaxLength(500)
                        .HasColumnType("nvarchar(500)");

                    // Required, up to 200 characters, stored exactly as the entity holds it.
                    _ = b.Property<string>("Password")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("nvarchar(200)");

                    _ = b.Property<int>("Port")
                        .HasColumnType("int");

                    _ = b.Property<long>("SessionId")
                        .HasColumnType("bigint");

                    _ = b.Property<bool>("SkipRegistration")
                        .HasColumnType("bit");

                    _ = b.Property<bool>("StrictAllowList")
                        .HasColumnType("bit");

                    _ = b.Property<string>("TransportProtocol")
                        .IsRequired()
                        .HasMaxLength(20)
                        .HasColumnType("nvarchar(20)");

                    _ = b.Property<string>("Username")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("nvarchar(200)");

                    _ = b.HasKey("Id");

                    _ = b.ToTable("SipAccount");
                });

            // Links SIP call channels to a source AudioEntity. The foreign key cascades, so
            // deleting the entity removes these rows.
            _ = modelBuilder.Entity("ValbeLia.Models.SipCallChannelAssociationModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    // Gain is a real, the 4-byte float.
                    _ = b.Property<float>("Gain")
                        .HasColumnType("real");

                    _ = b.Property<long>("SessionId")
                        .HasColumnType("bigint");

                    _ = b.Property<long>("SourceEntityId")
                        .HasColumnType("bigint");

                    // TxChannelIndex is a bigint.
                    _ = b.Property<long>("TxChannelIndex")
                        .HasColumnType("bigint");

                    _ = b.HasKey("Id");

                    _ = b.HasIndex("SourceEntityId");

                    _ = b.ToTable("SipCallChannelAssociation");
                });

            // Channel mappings between incoming and outgoing streams. The stream ids are plain
            // bigint columns with no declared relationships or indexes.
            _ = modelBuilder.Entity("ValbeLia.Models.StreamChannelMappingModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    _ = b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("bigint");

                    _ = b.Property<float>("Gain")
                        .HasColumnType("real");

                    // Channel indexes are ints here, while the stream ids are bigints.
                    _ = b.Property<int>("IncomingChannelIndex")
                        .HasColumnType("int");

                    _ = b.Property<long>("IncomingStreamId")
                        .HasColumnType("bigint");

                    _ = b.Property<int>("OutgoingChannelIndex")
                        .HasColumnType("int");

                    _ = b.Property<long>("OutgoingStreamId")
                        .HasColumnType("bigint");

                    _ = b.HasKey("Id");

                    _ = b.ToTable("StreamChannelMapping");
                });

            // Destination addresses owned by a StreamRoutingOutgoingStream through OutgoingStream,
            // with cascade delete.
            _ = modelBuilder.Entity("ValbeLia.Models.StreamRoutingDestinationAddressModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    _ = b.Property<string>("DestinationInterfaceAddress")
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.Property<string>("IpAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.Property<int>("Port")
                        .HasColumnType("int");

                    // Required foreign key to the outgoing stream row's Id, not to its StreamId
                    // column.
                    _ = b.Property<long>("StreamRoutingOutgoingStreamModelId")
                        .HasColumnType("bigint");

                    _ = b.HasKey("Id");

                    _ = b.HasIndex("StreamRoutingOutgoingStreamModelId");

                    _ = b.ToTable("StreamRoutingDestinationAddress");
                });

            // Incoming routed streams with a plain configuration link column and no declared
            // relationships.
            _ = modelBuilder.Entity("ValbeLia.Models.StreamRoutingIncomingStreamModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    _ = b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("bigint");

                    // Optional JSON labels up to 2000 characters; the database does not check them
                    // against NumberOfChannels.
                    _ = b.Property<string>("ChannelLabelsJson")
                        .HasMaxLength(2000)
                        .HasColumnType("nvarchar(2000)");

                    _ = b.Property<string>("Codec")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("nvarchar(50)");

                    _ = b.Property<string>("DestinationInterfaceAddress")
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.Property<int>("NumberOfChannels")
                        .HasColumnType("int");

                    _ = b.Property<int>("PacketTimeMicroseconds")
                        .HasColumnType("int");

                    _ = b.Property<int>("SampleRate")
                        .HasColumnType("int");

                    _ = b.Property<string>("SourceIpAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.Property<int>("SourcePort")
                        .HasColumnType("int");

                    // StreamId is a bigint separate from the identity key, with no unique index.
                    _ = b.Property<long>("StreamId")
                        .HasColumnType("bigint");

                    _ = b.Property<string>("StreamName")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("nvarchar(200)");

                    _ = b.Property<string>("TransportProtocol")
                        .HasMaxLength(20)
                        .HasColumnType("nvarchar(20)");

                    _ = b.HasKey("Id");

                    _ = b.ToTable("StreamRoutingIncomingStream");
                });

            // Outgoing routed streams. They own destination addresses through a cascading key.
            _ = modelBuilder.Entity("ValbeLia.Models.StreamRoutingOutgoingStreamModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    _ = b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("bigint");

                    _ = b.Property<string>("ChannelLabelsJson")
                        .HasMaxLength(2000)
                        .HasColumnType("nvarchar(2000)");

                    _ = b.Property<string>("Codec")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("nvarchar(50)");

                    _ = b.Property<int>("NumberOfChannels")
                        .HasColumnType("int");

                    _ = b.Property<int>("PacketTimeMicroseconds")
                        .HasColumnType("int");

                    _ = b.Property<int>("SampleRate")
                        .HasColumnType("int");

                    // SessionVersion is a bigint stored per outgoing stream.
                    _ = b.Property<long>("SessionVersion")
                        .HasColumnType("bigint");

                    _ = b.Property<long>("StreamId")
                        .HasColumnType("bigint");

                    _ = b.Property<string>("StreamName")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("nvarchar(200)");

                    _ = b.HasKey("Id");

                    _ = b.ToTable("StreamRoutingOutgoingStream");
                });

            // System-wide settings table. Nothing in the model limits it to a single row.
            _ = modelBuilder.Entity("ValbeLia.Models.SystemConfiguration", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    // Database default 90. An entity inserted with SystemEventRetentionDays = 0 is
                    // stored as 90, because EF Core omits the CLR default and lets the database
                    // fill it in.
                    _ = b.Property<int>("SystemEventRetentionDays")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasDefaultValue(90);

                    // UseLdap is a plain bit flag.
                    _ = b.Property<bool>("UseLdap")
                        .HasColumnType("bit");

                    _ = b.HasKey("Id");

                    _ = b.ToTable("SystemConfiguration");
                });

            // System event rows owned by an AtherInstance through a required, cascading key.
            // Deleting the instance deletes its events.
            _ = modelBuilder.Entity("ValbeLia.Models.SystemEventModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    _ = b.Property<long>("AtherInstanceModelId")
                        .HasColumnType("bigint");

                    // Required, up to 64 characters. It is part of the per-instance ordering index
                    // below.
                    _ = b.Property<string>("BootId")
                        .IsRequired()
                        .HasMaxLength(64)
                        .HasColumnType("nvarchar(64)");

                    _ = b.Property<int>("Category")
                        .HasColumnType("int");

                    _ = b.Property<string>("ConditionId")
                        .HasMaxLength(200)
                        .HasColumnType("nvarchar(200)");

                    // Optional detail text up to 2000 characters; Title below is required and up
                    // to 500.
                    _ = b.Property<string>("Detail")
                        .HasMaxLength(2000)
                        .HasColumnType("nvarchar(2000)");

                    _ = b.Property<int>("EntityType")
                        .HasColumnType("int");

                    _ = b.Property<int>("Kind")
                        .HasColumnType("int");

                    // The three timestamp columns are bigint Unix milliseconds. Only
                    // TimestampUnixMs is indexed.
                    _ = b.Property<long>("RaisedAtUnixMs")
                        .HasColumnType("bigint");

                    _ = b.Property<long>("ReceivedAtUnixMs")
                        .HasColumnType("bigint");

                    _ = b.Property<long>("Sequence")
                        .HasColumnType("bigint");

                    _ = b.Property<long>("SessionId")
                        .HasColumnType("bigint");

                    _ = b.Property<int>("Severity")
                        .HasColumnType("int");

                    _ = b.Property<long>("TimestampUnixMs")
                        .HasColumnType("bigint");

                    _ = b.Property<string>("Title")
                        .IsRequired()
                        .HasMaxLength(500)
                        .HasColumnType("nvarchar(500)");

                    _ = b.HasKey("Id");

                    // Index on the timestamp alone, for time-range queries across all instances.
                    _ = b.HasIndex("TimestampUnixMs");

                    // Composite index for time-range queries within one instance. Its leading
                    // column also covers lookups by instance and the cascade from AtherInstance.
                    _ = b.HasIndex("AtherInstanceModelId", "TimestampUnixMs");

                    // Non-unique index over instance, BootId and Sequence. It speeds ordered
                    // lookups but does not stop duplicate sequence numbers.
                    _ = b.HasIndex("AtherInstanceModelId", "BootId", "Sequence");

                    _ = b.ToTable("SystemEvent");
                });

            // Tone generator rows tied to a configuration by a plain column with no declared
            // relationship.
            _ = modelBuilder.Entity("ValbeLia.Models.ToneChannelModel", b =>
                {
                    _ = b.Property<long?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long?>("Id"));

                    _ = b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("bigint");

                    // Frequency, Gain, SampleRate and Shape are plain ints with no range checks.
                    _ = b.Property<int>("Frequency")
                        .HasColumnType("int");

                    _ = b.Property<int>("Gain")
                        .HasColumnType("int");

                    _ = b.Property<int>("SampleRate")
                        .HasColumnType("int");

                    _ = b.Property<long>("SessionId")
                        .HasColumnType("bigint");

                    _ = b.Property<int>("Shape")
                        .HasColumnType("int");

                    _ = b.Property<string>("StreamName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.HasKey("Id");

                    _ = b.ToTable("ToneChannel");
                });

            // Web panel roles owned by an instance-configuration row through a cascading key.
            // Deleting them cascades further to role-party-line and user-role rows.
            _ = modelBuilder.Entity("ValbeLia.Models.WebPanelRoleModel", b =>
                {
                    _ = b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long>("Id"));

                    _ = b.Property<long>("AtherInstanceAudioNetworkConfigurationModelId")
                        .HasColumnType("bigint");

                    _ = b.Property<bool>("IsAdmin")
                        .HasColumnType("bit");

                    _ = b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    _ = b.HasKey("Id");

                    // Unique per configuration link and role name. Two configurations can each
                    // have a role called the same name, but one configuration cannot hold two.
                    _ = b.HasIndex("AtherInstanceAudioNetworkConfigurationModelId", "Name")
                        .IsUnique();

                    _ = b.ToTable("WebPanelRole");
                });

            // Join rows between WebPanelRole and PartyLine, each side with a cascading key.
            _ = modelBuilder.Entity("ValbeLia.Models.WebPanelRolePartyLineModel", b =>
                {
                    _ = b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long>("Id"));

                    _ = b.Property<long>("PartyLineModelId")
                        .HasColumnType("bigint");

                    _ = b.Property<long>("WebPanelRoleId")
                        .HasColumnType("bigint");

                    _ = b.HasKey("Id");

                    // The unique index below leads with WebPanelRoleId, so this separate index
                    // serves lookups by PartyLineModelId.
                    _ = b.HasIndex("PartyLineModelId");

                    // Unique pair of role and party line. Adding the same line to a role twice
                    // fails at save.
                    _ = b.HasIndex("WebPanelRoleId", "PartyLineModelId")
                        .IsUnique();

                    _ = b.ToTable("WebPanelRolePartyLine");
                });

            // Web panel user accounts keyed by a long identity, with a separate unique UserId
            // string.
            _ = modelBuilder.Entity("ValbeLia.Models.WebPanelUserModel", b =>
                {
                    _ = b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long>("Id"));

                    _ = b.Property<bool>("AllowEmptyPassword")
                        .HasColumnType("bit");

                    // AuthGeneration is a bigint stored per user with no default.
                    _ = b.Property<long>("AuthGeneration")
                        .HasColumnType("bigint");

                    _ = b.Property<long>("CreatedAt")
                        .HasColumnType("bigint");

                    _ = b.Property<string>("DisplayName")
                        .IsRequired()
                        .HasMaxLength(128)
                        .HasColumnType("nvarchar(128)");

                    _ = b.Property<long?>("LastLoginAt")
                        .HasColumnType("bigint");

                    // Optional, up to 255 characters. Null is allowed alongside the
                    // AllowEmptyPassword flag, though the database does not link the two.
                    _ = b.Property<string>("PasswordHash")
                        .HasMaxLength(255)
                        .HasColumnType("nvarchar(255)");

                    _ = b.Property<bool>("PasswordIsReset")
                        .HasColumnType("bit");

                    _ = b.Property<bool>("ResetPending")
                        .HasColumnType("bit");

                    // Optional text limited to 19 characters; a longer value fails on save.
                    _ = b.Property<string>("ResetToken")
                        .HasMaxLength(19)
                        .HasColumnType("nvarchar(19)");

                    _ = b.Property<string>("UserId")
                        .IsRequired()
                        .HasMaxLength(64)
                        .HasColumnType("nvarchar(64)");

                    _ = b.HasKey("Id");

                    // Unique UserId. A second user with the same id fails on insert, and lookups
                    // by UserId use this index.
                    _ = b.HasIndex("UserId")
                        .IsUnique();

                    _ = b.ToTable("WebPanelUser");
                });

            // Join rows between WebPanelUser and WebPanelRole, each with a cascading key, plus an
            // IsForced flag.
            _ = modelBuilder.Entity("ValbeLia.Models.WebPanelUserRoleModel", b =>
                {
                    _ = b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    _ = SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<long>("Id"));

                    _ = b.Property<bool>("IsForced")
                        .HasColumnType("bit");

                    _ = b.Property<long>("WebPanelRoleId")
                        .HasColumnType("bigint");

                    _ = b.Property<long>("WebPanelUserId")
                        .HasColumnType("bigint");

                    _ = b.HasKey("Id");

                    // The unique index below leads with WebPanelUserId, so this separate index
                    // serves lookups by role.
                    _ = b.HasIndex("WebPanelRoleId");

                    // Unique pair of user and role; a duplicate assignment fails at save.
                    _ = b.HasIndex("WebPanelUserId", "WebPanelRoleId")
                        .IsUnique();

                    _ = b.ToTable("WebPanelUserRole");
                });

            // Relationship pass: from here on, blocks declare foreign keys, delete rules and
            // navigations for entities whose columns were configured above.
            // AtherInstanceAudioNetworkConfiguration has two required parent relationships.
            _ = modelBuilder.Entity("ValbeLia.Models.AtherInstanceAudioNetworkConfigurationModel", b =>
                {
                    // Many join rows per instance, reached from AtherInstance through
                    // AudioNetworkConfigurations. Cascade means deleting an instance removes its
                    // join rows. Those deletions continue into AutomationRule, HttpAuthProfile and
                    // WebPanelRole, and from WebPanelRole into WebPanelRolePartyLine and
                    // WebPanelUserRole.
                    _ = b.HasOne("ValbeLia.Models.AtherInstanceModel", "AtherInstance")
                        .WithMany("AudioNetworkConfigurations")
                        .HasForeignKey("AtherInstanceModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // Second cascading parent. Deleting an AudioNetworkConfiguration removes its
                    // join rows and the same chain of dependents.
                    _ = b.HasOne("ValbeLia.Models.AudioNetworkConfigurationModel", "AudioNetworkConfiguration")
                        .WithMany("AtherInstances")
                        .HasForeignKey("AudioNetworkConfigurationModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // Declares the reference navigations that the two relationships above use from
                    // this side.
                    _ = b.Navigation("AtherInstance");

                    _ = b.Navigation("AudioNetworkConfiguration");
                });

            // Required, cascading ownership of input devices by AtherInstance through
            // InputAudioDevices.
            _ = modelBuilder.Entity("ValbeLia.Models.AtherInstanceInputAudioDeviceModel", b =>
                {
                    _ = b.HasOne("ValbeLia.Models.AtherInstanceModel", "AtherInstance")
                        .WithMany("InputAudioDevices")
                        .HasForeignKey("AtherInstanceModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    _ = b.Navigation("AtherInstance");
                });

            // No navigation on either side. SetNull makes SQL Server clear CertificateAuthorityId
            // on referencing instances when the authority row is deleted, so the instance rows
            // survive.
            _ = modelBuilder.Entity("ValbeLia.Models.AtherInstanceModel", b =>
                {
                    _ = b.HasOne("ValbeLia.Models.CertificateAuthorityModel", null)
                        .WithMany()
                        .HasForeignKey("CertificateAuthorityId")
                        .OnDelete(DeleteBehavior.SetNull);
                });

            // Network interfaces cascade from AtherInstance through NetworkInterfaces.
            _ = modelBuilder.Entity("ValbeLia.Models.AtherInstanceNetworkInterfaceModel", b =>
                {
                    _ = b.HasOne("ValbeLia.Models.AtherInstanceModel", "AtherInstance")
                        .WithMany("NetworkInterfaces")
                        .HasForeignKey("AtherInstanceModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    _ = b.Navigation("AtherInstance");
                });

            // Output devices cascade from AtherInstance through OutputAudioDevices.
            _ = modelBuilder.Entity("ValbeLia.Models.AtherInstanceOutputAudioDeviceModel", b =>
                {
                    _ = b.HasOne("ValbeLia.Models.AtherInstanceModel", "AtherInstance")
                        .WithMany("OutputAudioDevices")
                        .HasForeignKey("AtherInstanceModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    _ = b.Navigation("AtherInstance");
                });

            // Recording source associations: the parent recording cascades, while the source
            // entity is restricted.
            _ = modelBuilder.Entity("ValbeLia.Models.AudioRecordingSourceChannelAssociationModel", b =>
                {
                    // Deleting an AudioRecording deletes its SourceChannelAssociations rows.
                    _ = b.HasOne("ValbeLia.Models.AudioRecordingModel", "AudioRecording")
                        .WithMany("SourceChannelAssociations")
                        .HasForeignKey("AudioRecordingModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // Restrict maps to NO ACTION in SQL Server. Deleting an AudioEntity still used
                    // as a recording source fails until those association rows are removed.
                    _ = b.HasOne("ValbeLia.Models.AudioEntityModel", "SourceAudioEntity")
                        .WithMany()
                        .HasForeignKey("SourceAudioEntityModelId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    _ = b.Navigation("AudioRecording");

                    _ = b.Navigation("SourceAudioEntity");
                });

            // Both relationships point at AudioEntity with NoAction. SQL Server rejects two
            // cascading paths from the same parent table, so deleting an AudioEntity that is still
            // a source or destination here fails.
            _ = modelBuilder.Entity("ValbeLia.Models.AudioStreamChannelAssociationModel", b =>
                {
                    _ = b.HasOne("ValbeLia.Models.AudioEntityModel", "DestinationEntity")
                        .WithMany()
                        .HasForeignKey("DestinationEntityId")
                        .OnDelete(DeleteBehavior.NoAction)
                        .IsRequired();

                    // Same rule for the source side. Clear both the SourceEntityId and
                    // DestinationEntityId references before deleting an entity.
                    _ = b.HasOne("ValbeLia.Models.AudioEntityModel", "SourceEntity")
                        .WithMany()
                        .HasForeignKey("SourceEntityId")
                        .OnDelete(DeleteBehavior.NoAction)
                        .IsRequired();

                    _ = b.Navigation("DestinationEntity");

                    _ = b.Navigation("SourceEntity");
                });

            // A relationship declared with no navigations (null name, empty WithMany). Automation
            // rules still cascade when their instance-configuration row is deleted.
            _ = modelBuilder.Entity("ValbeLia.Models.AutomationRuleModel", b =>
                {
                    _ = b.HasOne("ValbeLia.Models.AtherInstanceAudioNetworkConfigurationModel", null)
                        .WithMany()
                        .HasForeignKey("AtherInstanceAudioNetworkConfigurationModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Access rows cascade from both parents, so deleting either the instance or the
            // credential removes them.
            _ = modelBuilder.Entity("ValbeLia.Models.GrpcCredentialAccessModel", b =>
                {
                    _ = b.HasOne("ValbeLia.Models.AtherInstanceModel", null)
                        .WithMany()
                        .HasForeignKey("AtherInstanceModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    _ = b.HasOne("ValbeLia.Models.GrpcCredentialModel", null)
                        .WithMany()
                        .HasForeignKey("GrpcCredentialModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // NoAction on the optional authority link. Deleting a referenced authority fails at
            // the database, unlike AtherInstance rows, whose link is set to NULL.
            _ = modelBuilder.Entity("ValbeLia.Models.GrpcCredentialModel", b =>
                {
                    _ = b.HasOne("ValbeLia.Models.CertificateAuthorityModel", null)
                        .WithMany()
                        .HasForeignKey("CertificateAuthorityId")
                        .OnDelete(DeleteBehavior.NoAction);
                });

            // HTTP auth profiles cascade from their instance-configuration row, keyed by the
            // differently named InstanceAudioNetworkConfigurationModelId column.
            _ = modelBuilder.Entity("ValbeLia.Models.HttpAuthProfileModel", b =>
                {
                    _ = b.HasOne("ValbeLia.Models.AtherInstanceAudioNetworkConfigurationModel", null)
                        .WithMany()
                        .HasForeignKey("InstanceAudioNetworkConfigurationModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Channel configurations cascade from InboundStream through its ChannelConfiguration
            // collection.
            _ = modelBuilder.Entity("ValbeLia.Models.InboundChannelConfigurationModel", b =>
                {
                    _ = b.HasOne("ValbeLia.Models.InboundStreamModel", null)
                        .WithMany("ChannelConfiguration")
                        .HasForeignKey("InboundStreamModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Destination addresses cascade from OutboundStream through DestinationAddresses.
            _ = modelBuilder.Entity("ValbeLia.Models.OutboundStreamDestinationAddressModel", b =>
                {
                    _ = b.HasOne("ValbeLia.Models.OutboundStreamModel", null)
                        .WithMany("DestinationAddresses")
                        .HasForeignKey("OutboundStreamModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Optional relationship without OnDelete, so EF Core's default for optional keys
            // applies. The database uses NO ACTION, and EF Core nulls the key on tracked
            // OutboundStream rows when their InboundStream is deleted through the context.
            _ = modelBuilder.Entity("ValbeLia.Models.OutboundStreamModel", b =>
                {
                    _ = b.HasOne("ValbeLia.Models.InboundStreamModel", null)
                        .WithMany("OutboundStreamItems")
                        .HasForeignKey("InboundStreamModelId");
                });

            // Destination addresses cascade from PacketForwardingStream and expose it through the
            // PacketForwardingStream reference.
            _ = modelBuilder.Entity("ValbeLia.Models.PacketForwardingDestinationAddressModel", b =>
                {
                    _ = b.HasOne("ValbeLia.Models.PacketForwardingStreamModel", "PacketForwardingStream")
                        .WithMany("DestinationAddresses")
                        .HasForeignKey("PacketForwardingStreamModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    _ = b.Navigation("PacketForwardingStream");
                });

            // Two optional, non-cascading links. A PanelConfiguration can reference an inbound
            // stream, an outbound stream, both or neither.
            _ = modelBuilder.Entity("ValbeLia.Models.PanelConfigurationModel", b =>
                {
                    _ = b.HasOne("ValbeLia.Models.InboundStreamModel", null)
                        .WithMany("PanelConfigurationItems")
                        .HasForeignKey("InboundStreamModelId");

                    // The outbound link follows the same default rule; both streams list these
                    // rows in PanelConfigurationItems.
                    _ = b.HasOne("ValbeLia.Models.OutboundStreamModel", null)
                        .WithMany("PanelConfigurationItems")
                        .HasForeignKey("OutboundStreamModelId");
                });

            // Both relationships are optional with the default delete rule. Deleting an
            // AudioEntity or PanelKey still referenced here is refused by the database, unless EF
            // Core first nulls the keys on loaded rows.
            _ = modelBuilder.Entity("ValbeLia.Models.PanelKeyAudioEntityModel", b =>
                {
                    _ = b.HasOne("ValbeLia.Models.AudioEntityModel", "AudioEntity")
                        .WithMany("AssociatedPanelKeys")
                        .HasForeignKey("AudioEntityId");

                    // PanelKey reaches these rows through its Channels collection.
                    _ = b.HasOne("ValbeLia.Models.PanelKeyModel", "PanelKey")
                        .WithMany("Channels")
                        .HasForeignKey("PanelKeyId");

                    _ = b.Navigation("AudioEntity");

                    _ = b.Navigation("PanelKey");
                });

            // Keys cascade from their PanelConfiguration through KeyConfigurations.
            _ = modelBuilder.Entity("ValbeLia.Models.PanelKeyModel", b =>
                {
                    _ = b.HasOne("ValbeLia.Models.PanelConfigurationModel", null)
                        .WithMany("KeyConfigurations")
                        .HasForeignKey("PanelConfigurationModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Categories cascade from PartyLine, so deleting a line removes its categories.
            _ = modelBuilder.Entity("ValbeLia.Models.PartyLineCategoryModel", b =>
                {
                    _ = b.HasOne("ValbeLia.Models.PartyLineModel", "PartyLine")
                        .WithMany("PartyLineCategories")
                        .HasForeignKey("PartyLineModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    _ = b.Navigation("PartyLine");
                });

            // Talk and listen links both target AudioEntity. Restrict on each keeps SQL Server
            // from having two cascade paths from the same table, and deleting a referenced entity
            // fails.
            _ = modelBuilder.Entity("ValbeLia.Models.PartyLineChannelAssociationModel", b =>
                {
                    _ = b.HasOne("ValbeLia.Models.AudioEntityModel", "ListenAudioEntity")
                        .WithMany()
                        .HasForeignKey("ListenAudioEntityModelId")
                        .OnDelete(DeleteBehavior.Restrict);

                    // The party-line key cascades, so removing a line removes its channel
                    // associations. No collection on PartyLine exposes them.
                    _ = b.HasOne("ValbeLia.Models.PartyLineModel", "PartyLine")
                        .WithMany()
                        .HasForeignKey("PartyLineModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // The talk side is also optional and restricted; a null TalkAudioEntityModelId
                    // is allowed.
                    _ = b.HasOne("ValbeLia.Models.AudioEntityModel", "TalkAudioEntity")
                        .WithMany()
                        .HasForeignKey("TalkAudioEntityModelId")
                        .OnDelete(DeleteBehavior.Restrict);

                    _ = b.Navigation("ListenAudioEntity");

                    _ = b.Navigation("PartyLine");

                    _ = b.Navigation("TalkAudioEntity");
                });

            // Unlike the recording and party-line associations, SIP call associations cascade, so
            // deleting an AudioEntity deletes them silently.
            _ = modelBuilder.Entity("ValbeLia.Models.SipCallChannelAssociationModel", b =>
                {
                    _ = b.HasOne("ValbeLia.Models.AudioEntityModel", "SourceEntity")
                        .WithMany()
                        .HasForeignKey("SourceEntityId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    _ = b.Navigation("SourceEntity");
                });

            // Routing destination addresses cascade from their outgoing stream and expose it as
            // OutgoingStream.
            _ = modelBuilder.Entity("ValbeLia.Models.StreamRoutingDestinationAddressModel", b =>
                {
                    _ = b.HasOne("ValbeLia.Models.StreamRoutingOutgoingStreamModel", "OutgoingStream")
                        .WithMany("DestinationAddresses")
                        .HasForeignKey("StreamRoutingOutgoingStreamModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    _ = b.Navigation("OutgoingStream");
                });

            // Events cascade from AtherInstance with no navigation on either side.
            _ = modelBuilder.Entity("ValbeLia.Models.SystemEventModel", b =>
                {
                    _ = b.HasOne("ValbeLia.Models.AtherInstanceModel", null)
                        .WithMany()
                        .HasForeignKey("AtherInstanceModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Roles cascade from their instance-configuration row. This is the link that carries
            // deletes from AtherInstance down to role party lines and user roles.
            _ = modelBuilder.Entity("ValbeLia.Models.WebPanelRoleModel", b =>
                {
                    _ = b.HasOne("ValbeLia.Models.AtherInstanceAudioNetworkConfigurationModel", null)
                        .WithMany()
                        .HasForeignKey("AtherInstanceAudioNetworkConfigurationModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Role-party-line rows have two cascading parents. Deleting either the PartyLine or
            // the WebPanelRole removes the link row.
            _ = modelBuilder.Entity("ValbeLia.Models.WebPanelRolePartyLineModel", b =>
                {
                    _ = b.HasOne("ValbeLia.Models.PartyLineModel", "PartyLine")
                        .WithMany()
                        .HasForeignKey("PartyLineModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    _ = b.HasOne("ValbeLia.Models.WebPanelRoleModel", "WebPanelRole")
                        .WithMany()
                        .HasForeignKey("WebPanelRoleId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    _ = b.Navigation("PartyLine");

                    _ = b.Navigation("WebPanelRole");
                });

            // User-role rows cascade from both the role and the user, so deleting a user clears
            // all of that user's role assignments.
            _ = modelBuilder.Entity("ValbeLia.Models.WebPanelUserRoleModel", b =>
                {
                    _ = b.HasOne("ValbeLia.Models.WebPanelRoleModel", "WebPanelRole")
                        .WithMany()
                        .HasForeignKey("WebPanelRoleId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    _ = b.HasOne("ValbeLia.Models.WebPanelUserModel", "WebPanelUser")
                        .WithMany()
                        .HasForeignKey("WebPanelUserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    _ = b.Navigation("WebPanelRole");

                    _ = b.Navigation("WebPanelUser");
                });

            // Final pass: declares the collection navigations on principal entities that the
            // relationships above named in WithMany. Every name here must match one used there.
            _ = modelBuilder.Entity("ValbeLia.Models.AtherInstanceModel", b =>
                {
                    _ = b.Navigation("AudioNetworkConfigurations");

                    _ = b.Navigation("InputAudioDevices");

                    _ = b.Navigation("NetworkInterfaces");

                    _ = b.Navigation("OutputAudioDevices");
                });

            // AssociatedPanelKeys is the collection side of the PanelKeyAudioEntity link.
            _ = modelBuilder.Entity("ValbeLia.Models.AudioEntityModel", b =>
                {
                    _ = b.Navigation("AssociatedPanelKeys");
                });

            // AtherInstances lists the join rows to AtherInstance for this configuration.
            _ = modelBuilder.Entity("ValbeLia.Models.AudioNetworkConfigurationModel", b =>
                {
                    _ = b.Navigation("AtherInstances");
                });

            // SourceChannelAssociations is the cascading collection of recording sources.
            _ = modelBuilder.Entity("ValbeLia.Models.AudioRecordingModel", b =>
                {
                    _ = b.Navigation("SourceChannelAssociations");
                });

            // InboundStream exposes three collections: its cascading channel configurations, and
            // the two optional, non-cascading link sets from OutboundStream and
            // PanelConfiguration.
            _ = modelBuilder.Entity("ValbeLia.Models.InboundStreamModel", b =>
                {
                    _ = b.Navigation("ChannelConfiguration");

                    _ = b.Navigation("OutboundStreamItems");

                    _ = b.Navigation("PanelConfigurationItems");
                });

            // OutboundStream exposes its owned DestinationAddresses and the PanelConfiguration
            // rows that point at it.
            _ = modelBuilder.Entity("ValbeLia.Models.OutboundStreamModel", b =>
                {
                    _ = b.Navigation("DestinationAddresses");

                    _ = b.Navigation("PanelConfigurationItems");
                });

            // Collection side of the cascading PacketForwardingDestinationAddress relationship.
            _ = modelBuilder.Entity("ValbeLia.Models.PacketForwardingStreamModel", b =>
                {
                    _ = b.Navigation("DestinationAddresses");
                });

            // KeyConfigurations lists the panel's keys, which cascade with it.
            _ = modelBuilder.Entity("ValbeLia.Models.PanelConfigurationModel", b =>
                {
                    _ = b.Navigation("KeyConfigurations");
                });

            // Channels is the optional PanelKeyAudioEntity collection on each key.
            _ = modelBuilder.Entity("ValbeLia.Models.PanelKeyModel", b =>
                {
                    _ = b.Navigation("Channels");
                });

            // PartyLineCategories is the cascading category collection.
            _ = modelBuilder.Entity("ValbeLia.Models.PartyLineModel", b =>
                {
                    _ = b.Navigation("PartyLineCategories");
                });

            _ = modelBuilder.Entity("ValbeLia.Models.StreamRoutingOutgoingStreamModel", b =>
                {
                    // DestinationAddresses on the routed outgoing stream, the last collection in
                    // the model.
                    _ = b.Navigation("DestinationAddresses");
                });
        }
    }
}
