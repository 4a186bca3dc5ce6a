/*
 * Builds the whole MySQL schema for an empty database through EF Core's migration builder. Up
 * first sets the database character set to utf8mb4. It then creates 55 tables in an order where
 * each foreign key's principal table already exists. After that it adds the secondary and unique
 * indexes and seeds one local user group and one login row. Several tables carry a parent id only
 * as a plain column, so those links are kept by application code rather than by the database. Down
 * drops the same 55 tables: leaf tables go first, and shared parents such as AtherInstance,
 * AudioNetworkConfiguration, OutboundStream and InboundStream go last, because MySQL refuses to
 * drop a table that another table's foreign key still references.
 */
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <inheritdoc />
    public partial class InitialCreate : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Tables created later in this method inherit utf8mb4 as their default character set;
            // every table and string column here also names utf8mb4 itself, so those settings do
            // not depend on this step alone. MySQL commits each DDL statement on its own, so if a
            // later CreateTable fails, the tables created before it stay in place, and running Up
            // again stops at the first table that already exists.
            migrationBuilder.AlterDatabase()
                .Annotation("MySql:CharSet", "utf8mb4");

            // Unlike most tables here, the key is a 32-bit int with AUTO_INCREMENT, so ids end at
            // 2147483647 rather than at the bigint limit. No foreign key points to or from this
            // table. AccessLevel is a plain int, so the database takes any value and the range is
            // left to the code that reads it. GroupName and Section are required and hold at most
            // 100 characters; in MySQL's strict mode a longer value is rejected, and outside
            // strict mode it is cut with a warning.
            migrationBuilder.CreateTable(
                name: "ActiveDirectoryGroup",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    GroupName = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Section = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    AccessLevel = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ActiveDirectoryGroup", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // This table is standalone: it has no foreign keys and no extra indexes, so nothing in
            // the schema stops two rows from sharing an InstallationId. InstallationId is required
            // and holds at most 32 characters, while the descriptive fields Name, Url and Contact
            // may be NULL. CreatedUnixMs is a bigint, not a datetime, so any time meaning and its
            // unit are set by the code that writes it. AnnounceOnNetwork is a bool stored as
            // tinyint(1), read back as false for 0 and true for any other value.
            migrationBuilder.CreateTable(
                name: "AdminIdentity",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    InstallationId = table.Column<string>(type: "varchar(32)", maxLength: 32, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    InstallationHardwareId = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Name = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Url = table.Column<string>(type: "varchar(300)", maxLength: 300, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Contact = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    CreatedUnixMs = table.Column<long>(type: "bigint", nullable: false),
                    AnnounceOnNetwork = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AdminIdentity", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // MasterLicenseModelId and AtherInstanceModelId are plain bigint columns with no
            // foreign key and no index. The database therefore never checks them against
            // MasterLicense or AtherInstance and never clears them when those rows are deleted, so
            // code that removes a license or an instance must deal with matching rows here itself.
            // LICENSE_ID is longtext and required, so it cannot be indexed in full. CreatedAt is
            // datetime(6), kept to the microsecond without a time-zone offset, while MasterLicense
            // keeps its CreatedAt as a bigint.
            migrationBuilder.CreateTable(
                name: "AssignedLicense",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    LICENSE_ID = table.Column<string>(type: "longtext", nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    NUMBER_OF_CONNECTIONS = table.Column<int>(type: "int", nullable: false),
                    ALLOWED_BROWSER_CONNECTIONS = table.Column<int>(type: "int", nullable: false),
                    LICENSE_BLOB = table.Column<byte[]>(type: "longblob", nullable: true),
                    CAPABILITIES = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    QUANTITIES = table.Column<string>(type: "varchar(1000)", maxLength: 1000, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    MasterLicenseModelId = table.Column<long>(type: "bigint", nullable: false),
                    AtherInstanceModelId = table.Column<long>(type: "bigint", nullable: true),
                    CreatedAt = table.Column<DateTimeOffset>(type: "datetime(6)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AssignedLicense", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Six tables hold a cascading foreign key to this one: the input and output audio
            // device tables, the network interface table, AtherInstanceAudioNetworkConfiguration,
            // SystemEvent and WebPanelUserCoreState. Deleting one instance removes all of those
            // rows, and through AtherInstanceAudioNetworkConfiguration it also removes automation
            // rules, HTTP auth profiles, video files and their destinations, video recordings,
            // webcams and instance-scoped web panel roles. GrpcUri gets a unique index later.
            // PersistConfiguration and SipPort are the only nullable flag and port, so code
            // reading them must handle NULL.
            migrationBuilder.CreateTable(
                name: "AtherInstance",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Name = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    MeshCoreId = table.Column<int>(type: "int", nullable: true),
                    PublicIpAddress = table.Column<string>(type: "varchar(45)", maxLength: 45, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    PublicIpRetrievedAt = table.Column<DateTimeOffset>(type: "datetime(6)", nullable: true),
                    PtpInterfaceAddress = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    AudioInterfaceAddress = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    PtpDomain = table.Column<int>(type: "int", nullable: false),
                    SyncInterval = table.Column<int>(type: "int", nullable: false),
                    AudioRecordingLength = table.Column<int>(type: "int", nullable: false),
                    AudioRecordingFilePathTemplate = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    InstanceType = table.Column<int>(type: "int", nullable: false),
                    MulticastTtl = table.Column<int>(type: "int", nullable: false),
                    RpcPort = table.Column<int>(type: "int", nullable: false),
                    WsPort = table.Column<int>(type: "int", nullable: false),
                    HttpPort = table.Column<int>(type: "int", nullable: false),
                    WebRtcUdpPort = table.Column<int>(type: "int", nullable: false),
                    LogFile = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    LogLevel = table.Column<int>(type: "int", nullable: false),
                    IgnoreMasterClock = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    AudioProvider = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    AudioDriftPackets = table.Column<int>(type: "int", nullable: false),
                    InboundJitterMs = table.Column<int>(type: "int", nullable: false),
                    OutboundJitterMs = table.Column<int>(type: "int", nullable: false),
                    PlayoutDelayAuto = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    SdpAddress = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    SdpPort = table.Column<int>(type: "int", nullable: false),
                    PersistConfiguration = table.Column<bool>(type: "tinyint(1)", nullable: true),
                    SipPort = table.Column<int>(type: "int", nullable: true),
                    FeatureOverrides = table.Column<string>(type: "varchar(1000)", maxLength: 1000, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    NmosEnabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    NmosUseTls = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    NmosAuthRequired = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    NmosAuthSecret = table.Column<string>(type: "varchar(1000)", maxLength: 1000, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    NmosControllerEnabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    PlayoutDelayMs = table.Column<int>(type: "int", nullable: false, defaultValue: 18),
                    ForwardingLeadMs = table.Column<int>(type: "int", nullable: false, defaultValue: 18),
                    ResyncThresholdMs = table.Column<int>(type: "int", nullable: false, defaultValue: 20),
                    NmosPort = table.Column<int>(type: "int", nullable: false, defaultValue: 50054),
                    NmosEventsPort = table.Column<int>(type: "int", nullable: false, defaultValue: 50055),
                    NmosControllerFacadePort = table.Column<int>(type: "int", nullable: false, defaultValue: 5001),
                    UseAdminTurn = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    GrpcUri = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    GrpcTlsActive = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    GrpcApiKey = table.Column<string>(type: "varchar(1000)", maxLength: 1000, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    GrpcApiKeyId = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    TlsCaCertificatePem = table.Column<string>(type: "longtext", maxLength: 32000, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    AcknowledgedCoreVersion = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    AcknowledgedAdminVersion = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AtherInstance", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // These are child rows of AtherInstance, removed with it. The columns match
            // AtherInstanceOutputAudioDevice except that here DeviceUid and SampleRatesJson may be
            // NULL, while the output table requires both; code shared between the two tables must
            // allow for that. SampleRatesJson is varchar(2000), not a JSON type, so MySQL does not
            // check that it parses. NativeFormats is a signed bigint. Nothing makes DeviceId
            // unique per instance, so the same device can be stored twice.
            migrationBuilder.CreateTable(
                name: "AtherInstanceInputAudioDevice",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AtherInstanceModelId = table.Column<long>(type: "bigint", nullable: false),
                    DeviceId = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    DeviceUid = table.Column<string>(type: "varchar(1000)", maxLength: 1000, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    OutputChannels = table.Column<int>(type: "int", nullable: false),
                    InputChannels = table.Column<int>(type: "int", nullable: false),
                    DuplexChannels = table.Column<int>(type: "int", nullable: false),
                    IsDefaultOutput = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    IsDefaultInput = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    SampleRatesJson = table.Column<string>(type: "varchar(2000)", maxLength: 2000, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    CurrentSampleRate = table.Column<int>(type: "int", nullable: false),
                    PreferredSampleRate = table.Column<int>(type: "int", nullable: false),
                    NativeFormats = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AtherInstanceInputAudioDevice", x => x.Id);
                    // Deleting an AtherInstance row deletes every input device row whose
                    // AtherInstanceModelId matches it. The constraint name is cut to 64 characters
                    // and ends in "~" to fit MySQL's identifier limit, so any later migration that
                    // drops or renames it must use this exact string.
                    table.ForeignKey(
                        name: "FK_AtherInstanceInputAudioDevice_AtherInstance_AtherInstanceMod~",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Each row ties one address to an AtherInstance. IpAddress is required and
            // InterfaceName may be NULL. There is no unique index, so the same address can appear
            // twice for one instance, and any deduplication must happen in code.
            migrationBuilder.CreateTable(
                name: "AtherInstanceNetworkInterface",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AtherInstanceModelId = table.Column<long>(type: "bigint", nullable: false),
                    IpAddress = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    InterfaceName = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AtherInstanceNetworkInterface", x => x.Id);
                    // Deleting an instance also removes its network interface rows. As with the
                    // other truncated names, the "~" suffix is part of the stored constraint name.
                    table.ForeignKey(
                        name: "FK_AtherInstanceNetworkInterface_AtherInstance_AtherInstanceMod~",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // This table has the same shape as the input device table, but DeviceUid and
            // SampleRatesJson are required here, so an insert that leaves either NULL fails with a
            // NOT NULL error. The same cascade ties these rows to their AtherInstance.
            migrationBuilder.CreateTable(
                name: "AtherInstanceOutputAudioDevice",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AtherInstanceModelId = table.Column<long>(type: "bigint", nullable: false),
                    DeviceId = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    DeviceUid = table.Column<string>(type: "varchar(1000)", maxLength: 1000, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    OutputChannels = table.Column<int>(type: "int", nullable: false),
                    InputChannels = table.Column<int>(type: "int", nullable: false),
                    DuplexChannels = table.Column<int>(type: "int", nullable: false),
                    IsDefaultOutput = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    IsDefaultInput = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    SampleRatesJson = table.Column<string>(type: "varchar(2000)", maxLength: 2000, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    CurrentSampleRate = table.Column<int>(type: "int", nullable: false),
                    PreferredSampleRate = table.Column<int>(type: "int", nullable: false),
                    NativeFormats = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AtherInstanceOutputAudioDevice", x => x.Id);
                    // Deleting an instance also deletes its output device rows; the name is cut to
                    // 64 characters like the other two device constraints.
                    table.ForeignKey(
                        name: "FK_AtherInstanceOutputAudioDevice_AtherInstance_AtherInstanceMo~",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // AtherInstanceAudioNetworkConfigurationModelId is a plain bigint with no foreign key,
            // so deleting the configuration row it names does not remove these entities. SessionId
            // and ChannelIndex are int unsigned, from 0 to 4294967295; for example, a session id
            // of 3000000000 fits here but would not fit a signed int column. A five-column unique
            // index is added later. Deleting an entity removes its panel-key links and SIP call
            // associations, but MySQL blocks the delete while a recording source, stream channel
            // or party line association still points to it.
            migrationBuilder.CreateTable(
                name: "AudioEntity",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    Label = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    EntityType = table.Column<int>(type: "int", nullable: false),
                    SessionId = table.Column<uint>(type: "int unsigned", nullable: false),
                    ChannelIndex = table.Column<uint>(type: "int unsigned", nullable: false),
                    AudioDirection = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AudioEntity", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // There are no foreign keys, so AtherInstanceAudioNetworkConfigurationModelId is not
            // checked and these rows stay when their configuration is deleted. StartTime is bigint
            // unsigned, from 0 to 18446744073709551615, matching the C# ulong, and SessionId and
            // ChannelCount are int unsigned. Gain is a whole-number int here. Nothing makes
            // SessionId unique, so two files can carry the same session id.
            migrationBuilder.CreateTable(
                name: "AudioFile",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    SessionId = table.Column<uint>(type: "int unsigned", nullable: false),
                    StreamName = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    FileLocation = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Repeat = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    AutoPlay = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    Gain = table.Column<int>(type: "int", nullable: false),
                    Duration = table.Column<int>(type: "int", nullable: false),
                    StartTime = table.Column<ulong>(type: "bigint unsigned", nullable: false),
                    ChannelCount = table.Column<uint>(type: "int unsigned", nullable: false),
                    Enabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    IntrameshGlobal = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AudioFile", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Three tables reference this one: AtherInstanceAudioNetworkConfiguration with
            // Cascade, and WebPanelRole and WebPanelUser with Restrict. So a configuration can be
            // deleted only after no role and no user names it in AudioNetworkConfigurationModelId;
            // once that is true, its instance links and everything cascading from them go with it.
            migrationBuilder.CreateTable(
                name: "AudioNetworkConfiguration",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Name = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    IntrameshEnabled = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AudioNetworkConfiguration", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Each row links one AtherInstance to one AudioNetworkConfiguration, and deleting
            // either side removes the link. No unique index covers the pair, so the same instance
            // and configuration can be linked twice. LastAppliedConfigurationVersion,
            // LastAppliedAt and LastAppliedSnapshot may all be NULL. About fifteen tables,
            // including AudioEntity, InboundStream, PartyLine and SipAccount, store this table's
            // id without a foreign key, so deleting a link row leaves their rows behind; only the
            // tables with a declared foreign key cascade.
            migrationBuilder.CreateTable(
                name: "AtherInstanceAudioNetworkConfiguration",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AtherInstanceModelId = table.Column<long>(type: "bigint", nullable: false),
                    AudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    LastAppliedConfigurationVersion = table.Column<long>(type: "bigint", nullable: true),
                    LastAppliedAt = table.Column<DateTimeOffset>(type: "datetime(6)", nullable: true),
                    LastAppliedSnapshot = table.Column<byte[]>(type: "longblob", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AtherInstanceAudioNetworkConfiguration", x => x.Id);
                    // Deleting the AtherInstance removes this link row, and that in turn cascades
                    // into every table that holds a foreign key to the link.
                    table.ForeignKey(
                        name: "FK_AtherInstanceAudioNetworkConfiguration_AtherInstance_AtherIn~",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting the AudioNetworkConfiguration also removes this link row, but only
                    // if the Restrict keys from WebPanelRole and WebPanelUser do not block the
                    // delete first.
                    table.ForeignKey(
                        name: "FK_AtherInstanceAudioNetworkConfiguration_AudioNetworkConfigura~",
                        column: x => x.AudioNetworkConfigurationModelId,
                        principalTable: "AudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // AtherInstanceAudioNetworkConfigurationModelId has no foreign key here, so recordings
            // stay when their configuration link is deleted. MaxDurationSeconds, MaxFileSizeBytes
            // and SplitDurationSeconds are bigint, so sizes above 2147483647 bytes fit.
            // AudioRecordingSourceChannelAssociation cascades from this table, so deleting a
            // recording also deletes its source channel rows.
            migrationBuilder.CreateTable(
                name: "AudioRecording",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    RecordingId = table.Column<long>(type: "bigint", nullable: false),
                    RecordingName = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    FilePath = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    NumberOfChannels = table.Column<int>(type: "int", nullable: false),
                    SampleRate = table.Column<int>(type: "int", nullable: false),
                    Format = table.Column<int>(type: "int", nullable: false),
                    AutoStart = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    MaxDurationSeconds = table.Column<long>(type: "bigint", nullable: false),
                    MaxFileSizeBytes = table.Column<long>(type: "bigint", nullable: false),
                    SplitFiles = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    SplitDurationSeconds = table.Column<long>(type: "bigint", nullable: false),
                    StartImmediately = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    WriteTimeReference = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    Enabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    PlcEnabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    PlcLtcEnabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    PlcLtcChannel = table.Column<int>(type: "int", nullable: false),
                    PlcFadeAfterLostPackets = table.Column<int>(type: "int", nullable: false),
                    PlcRestoreAfterPackets = table.Column<int>(type: "int", nullable: false),
                    PlcFadeMilliseconds = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AudioRecording", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Each row maps one AudioEntity into one channel of a recording. Gain is a MySQL
            // FLOAT, a 4-byte single-precision value, so a stored 0.1 reads back only
            // approximately. Nothing makes RecordingChannelIndex unique per recording, so two
            // sources can share one channel index.
            migrationBuilder.CreateTable(
                name: "AudioRecordingSourceChannelAssociation",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AudioRecordingModelId = table.Column<long>(type: "bigint", nullable: false),
                    SourceAudioEntityModelId = table.Column<long>(type: "bigint", nullable: false),
                    RecordingChannelIndex = table.Column<int>(type: "int", nullable: false),
                    Gain = table.Column<float>(type: "float", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AudioRecordingSourceChannelAssociation", x => x.Id);
                    // With Restrict, deleting an AudioEntity fails with a foreign-key error while
                    // any row here names it as a source, so code must delete or repoint these
                    // associations before removing the entity.
                    table.ForeignKey(
                        name: "FK_AudioRecordingSourceChannelAssociation_AudioEntity_SourceAud~",
                        column: x => x.SourceAudioEntityModelId,
                        principalTable: "AudioEntity",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Deleting an AudioRecording removes its source associations, so the recording
                    // side never blocks a delete the way the entity side does.
                    table.ForeignKey(
                        name: "FK_AudioRecordingSourceChannelAssociation_AudioRecording_AudioR~",
                        column: x => x.AudioRecordingModelId,
                        principalTable: "AudioRecording",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Gain is a bigint here, unlike the float Gain in the recording and SIP association
            // tables, so it holds only whole numbers. No unique index covers the pair, and a row
            // whose source and destination are the same entity is accepted.
            migrationBuilder.CreateTable(
                name: "AudioStreamChannelAssociation",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    SourceEntityId = table.Column<long>(type: "bigint", nullable: false),
                    DestinationEntityId = table.Column<long>(type: "bigint", nullable: false),
                    Gain = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AudioStreamChannelAssociation", x => x.Id);
                    // No onDelete is given, so the migration default NoAction applies, which
                    // MySQL's InnoDB enforces the same way as Restrict: deleting the destination
                    // AudioEntity fails while this row exists.
                    table.ForeignKey(
                        name: "FK_AudioStreamChannelAssociation_AudioEntity_DestinationEntityId",
                        column: x => x.DestinationEntityId,
                        principalTable: "AudioEntity",
                        principalColumn: "Id");
                    // The source side behaves the same way, so an entity that appears on either
                    // end of an association cannot be deleted until the association is gone.
                    table.ForeignKey(
                        name: "FK_AudioStreamChannelAssociation_AudioEntity_SourceEntityId",
                        column: x => x.SourceEntityId,
                        principalTable: "AudioEntity",
                        principalColumn: "Id");
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // RuleDefinitionJson is required longtext rather than a JSON column, so MySQL stores
            // any text and does not validate it. Enabled is a plain flag; the database itself does
            // not filter disabled rules.
            migrationBuilder.CreateTable(
                name: "AutomationRule",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    RuleDefinitionJson = table.Column<string>(type: "longtext", nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Enabled = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AutomationRule", x => x.Id);
                    // Deleting the AtherInstanceAudioNetworkConfiguration row, directly or through
                    // a cascade from its AtherInstance or AudioNetworkConfiguration, removes that
                    // configuration's automation rules.
                    table.ForeignKey(
                        name: "FK_AutomationRule_AtherInstanceAudioNetworkConfiguration_AtherI~",
                        column: x => x.AtherInstanceAudioNetworkConfigurationModelId,
                        principalTable: "AtherInstanceAudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // This table has a column named Domain just like the table itself, so raw SQL may need
            // to qualify it. There is no unique index on Domain, so two rows may describe the same
            // name. LdapServerPort is a plain int with no range check, so a value such as 70000 is
            // accepted. No foreign keys link it to anything.
            migrationBuilder.CreateTable(
                name: "Domain",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Domain = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    LdapServerIp = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    LdapServerPort = table.Column<int>(type: "int", nullable: false),
                    BaseDn = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Domain", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // The foreign key column here is InstanceAudioNetworkConfigurationModelId, without the
            // Ather prefix that the other tables use for the same link, so queries and later
            // migrations must use this exact name. ProfileDefinitionJson is required longtext and
            // is not validated as JSON by MySQL.
            migrationBuilder.CreateTable(
                name: "HttpAuthProfile",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    InstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    ProfileDefinitionJson = table.Column<string>(type: "longtext", nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Enabled = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_HttpAuthProfile", x => x.Id);
                    // These profiles go away when their AtherInstanceAudioNetworkConfiguration row
                    // is deleted.
                    table.ForeignKey(
                        name: "FK_HttpAuthProfile_AtherInstanceAudioNetworkConfiguration_Insta~",
                        column: x => x.InstanceAudioNetworkConfigurationModelId,
                        principalTable: "AtherInstanceAudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // AtherInstanceAudioNetworkConfigurationModelId is a plain column with no foreign key.
            // Three tables reference this one: InboundChannelConfigurationModel with Cascade, and
            // OutboundStream and PanelConfiguration with NoAction. Deleting an inbound stream
            // therefore takes its channel rows with it, but fails while any outbound stream or
            // panel configuration still points to it. SessionId and SessionVersion are signed
            // bigint here, while several other tables keep session ids as int unsigned.
            migrationBuilder.CreateTable(
                name: "InboundStream",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    Enabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    IntrameshGlobal = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    RemoteAddress = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    RemoteAddressPort = table.Column<int>(type: "int", nullable: false),
                    DestinationInterfaceAddress = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Codec = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    StreamName = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    MulticastSenderIp = table.Column<string>(type: "varchar(45)", maxLength: 45, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ClockReference = table.Column<int>(type: "int", nullable: false),
                    SampleRate = table.Column<int>(type: "int", nullable: false),
                    PacketTimeMicroseconds = table.Column<int>(type: "int", nullable: false),
                    SessionId = table.Column<long>(type: "bigint", nullable: false),
                    SessionVersion = table.Column<long>(type: "bigint", nullable: false),
                    ProvisionedAt = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InboundStream", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Label is a bigint, not text, so it holds only integers. Each row belongs to one
            // InboundStream through InboundStreamModelId.
            migrationBuilder.CreateTable(
                name: "InboundChannelConfigurationModel",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    InboundStreamModelId = table.Column<long>(type: "bigint", nullable: false),
                    Label = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InboundChannelConfigurationModel", x => x.Id);
                    // Deleting an InboundStream removes its channel configuration rows, as long as
                    // the NoAction keys from OutboundStream and PanelConfiguration do not block
                    // the delete.
                    table.ForeignKey(
                        name: "FK_InboundChannelConfigurationModel_InboundStream_InboundStream~",
                        column: x => x.InboundStreamModelId,
                        principalTable: "InboundStream",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // No foreign keys, so these rows are not removed with their configuration link.
            // DeviceId is an int, while Webcam.DeviceId is a string; the two are different kinds
            // of identifier. DeviceName and DeviceUid may be NULL, and StreamName is required.
            migrationBuilder.CreateTable(
                name: "InputDeviceAudioStream",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    Enabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    IntrameshGlobal = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    DeviceId = table.Column<int>(type: "int", nullable: false),
                    DeviceName = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    DeviceUid = table.Column<string>(type: "varchar(1000)", maxLength: 1000, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    StreamName = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    SampleRate = table.Column<int>(type: "int", nullable: false),
                    SessionId = table.Column<long>(type: "bigint", nullable: false),
                    ProvisionedAt = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InputDeviceAudioStream", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // The key column is GroupId rather than Id, and it is an int with AUTO_INCREMENT. The
            // seed data inserts GroupId 1 explicitly; MySQL then raises the counter, so the next
            // automatically numbered group gets 2.
            migrationBuilder.CreateTable(
                name: "LocalUserGroup",
                columns: table => new
                {
                    GroupId = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    GroupName = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LocalUserGroup", x => x.GroupId);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // The key is the UserName text itself, not a generated number. GroupId is a plain int
            // with no foreign key to LocalUserGroup, so a login may name a group that does not
            // exist, and deleting a group leaves its logins unchanged. Password is varchar(100),
            // so whatever encoded form is stored must fit 100 characters.
            migrationBuilder.CreateTable(
                name: "Login",
                columns: table => new
                {
                    UserName = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Password = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    GroupId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // A second login with the same UserName is rejected. Whether "Admin" and
                    // "admin" count as the same name depends on the column collation, which this
                    // migration leaves to the server default for utf8mb4.
                    table.PrimaryKey("PK_Login", x => x.UserName);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // AtherInstanceModelId may be NULL and has no foreign key, so the database does not
            // check it against AtherInstance. Time is kept in two forms in one row: CreatedAt,
            // UpdatedAt and DATE_TIME_OF_EXPIRY are bigint, while RevokedAt is datetime(6). Code
            // comparing these values must convert between the two. LICENSE_BLOB is longblob and
            // SIGNATURE_BASE64 is longtext, both stored without any check.
            migrationBuilder.CreateTable(
                name: "MasterLicense",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AtherInstanceModelId = table.Column<long>(type: "bigint", nullable: true),
                    NUMBER_OF_CONNECTIONS_MAX = table.Column<int>(type: "int", nullable: false),
                    ALLOWED_BROWSER_CONNECTIONS_MAX = table.Column<int>(type: "int", nullable: false),
                    DATE_TIME_OF_EXPIRY = table.Column<long>(type: "bigint", nullable: true),
                    LICENSE_ID = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    KEY_VERSION = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    LICENSE_BLOB = table.Column<byte[]>(type: "longblob", nullable: true),
                    SIGNATURE_BASE64 = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ISSUER = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    CAPABILITIES = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    QUANTITIES = table.Column<string>(type: "varchar(1000)", maxLength: 1000, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    IsValid = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    RevokedAt = table.Column<DateTimeOffset>(type: "datetime(6)", nullable: true),
                    CreatedAt = table.Column<long>(type: "bigint", nullable: false),
                    UpdatedAt = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MasterLicense", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // The table is standalone, with no foreign keys. Kind is a plain int whose allowed
            // values are not checked by the database. BearerToken holds up to 4000 characters and
            // is stored as ordinary text.
            migrationBuilder.CreateTable(
                name: "NmosEndpoint",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Label = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    BaseUrl = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Kind = table.Column<int>(type: "int", nullable: false),
                    BearerToken = table.Column<string>(type: "varchar(4000)", maxLength: 4000, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_NmosEndpoint", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // AtherInstanceAudioNetworkConfigurationModelId has no foreign key here.
            // InboundStreamModelId may be NULL and is the table's only outgoing foreign key. Two
            // tables reference this one: OutboundStreamDestinationAddress with Cascade and
            // PanelConfiguration with NoAction, so deleting an outbound stream removes its
            // destinations but fails while a panel configuration points to it.
            migrationBuilder.CreateTable(
                name: "OutboundStream",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    Enabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    PlcEnabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    PlcFadeAfterLostPackets = table.Column<int>(type: "int", nullable: false),
                    PlcRestoreAfterPackets = table.Column<int>(type: "int", nullable: false),
                    PlcFadeMilliseconds = table.Column<int>(type: "int", nullable: false),
                    PlcLtcEnabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    PlcLtcChannel = table.Column<int>(type: "int", nullable: false),
                    Codec = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    StreamName = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    SampleRate = table.Column<int>(type: "int", nullable: false),
                    PacketTimeMicroseconds = table.Column<int>(type: "int", nullable: false),
                    SessionId = table.Column<long>(type: "bigint", nullable: false),
                    SessionVersion = table.Column<long>(type: "bigint", nullable: false),
                    ProvisionedAt = table.Column<long>(type: "bigint", nullable: false),
                    InboundStreamModelId = table.Column<long>(type: "bigint", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OutboundStream", x => x.Id);
                    // NoAction applies because no onDelete is given, and MySQL enforces it like
                    // Restrict, so an InboundStream cannot be deleted while an outbound stream
                    // names it. A NULL InboundStreamModelId passes the foreign-key check, so
                    // clearing the column first lets the inbound stream be deleted.
                    table.ForeignKey(
                        name: "FK_OutboundStream_InboundStream_InboundStreamModelId",
                        column: x => x.InboundStreamModelId,
                        principalTable: "InboundStream",
                        principalColumn: "Id");
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Each row is one destination of an OutboundStream. IpAddress and InterfaceAddress are
            // required, and TransportProtocol may be NULL. No unique index, so the same address
            // and port pair can appear twice for one stream.
            migrationBuilder.CreateTable(
                name: "OutboundStreamDestinationAddress",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    OutboundStreamModelId = table.Column<long>(type: "bigint", nullable: false),
                    IpAddress = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Port = table.Column<int>(type: "int", nullable: false),
                    InterfaceAddress = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    TransportProtocol = table.Column<string>(type: "varchar(20)", maxLength: 20, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OutboundStreamDestinationAddress", x => x.Id);
                    // Deleting an OutboundStream removes all of its destination addresses.
                    table.ForeignKey(
                        name: "FK_OutboundStreamDestinationAddress_OutboundStream_OutboundStre~",
                        column: x => x.OutboundStreamModelId,
                        principalTable: "OutboundStream",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // No foreign keys, so rows stay when their configuration link is deleted. Like
            // InputDeviceAudioStream, DeviceId is an int while DeviceName and DeviceUid may be
            // NULL.
            migrationBuilder.CreateTable(
                name: "OutputDeviceAudio",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    Enabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    PlcEnabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    PlcFadeAfterLostPackets = table.Column<int>(type: "int", nullable: false),
                    PlcRestoreAfterPackets = table.Column<int>(type: "int", nullable: false),
                    PlcFadeMilliseconds = table.Column<int>(type: "int", nullable: false),
                    PlcLtcEnabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    PlcLtcChannel = table.Column<int>(type: "int", nullable: false),
                    StreamName = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    DeviceId = table.Column<int>(type: "int", nullable: false),
                    DeviceName = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    DeviceUid = table.Column<string>(type: "varchar(1000)", maxLength: 1000, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    SampleRate = table.Column<int>(type: "int", nullable: false),
                    SessionId = table.Column<long>(type: "bigint", nullable: false),
                    ProvisionedAt = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OutputDeviceAudio", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // This table has no foreign key to any parent, but PacketForwardingDestinationAddress
            // cascades from it. SampleRate and PacketTimeMicroseconds may be NULL here, while the
            // other stream tables require them, so readers must handle a missing value. SessionId
            // is int unsigned. SrtSettingsJson and IdBytesJson are varchar, not JSON, so MySQL
            // does not parse them.
            migrationBuilder.CreateTable(
                name: "PacketForwardingStream",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    SessionId = table.Column<uint>(type: "int unsigned", nullable: false),
                    Kind = table.Column<int>(type: "int", nullable: false),
                    SourceIpAddress = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    SourcePort = table.Column<int>(type: "int", nullable: false),
                    StreamName = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    DestinationInterfaceAddress = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    TransportProtocol = table.Column<string>(type: "varchar(20)", maxLength: 20, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    TcpRole = table.Column<string>(type: "varchar(20)", maxLength: 20, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    SrtSettingsJson = table.Column<string>(type: "varchar(2000)", maxLength: 2000, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    MulticastSenderIp = table.Column<string>(type: "varchar(45)", maxLength: 45, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ClockReference = table.Column<int>(type: "int", nullable: false),
                    UpdateMediaClockOnSend = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    JitterMilliseconds = table.Column<int>(type: "int", nullable: false),
                    IdBytesJson = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    SampleRate = table.Column<int>(type: "int", nullable: true),
                    PacketTimeMicroseconds = table.Column<int>(type: "int", nullable: true),
                    NumberOfChannels = table.Column<int>(type: "int", nullable: false),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    Enabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    DisabledByLicense = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    PlcEnabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    PlcCodec = table.Column<string>(type: "varchar(20)", maxLength: 20, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    PlcNumberOfChannels = table.Column<int>(type: "int", nullable: false),
                    PlcLtcEnabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    PlcLtcChannel = table.Column<int>(type: "int", nullable: false),
                    PlcFadeAfterLostPackets = table.Column<int>(type: "int", nullable: false),
                    PlcRestoreAfterPackets = table.Column<int>(type: "int", nullable: false),
                    PlcFadeMilliseconds = table.Column<int>(type: "int", nullable: false),
                    ProvisionedAt = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PacketForwardingStream", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Each row is one destination of a PacketForwardingStream. Every field except
            // IpAddress, Port and the parent id may be NULL. No unique index, so duplicate
            // destinations are accepted.
            migrationBuilder.CreateTable(
                name: "PacketForwardingDestinationAddress",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    PacketForwardingStreamModelId = table.Column<long>(type: "bigint", nullable: false),
                    IpAddress = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Port = table.Column<int>(type: "int", nullable: false),
                    DestinationInterfaceAddress = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    TransportProtocol = table.Column<string>(type: "varchar(20)", maxLength: 20, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    TcpRole = table.Column<string>(type: "varchar(20)", maxLength: 20, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    SrtSettingsJson = table.Column<string>(type: "varchar(2000)", maxLength: 2000, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PacketForwardingDestinationAddress", x => x.Id);
                    // Deleting a PacketForwardingStream removes all of its destination addresses.
                    table.ForeignKey(
                        name: "FK_PacketForwardingDestinationAddress_PacketForwardingStream_Pa~",
                        column: x => x.PacketForwardingStreamModelId,
                        principalTable: "PacketForwardingStream",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // AtherInstanceAudioNetworkConfigurationModelId has no foreign key.
            // InboundStreamModelId and OutboundStreamModelId may each be NULL and each carry a
            // NoAction key. PanelKey cascades from this table, so deleting a panel configuration
            // removes its keys and, through PanelKeyAudioEntity, their entity links.
            migrationBuilder.CreateTable(
                name: "PanelConfiguration",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    DisabledByLicense = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    PanelName = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    TalkSampleRate = table.Column<int>(type: "int", nullable: false),
                    TalkPacketTimeMicroseconds = table.Column<int>(type: "int", nullable: false),
                    ListenSampleRate = table.Column<int>(type: "int", nullable: false),
                    ListenPacketTimeMicroseconds = table.Column<int>(type: "int", nullable: false),
                    TalkCodec = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ListenCodec = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Enabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    TalkPort = table.Column<int>(type: "int", nullable: false),
                    ListenPort = table.Column<int>(type: "int", nullable: false),
                    NumberOfKeys = table.Column<int>(type: "int", nullable: false),
                    InboundStreamModelId = table.Column<long>(type: "bigint", nullable: true),
                    OutboundStreamModelId = table.Column<long>(type: "bigint", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PanelConfiguration", x => x.Id);
                    // Without an onDelete, an InboundStream that a panel names cannot be deleted;
                    // setting the column to NULL first releases it.
                    table.ForeignKey(
                        name: "FK_PanelConfiguration_InboundStream_InboundStreamModelId",
                        column: x => x.InboundStreamModelId,
                        principalTable: "InboundStream",
                        principalColumn: "Id");
                    // The same holds for the outbound side: an OutboundStream referenced by a
                    // panel configuration cannot be deleted until the panel lets go.
                    table.ForeignKey(
                        name: "FK_PanelConfiguration_OutboundStream_OutboundStreamModelId",
                        column: x => x.OutboundStreamModelId,
                        principalTable: "OutboundStream",
                        principalColumn: "Id");
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // KeyPosition is a bigint. No unique index covers PanelConfigurationModelId and
            // KeyPosition, so two keys on one panel can share a position unless code prevents it.
            // Activation is a plain int that the database does not check.
            migrationBuilder.CreateTable(
                name: "PanelKey",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    PanelConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    KeyPosition = table.Column<long>(type: "bigint", nullable: false),
                    Label = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Activation = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PanelKey", x => x.Id);
                    // Deleting a PanelConfiguration removes its keys, and that cascade continues
                    // into PanelKeyAudioEntity.
                    table.ForeignKey(
                        name: "FK_PanelKey_PanelConfiguration_PanelConfigurationModelId",
                        column: x => x.PanelConfigurationModelId,
                        principalTable: "PanelConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // The row carries four id columns, all required. Foreign keys and indexes exist only
            // on the bigint PanelKeyId and AudioEntityId. The int PanelKeyModelId and
            // AudioEntityModelId have no constraint, so an insert must supply a value for them
            // even though the database never checks it.
            migrationBuilder.CreateTable(
                name: "PanelKeyAudioEntity",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    PanelKeyModelId = table.Column<int>(type: "int", nullable: false),
                    AudioEntityModelId = table.Column<int>(type: "int", nullable: false),
                    PanelKeyId = table.Column<long>(type: "bigint", nullable: false),
                    AudioEntityId = table.Column<long>(type: "bigint", nullable: false),
                    Direction = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PanelKeyAudioEntity", x => x.Id);
                    // Deleting an AudioEntity removes its panel key links, so unlike the recording
                    // and party line associations, panel keys never block an entity delete.
                    table.ForeignKey(
                        name: "FK_PanelKeyAudioEntity_AudioEntity_AudioEntityId",
                        column: x => x.AudioEntityId,
                        principalTable: "AudioEntity",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a PanelKey removes its entity links; together with the panel
                    // cascade, deleting a panel configuration clears everything down to this
                    // table.
                    table.ForeignKey(
                        name: "FK_PanelKeyAudioEntity_PanelKey_PanelKeyId",
                        column: x => x.PanelKeyId,
                        principalTable: "PanelKey",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // AtherInstanceAudioNetworkConfigurationModelId defaults to 0 when an INSERT leaves it
            // out, and it has no foreign key, so 0 is stored without any check. IntrameshGlobal
            // defaults to false. TranscriptionModelId, TranscriptionLanguage,
            // TranscriptionFileFormats and TranscriptionHotwords are required, so NULL is
            // rejected. TranscriptionMinConfidence is a single-precision float. PartyLineCategory,
            // PartyLineChannelAssociation and WebPanelRolePartyLine all cascade from this table.
            migrationBuilder.CreateTable(
                name: "PartyLine",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false, defaultValue: 0L),
                    Label = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    CreatedAt = table.Column<DateTimeOffset>(type: "datetime(6)", nullable: false),
                    Enabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    Page = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    TranscriptionEnabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    TranscriptionModelId = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    TranscriptionLanguage = table.Column<string>(type: "varchar(16)", maxLength: 16, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    TranscriptionPartialResults = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    TranscriptionSaveToDisk = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    TranscriptionRetentionDays = table.Column<int>(type: "int", nullable: false),
                    TranscriptionMinConfidence = table.Column<float>(type: "float", nullable: false),
                    TranscriptionFileFormats = table.Column<string>(type: "longtext", nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    TranscriptionHotwords = table.Column<string>(type: "longtext", nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    IntrameshGlobal = table.Column<bool>(type: "tinyint(1)", nullable: false, defaultValue: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PartyLine", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Each row is one category on a PartyLine. The unique index on PartyLineModelId and
            // Category, added later, rejects the same category twice on one line, though two
            // different lines may share a category.
            migrationBuilder.CreateTable(
                name: "PartyLineCategory",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    PartyLineModelId = table.Column<long>(type: "bigint", nullable: false),
                    Category = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PartyLineCategory", x => x.Id);
                    // Deleting a PartyLine removes its categories.
                    table.ForeignKey(
                        name: "FK_PartyLineCategory_PartyLine_PartyLineModelId",
                        column: x => x.PartyLineModelId,
                        principalTable: "PartyLine",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // TalkAudioEntityModelId and ListenAudioEntityModelId may each be NULL, and the schema
            // also accepts a row where both are NULL. ListenDbLevel is a nullable int, so code
            // reading it must handle a missing level.
            migrationBuilder.CreateTable(
                name: "PartyLineChannelAssociation",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    PartyLineModelId = table.Column<long>(type: "bigint", nullable: false),
                    TalkAudioEntityModelId = table.Column<long>(type: "bigint", nullable: true),
                    ListenAudioEntityModelId = table.Column<long>(type: "bigint", nullable: true),
                    ListenDbLevel = table.Column<int>(type: "int", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PartyLineChannelAssociation", x => x.Id);
                    // Restrict means an AudioEntity used as a listen entity cannot be deleted
                    // while this association exists; the association must be removed first.
                    table.ForeignKey(
                        name: "FK_PartyLineChannelAssociation_AudioEntity_ListenAudioEntityMod~",
                        column: x => x.ListenAudioEntityModelId,
                        principalTable: "AudioEntity",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // The talk side follows the same rule, so an entity used on either side blocks
                    // its own deletion.
                    table.ForeignKey(
                        name: "FK_PartyLineChannelAssociation_AudioEntity_TalkAudioEntityModel~",
                        column: x => x.TalkAudioEntityModelId,
                        principalTable: "AudioEntity",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Deleting a PartyLine removes its channel associations, so the party line
                    // side never blocks the way the entity side does.
                    table.ForeignKey(
                        name: "FK_PartyLineChannelAssociation_PartyLine_PartyLineModelId",
                        column: x => x.PartyLineModelId,
                        principalTable: "PartyLine",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // KeyVersion and PublicKeyPem are required longtext, and Algorithm may be NULL.
            // Nothing in the schema stops two rows from sharing a KeyVersion, or several rows from
            // having IsActive set at once, so picking the key to use is left to code.
            migrationBuilder.CreateTable(
                name: "PublicKey",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    KeyVersion = table.Column<string>(type: "longtext", nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    PublicKeyPem = table.Column<string>(type: "longtext", nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Algorithm = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    CreatedAt = table.Column<DateTimeOffset>(type: "datetime(6)", nullable: false),
                    IsActive = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PublicKey", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // There are no foreign keys, so rows stay when their configuration link is deleted.
            // SessionId is int unsigned. Password is stored as plain varchar(200), and AllowList
            // is required longtext. DisabledByLicense and Enabled are separate flags, both
            // required.
            migrationBuilder.CreateTable(
                name: "SipAccount",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    SessionId = table.Column<uint>(type: "int unsigned", nullable: false),
                    Port = table.Column<int>(type: "int", nullable: false),
                    Username = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Password = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    DisplayName = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Domain = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    TransportProtocol = table.Column<string>(type: "varchar(20)", maxLength: 20, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    AutoAnswer = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    StrictAllowList = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    SkipRegistration = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    OutboundProxy = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    AllowList = table.Column<string>(type: "longtext", nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Enabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    DisabledByLicense = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SipAccount", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Each row feeds one AudioEntity into one transmit channel of a SIP session. SessionId
            // and TxChannelIndex are int unsigned, and Gain is a single-precision float. No unique
            // index covers the session and channel pair.
            migrationBuilder.CreateTable(
                name: "SipCallChannelAssociation",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    SessionId = table.Column<uint>(type: "int unsigned", nullable: false),
                    TxChannelIndex = table.Column<uint>(type: "int unsigned", nullable: false),
                    SourceEntityId = table.Column<long>(type: "bigint", nullable: false),
                    Gain = table.Column<float>(type: "float", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SipCallChannelAssociation", x => x.Id);
                    // Unlike the recording and party line associations, this key cascades:
                    // deleting an AudioEntity removes the SIP call channel rows that use it.
                    table.ForeignKey(
                        name: "FK_SipCallChannelAssociation_AudioEntity_SourceEntityId",
                        column: x => x.SourceEntityId,
                        principalTable: "AudioEntity",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // No foreign keys. IncomingStreamId and OutgoingStreamId are int unsigned, but the
            // channel indexes are signed int, so a negative index is accepted. No unique index, so
            // the same channel mapping can be stored twice for one configuration.
            migrationBuilder.CreateTable(
                name: "StreamChannelMapping",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    IncomingStreamId = table.Column<uint>(type: "int unsigned", nullable: false),
                    IncomingChannelIndex = table.Column<int>(type: "int", nullable: false),
                    OutgoingStreamId = table.Column<uint>(type: "int unsigned", nullable: false),
                    OutgoingChannelIndex = table.Column<int>(type: "int", nullable: false),
                    Gain = table.Column<float>(type: "float", nullable: false),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_StreamChannelMapping", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // No foreign keys. StreamId is int unsigned, and ChannelLabelsJson is a nullable
            // varchar(2000) that MySQL does not parse. Codec here is limited to 50 characters,
            // while InboundStream allows 100.
            migrationBuilder.CreateTable(
                name: "StreamRoutingIncomingStream",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    StreamId = table.Column<uint>(type: "int unsigned", nullable: false),
                    SourceIpAddress = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    SourcePort = table.Column<int>(type: "int", nullable: false),
                    DestinationInterfaceAddress = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    TransportProtocol = table.Column<string>(type: "varchar(20)", maxLength: 20, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Codec = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    StreamName = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    NumberOfChannels = table.Column<int>(type: "int", nullable: false),
                    SampleRate = table.Column<int>(type: "int", nullable: false),
                    PacketTimeMicroseconds = table.Column<int>(type: "int", nullable: false),
                    ChannelLabelsJson = table.Column<string>(type: "varchar(2000)", maxLength: 2000, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    Enabled = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_StreamRoutingIncomingStream", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // No foreign key to a parent, but StreamRoutingDestinationAddress cascades from this
            // table. StreamId and SessionVersion are int unsigned, so SessionVersion ends at
            // 4294967295.
            migrationBuilder.CreateTable(
                name: "StreamRoutingOutgoingStream",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    StreamId = table.Column<uint>(type: "int unsigned", nullable: false),
                    NumberOfChannels = table.Column<int>(type: "int", nullable: false),
                    SampleRate = table.Column<int>(type: "int", nullable: false),
                    PacketTimeMicroseconds = table.Column<int>(type: "int", nullable: false),
                    SessionVersion = table.Column<uint>(type: "int unsigned", nullable: false),
                    ChannelLabelsJson = table.Column<string>(type: "varchar(2000)", maxLength: 2000, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Codec = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    StreamName = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Enabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_StreamRoutingOutgoingStream", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Each row is one destination of a StreamRoutingOutgoingStream.
            // DestinationInterfaceAddress may be NULL.
            migrationBuilder.CreateTable(
                name: "StreamRoutingDestinationAddress",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    StreamRoutingOutgoingStreamModelId = table.Column<long>(type: "bigint", nullable: false),
                    IpAddress = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Port = table.Column<int>(type: "int", nullable: false),
                    DestinationInterfaceAddress = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_StreamRoutingDestinationAddress", x => x.Id);
                    // Deleting a StreamRoutingOutgoingStream removes its destination addresses.
                    table.ForeignKey(
                        name: "FK_StreamRoutingDestinationAddress_StreamRoutingOutgoingStream_~",
                        column: x => x.StreamRoutingOutgoingStreamModelId,
                        principalTable: "StreamRoutingOutgoingStream",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Nothing limits this table to one row, so code that expects one settings row must
            // enforce that itself. SystemEventRetentionDays defaults to 90 only when an INSERT
            // leaves it out. HiddenFeatures is required, so an insert must supply text there.
            migrationBuilder.CreateTable(
                name: "SystemConfiguration",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    UseLdap = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    HiddenFeatures = table.Column<string>(type: "varchar(1000)", maxLength: 1000, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    SystemEventRetentionDays = table.Column<int>(type: "int", nullable: false, defaultValue: 90)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SystemConfiguration", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // AtherInstanceModelId defaults to 0 but also has a foreign key to AtherInstance. An
            // INSERT that relies on the default passes only if an AtherInstance row with Id 0
            // exists, and AUTO_INCREMENT ids start at 1, so inserts should supply a real instance
            // id. Three non-unique indexes cover lookups by instance, boot id and sequence, by
            // instance and time, and by time alone. Title is required; ConditionId and Detail may
            // be NULL.
            migrationBuilder.CreateTable(
                name: "SystemEvent",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AtherInstanceModelId = table.Column<long>(type: "bigint", nullable: false, defaultValue: 0L),
                    BootId = table.Column<string>(type: "varchar(64)", maxLength: 64, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Sequence = table.Column<long>(type: "bigint", nullable: false),
                    Kind = table.Column<int>(type: "int", nullable: false),
                    Severity = table.Column<int>(type: "int", nullable: false),
                    Category = table.Column<int>(type: "int", nullable: false),
                    ConditionId = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Title = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Detail = table.Column<string>(type: "varchar(2000)", maxLength: 2000, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    TimestampUnixMs = table.Column<long>(type: "bigint", nullable: false),
                    RaisedAtUnixMs = table.Column<long>(type: "bigint", nullable: false),
                    EntityType = table.Column<int>(type: "int", nullable: false),
                    SessionId = table.Column<long>(type: "bigint", nullable: false),
                    ReceivedAtUnixMs = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SystemEvent", x => x.Id);
                    // Deleting an AtherInstance removes all of its system events.
                    table.ForeignKey(
                        name: "FK_SystemEvent_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // There are no foreign keys, so tones stay when their configuration link is deleted.
            // SessionId is signed bigint here. Frequency, Gain and Shape are plain ints that the
            // database does not range-check.
            migrationBuilder.CreateTable(
                name: "ToneChannel",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    SessionId = table.Column<long>(type: "bigint", nullable: false),
                    StreamName = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Frequency = table.Column<int>(type: "int", nullable: false),
                    Gain = table.Column<int>(type: "int", nullable: false),
                    SampleRate = table.Column<int>(type: "int", nullable: false),
                    Shape = table.Column<int>(type: "int", nullable: false),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    IntrameshGlobal = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    Enabled = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ToneChannel", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // No foreign keys and nothing limiting the table to one row. RelayPortMin and
            // RelayPortMax carry no check constraint, so a row with min 60000 and max 50000 is
            // accepted. TlsPort may be NULL. AuthSecret is stored as plain varchar(200), and
            // AuthSecretCreatedUnixMs is a bigint.
            migrationBuilder.CreateTable(
                name: "TurnServerSettings",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Enabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    ListeningAddress = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ExternalAddress = table.Column<string>(type: "varchar(255)", maxLength: 255, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ListenPort = table.Column<int>(type: "int", nullable: false),
                    TlsPort = table.Column<int>(type: "int", nullable: true),
                    RelayPortMin = table.Column<int>(type: "int", nullable: false),
                    RelayPortMax = table.Column<int>(type: "int", nullable: false),
                    Realm = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    AllowPrivatePeers = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    MaxBandwidthKbps = table.Column<int>(type: "int", nullable: false),
                    AuthSecret = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    AuthSecretCreatedUnixMs = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TurnServerSettings", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // The foreign key cascades from AtherInstanceAudioNetworkConfiguration, and a later
            // unique index makes SessionId unique per configuration. Frame rate is kept as the
            // fraction FpsNum over FpsDen; for example 30000 and 1001 stand for 29.97 frames per
            // second. The database does not stop FpsDen from being 0, so code dividing by it must
            // check. VideoFileDestination cascades from this table.
            migrationBuilder.CreateTable(
                name: "VideoFile",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    SessionId = table.Column<long>(type: "bigint", nullable: false),
                    StreamName = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    FileName = table.Column<string>(type: "varchar(120)", maxLength: 120, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Repeat = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    AutoPlay = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    SendCodec = table.Column<string>(type: "varchar(20)", maxLength: 20, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Width = table.Column<int>(type: "int", nullable: false),
                    Height = table.Column<int>(type: "int", nullable: false),
                    FpsNum = table.Column<int>(type: "int", nullable: false),
                    FpsDen = table.Column<int>(type: "int", nullable: false),
                    Sampling = table.Column<string>(type: "varchar(20)", maxLength: 20, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    BitDepth = table.Column<int>(type: "int", nullable: false),
                    Colorimetry = table.Column<string>(type: "varchar(20)", maxLength: 20, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    BitrateKbps = table.Column<int>(type: "int", nullable: false),
                    Gop = table.Column<int>(type: "int", nullable: false),
                    PayloadType = table.Column<int>(type: "int", nullable: false),
                    Enabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    ProvisionedAt = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_VideoFile", x => x.Id);
                    // Deleting the configuration link removes its video files, and with them their
                    // destinations.
                    table.ForeignKey(
                        name: "FK_VideoFile_AtherInstanceAudioNetworkConfiguration_AtherInstan~",
                        column: x => x.AtherInstanceAudioNetworkConfigurationModelId,
                        principalTable: "AtherInstanceAudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Every string column here is required, unlike the other destination tables, where
            // TransportProtocol, TcpRole and SrtSettingsJson may be NULL; inserts must fill all of
            // them.
            migrationBuilder.CreateTable(
                name: "VideoFileDestination",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    VideoFileModelId = table.Column<long>(type: "bigint", nullable: false),
                    IpAddress = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Port = table.Column<int>(type: "int", nullable: false),
                    InterfaceAddress = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    TransportProtocol = table.Column<string>(type: "varchar(20)", maxLength: 20, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    TcpRole = table.Column<string>(type: "varchar(20)", maxLength: 20, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    SrtSettingsJson = table.Column<string>(type: "varchar(2000)", maxLength: 2000, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_VideoFileDestination", x => x.Id);
                    // Deleting a VideoFile removes its destinations.
                    table.ForeignKey(
                        name: "FK_VideoFileDestination_VideoFile_VideoFileModelId",
                        column: x => x.VideoFileModelId,
                        principalTable: "VideoFile",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // The foreign key cascades from the configuration link, and a later unique index makes
            // SessionId unique per configuration. SourceSessionId is a plain bigint with no
            // constraint, so the source it names is not checked. FpsDen, like in VideoFile, is not
            // guarded against 0. SplitMinutes and SplitMegabytes are plain ints.
            migrationBuilder.CreateTable(
                name: "VideoRecording",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    SessionId = table.Column<long>(type: "bigint", nullable: false),
                    RecordingName = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Enabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    SourceKind = table.Column<string>(type: "varchar(20)", maxLength: 20, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    SourceSessionId = table.Column<long>(type: "bigint", nullable: false),
                    Container = table.Column<string>(type: "varchar(10)", maxLength: 10, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Codec = table.Column<string>(type: "varchar(20)", maxLength: 20, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Width = table.Column<int>(type: "int", nullable: false),
                    Height = table.Column<int>(type: "int", nullable: false),
                    FpsNum = table.Column<int>(type: "int", nullable: false),
                    FpsDen = table.Column<int>(type: "int", nullable: false),
                    BitrateKbps = table.Column<int>(type: "int", nullable: false),
                    Gop = table.Column<int>(type: "int", nullable: false),
                    AutoStart = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    SplitMinutes = table.Column<int>(type: "int", nullable: false),
                    SplitMegabytes = table.Column<int>(type: "int", nullable: false),
                    ProvisionedAt = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_VideoRecording", x => x.Id);
                    // Deleting the configuration link removes its video recordings.
                    table.ForeignKey(
                        name: "FK_VideoRecording_AtherInstanceAudioNetworkConfiguration_AtherI~",
                        column: x => x.AtherInstanceAudioNetworkConfigurationModelId,
                        principalTable: "AtherInstanceAudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // AudioNetworkConfigurationModelId is required, while
            // AtherInstanceAudioNetworkConfigurationModelId may be NULL. A role is therefore
            // always tied to a configuration and may also be tied to one instance link.
            // WebPanelRolePartyLine and WebPanelUserRole both cascade from this table.
            migrationBuilder.CreateTable(
                name: "WebPanelRole",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: true),
                    Name = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    IsAdmin = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelRole", x => x.Id);
                    // Deleting an instance link removes the roles scoped to it; roles with NULL in
                    // this column are untouched.
                    table.ForeignKey(
                        name: "FK_WebPanelRole_AtherInstanceAudioNetworkConfiguration_AtherIns~",
                        column: x => x.AtherInstanceAudioNetworkConfigurationModelId,
                        principalTable: "AtherInstanceAudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Restrict stops an AudioNetworkConfiguration from being deleted while any
                    // role still names it, so roles must be removed or moved first.
                    table.ForeignKey(
                        name: "FK_WebPanelRole_AudioNetworkConfiguration_AudioNetworkConfigura~",
                        column: x => x.AudioNetworkConfigurationModelId,
                        principalTable: "AudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // This is a join table between roles and party lines with its own identity key. The
            // later unique index on WebPanelRoleId and PartyLineModelId stops the same party line
            // from being granted twice to one role.
            migrationBuilder.CreateTable(
                name: "WebPanelRolePartyLine",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    WebPanelRoleId = table.Column<long>(type: "bigint", nullable: false),
                    PartyLineModelId = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelRolePartyLine", x => x.Id);
                    // Deleting a PartyLine removes it from every role.
                    table.ForeignKey(
                        name: "FK_WebPanelRolePartyLine_PartyLine_PartyLineModelId",
                        column: x => x.PartyLineModelId,
                        principalTable: "PartyLine",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a WebPanelRole removes its party line grants.
                    table.ForeignKey(
                        name: "FK_WebPanelRolePartyLine_WebPanelRole_WebPanelRoleId",
                        column: x => x.WebPanelRoleId,
                        principalTable: "WebPanelRole",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Each user belongs to one AudioNetworkConfiguration, and a later unique index makes
            // UserId unique within that configuration only; the same UserId can exist in two
            // configurations. CreatedAt is a bigint, not a datetime. WebPanelUserCoreState and
            // WebPanelUserRole cascade from this table.
            migrationBuilder.CreateTable(
                name: "WebPanelUser",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    UserId = table.Column<string>(type: "varchar(64)", maxLength: 64, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    DisplayName = table.Column<string>(type: "varchar(128)", maxLength: 128, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    CreatedAt = table.Column<long>(type: "bigint", nullable: false),
                    AllowEmptyPassword = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelUser", x => x.Id);
                    // Restrict means an AudioNetworkConfiguration cannot be deleted while it still
                    // has web panel users.
                    table.ForeignKey(
                        name: "FK_WebPanelUser_AudioNetworkConfiguration_AudioNetworkConfigura~",
                        column: x => x.AudioNetworkConfigurationModelId,
                        principalTable: "AudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Each row is one user's state on one AtherInstance, and a later unique index allows
            // at most one row per user and instance. WebPanelUserId defaults to 0 but has a
            // cascading foreign key to WebPanelUser, so an INSERT that leaves it out is rejected
            // unless a user with Id 0 exists. PasswordIsReset and ResetRequested default to false.
            // LastLoginAt and ReportedAtUnixMs may be NULL.
            migrationBuilder.CreateTable(
                name: "WebPanelUserCoreState",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AtherInstanceModelId = table.Column<long>(type: "bigint", nullable: false),
                    Reported = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    LastLoginAt = table.Column<long>(type: "bigint", nullable: true),
                    ReportedAtUnixMs = table.Column<long>(type: "bigint", nullable: true),
                    PasswordIsReset = table.Column<bool>(type: "tinyint(1)", nullable: false, defaultValue: false),
                    ResetRequested = table.Column<bool>(type: "tinyint(1)", nullable: false, defaultValue: false),
                    ResetToken = table.Column<string>(type: "varchar(64)", maxLength: 64, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    WebPanelUserId = table.Column<long>(type: "bigint", nullable: false, defaultValue: 0L)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelUserCoreState", x => x.Id);
                    // Deleting an AtherInstance removes every user state kept for it.
                    table.ForeignKey(
                        name: "FK_WebPanelUserCoreState_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a WebPanelUser removes that user's state on every instance.
                    table.ForeignKey(
                        name: "FK_WebPanelUserCoreState_WebPanelUser_WebPanelUserId",
                        column: x => x.WebPanelUserId,
                        principalTable: "WebPanelUser",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // This is a join table between users and roles. IsForced is required, and the later
            // unique index on the user and role pair rejects assigning the same role twice.
            migrationBuilder.CreateTable(
                name: "WebPanelUserRole",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    WebPanelUserId = table.Column<long>(type: "bigint", nullable: false),
                    WebPanelRoleId = table.Column<long>(type: "bigint", nullable: false),
                    IsForced = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelUserRole", x => x.Id);
                    // Deleting a role removes it from every user.
                    table.ForeignKey(
                        name: "FK_WebPanelUserRole_WebPanelRole_WebPanelRoleId",
                        column: x => x.WebPanelRoleId,
                        principalTable: "WebPanelRole",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a user removes all of that user's role assignments.
                    table.ForeignKey(
                        name: "FK_WebPanelUserRole_WebPanelUser_WebPanelUserId",
                        column: x => x.WebPanelUserId,
                        principalTable: "WebPanelUser",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // The foreign key cascades from the configuration link, and a later unique index makes
            // SessionId unique per configuration. DeviceId is a string of up to 512 characters
            // here, unlike the int DeviceId in the audio device tables. FpsDen, as in the video
            // tables, is not checked for 0.
            migrationBuilder.CreateTable(
                name: "Webcam",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    SessionId = table.Column<long>(type: "bigint", nullable: false),
                    Name = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    DeviceId = table.Column<string>(type: "varchar(512)", maxLength: 512, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    DeviceName = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Width = table.Column<int>(type: "int", nullable: false),
                    Height = table.Column<int>(type: "int", nullable: false),
                    FpsNum = table.Column<int>(type: "int", nullable: false),
                    FpsDen = table.Column<int>(type: "int", nullable: false),
                    Enabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    ProvisionedAt = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Webcam", x => x.Id);
                    // Deleting the configuration link removes its webcams.
                    table.ForeignKey(
                        name: "FK_Webcam_AtherInstanceAudioNetworkConfiguration_AtherInstanceA~",
                        column: x => x.AtherInstanceAudioNetworkConfigurationModelId,
                        principalTable: "AtherInstanceAudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Unique, so two AtherInstance rows cannot share a GrpcUri; inserting or updating a
            // row to an existing value fails with a duplicate-key error. Because GrpcUri is
            // required, every instance needs a distinct value.
            migrationBuilder.CreateIndex(
                name: "IX_AtherInstance_GrpcUri",
                table: "AtherInstance",
                column: "GrpcUri",
                unique: true);

            // Speeds up finding an instance's configuration links and the cascade delete from
            // AtherInstance. It is not unique, so one instance may have many links.
            migrationBuilder.CreateIndex(
                name: "IX_AtherInstanceAudioNetworkConfiguration_AtherInstanceModelId",
                table: "AtherInstanceAudioNetworkConfiguration",
                column: "AtherInstanceModelId");

            // The same kind of lookup index from the configuration side.
            migrationBuilder.CreateIndex(
                name: "IX_AtherInstanceAudioNetworkConfiguration_AudioNetworkConfigura~",
                table: "AtherInstanceAudioNetworkConfiguration",
                column: "AudioNetworkConfigurationModelId");

            // Index on the foreign key column, used when listing or cascade-deleting an instance's
            // input devices.
            migrationBuilder.CreateIndex(
                name: "IX_AtherInstanceInputAudioDevice_AtherInstanceModelId",
                table: "AtherInstanceInputAudioDevice",
                column: "AtherInstanceModelId");

            migrationBuilder.CreateIndex(
                name: "IX_AtherInstanceNetworkInterface_AtherInstanceModelId",
                table: "AtherInstanceNetworkInterface",
                column: "AtherInstanceModelId");

            migrationBuilder.CreateIndex(
                name: "IX_AtherInstanceOutputAudioDevice_AtherInstanceModelId",
                table: "AtherInstanceOutputAudioDevice",
                column: "AtherInstanceModelId");

            // AudioEntity has no foreign key, so this index is the only rule the database enforces
            // on it. It allows one entity per combination of configuration, session, entity type,
            // channel index and direction. For example, (4, 10, 1, 0, 0) and (4, 10, 1, 1, 0) can
            // coexist, but a second (4, 10, 1, 0, 0) is rejected. The name is cut to 64 characters
            // with "~".
            migrationBuilder.CreateIndex(
                name: "IX_AudioEntity_AtherInstanceAudioNetworkConfigurationModelId_Se~",
                table: "AudioEntity",
                columns: new[] { "AtherInstanceAudioNetworkConfigurationModelId", "SessionId", "EntityType", "ChannelIndex", "AudioDirection" },
                unique: true);

            // Lookup index for a recording's source channels, also used by the cascade from
            // AudioRecording.
            migrationBuilder.CreateIndex(
                name: "IX_AudioRecordingSourceChannelAssociation_AudioRecordingModelId",
                table: "AudioRecordingSourceChannelAssociation",
                column: "AudioRecordingModelId");

            // Lets MySQL find rows that point at an AudioEntity when checking the Restrict key on
            // delete.
            migrationBuilder.CreateIndex(
                name: "IX_AudioRecordingSourceChannelAssociation_SourceAudioEntityMode~",
                table: "AudioRecordingSourceChannelAssociation",
                column: "SourceAudioEntityModelId");

            // Used when checking the NoAction key on destination entities and when listing what an
            // entity feeds into.
            migrationBuilder.CreateIndex(
                name: "IX_AudioStreamChannelAssociation_DestinationEntityId",
                table: "AudioStreamChannelAssociation",
                column: "DestinationEntityId");

            // The same for the source side of stream channel associations.
            migrationBuilder.CreateIndex(
                name: "IX_AudioStreamChannelAssociation_SourceEntityId",
                table: "AudioStreamChannelAssociation",
                column: "SourceEntityId");

            // Not unique, so one configuration link may hold many automation rules.
            migrationBuilder.CreateIndex(
                name: "IX_AutomationRule_AtherInstanceAudioNetworkConfigurationModelId",
                table: "AutomationRule",
                column: "AtherInstanceAudioNetworkConfigurationModelId");

            // Uses the shortened column name InstanceAudioNetworkConfigurationModelId, matching
            // the HttpAuthProfile table.
            migrationBuilder.CreateIndex(
                name: "IX_HttpAuthProfile_InstanceAudioNetworkConfigurationModelId",
                table: "HttpAuthProfile",
                column: "InstanceAudioNetworkConfigurationModelId");

            // Lookup and cascade index for an inbound stream's channel rows.
            migrationBuilder.CreateIndex(
                name: "IX_InboundChannelConfigurationModel_InboundStreamModelId",
                table: "InboundChannelConfigurationModel",
                column: "InboundStreamModelId");

            // Lets MySQL check the NoAction key when an InboundStream is deleted, and find the
            // outbound streams linked to one.
            migrationBuilder.CreateIndex(
                name: "IX_OutboundStream_InboundStreamModelId",
                table: "OutboundStream",
                column: "InboundStreamModelId");

            migrationBuilder.CreateIndex(
                name: "IX_OutboundStreamDestinationAddress_OutboundStreamModelId",
                table: "OutboundStreamDestinationAddress",
                column: "OutboundStreamModelId");

            migrationBuilder.CreateIndex(
                name: "IX_PacketForwardingDestinationAddress_PacketForwardingStreamMod~",
                table: "PacketForwardingDestinationAddress",
                column: "PacketForwardingStreamModelId");

            // Supports the NoAction key from panel configurations to inbound streams.
            migrationBuilder.CreateIndex(
                name: "IX_PanelConfiguration_InboundStreamModelId",
                table: "PanelConfiguration",
                column: "InboundStreamModelId");

            // Supports the NoAction key from panel configurations to outbound streams.
            migrationBuilder.CreateIndex(
                name: "IX_PanelConfiguration_OutboundStreamModelId",
                table: "PanelConfiguration",
                column: "OutboundStreamModelId");

            // Not unique, so a panel configuration can have any number of keys; key positions are
            // not constrained here.
            migrationBuilder.CreateIndex(
                name: "IX_PanelKey_PanelConfigurationModelId",
                table: "PanelKey",
                column: "PanelConfigurationModelId");

            migrationBuilder.CreateIndex(
                name: "IX_PanelKeyAudioEntity_AudioEntityId",
                table: "PanelKeyAudioEntity",
                column: "AudioEntityId");

            migrationBuilder.CreateIndex(
                name: "IX_PanelKeyAudioEntity_PanelKeyId",
                table: "PanelKeyAudioEntity",
                column: "PanelKeyId");

            migrationBuilder.CreateIndex(
                name: "IX_PartyLineCategory_PartyLineModelId_Category",
                table: "PartyLineCategory",
                columns: new[] { "PartyLineModelId", "Category" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_PartyLineChannelAssociation_ListenAudioEntityModelId",
                table: "PartyLineChannelAssociation",
                column: "ListenAudioEntityModelId");

            // Lookup and cascade index for a party line's channel associations.
            migrationBuilder.CreateIndex(
                name: "IX_PartyLineChannelAssociation_PartyLineModelId",
                table: "PartyLineChannelAssociation",
                column: "PartyLineModelId");

            migrationBuilder.CreateIndex(
                name: "IX_PartyLineChannelAssociation_TalkAudioEntityModelId",
                table: "PartyLineChannelAssociation",
                column: "TalkAudioEntityModelId");

            migrationBuilder.CreateIndex(
                name: "IX_SipCallChannelAssociation_SourceEntityId",
                table: "SipCallChannelAssociation",
                column: "SourceEntityId");

            migrationBuilder.CreateIndex(
                name: "IX_StreamRoutingDestinationAddress_StreamRoutingOutgoingStreamM~",
                table: "StreamRoutingDestinationAddress",
                column: "StreamRoutingOutgoingStreamModelId");

            // Not unique, so two events with the same instance, BootId and Sequence are both
            // stored; any deduplication on that triple happens in code.
            migrationBuilder.CreateIndex(
                name: "IX_SystemEvent_AtherInstanceModelId_BootId_Sequence",
                table: "SystemEvent",
                columns: new[] { "AtherInstanceModelId", "BootId", "Sequence" });

            // Serves time-ordered queries for one instance, with AtherInstanceModelId as the
            // leading column.
            migrationBuilder.CreateIndex(
                name: "IX_SystemEvent_AtherInstanceModelId_TimestampUnixMs",
                table: "SystemEvent",
                columns: new[] { "AtherInstanceModelId", "TimestampUnixMs" });

            // Serves time-range queries across all instances, such as clearing events older than
            // the retention period, since the composite index starts with the instance id and
            // cannot serve those on its own.
            migrationBuilder.CreateIndex(
                name: "IX_SystemEvent_TimestampUnixMs",
                table: "SystemEvent",
                column: "TimestampUnixMs");

            // One video file per session within a configuration link; the same SessionId may
            // appear under another link.
            migrationBuilder.CreateIndex(
                name: "IX_VideoFile_AtherInstanceAudioNetworkConfigurationModelId_Sess~",
                table: "VideoFile",
                columns: new[] { "AtherInstanceAudioNetworkConfigurationModelId", "SessionId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_VideoFileDestination_VideoFileModelId",
                table: "VideoFileDestination",
                column: "VideoFileModelId");

            // One video recording per session within a configuration link.
            migrationBuilder.CreateIndex(
                name: "IX_VideoRecording_AtherInstanceAudioNetworkConfigurationModelId~",
                table: "VideoRecording",
                columns: new[] { "AtherInstanceAudioNetworkConfigurationModelId", "SessionId" },
                unique: true);

            // Unique on instance link and role name. MySQL lets a unique index hold any number of
            // rows with NULL in a key column, so roles whose
            // AtherInstanceAudioNetworkConfigurationModelId is NULL can share a name under this
            // index.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRole_AtherInstanceAudioNetworkConfigurationModelId_N~",
                table: "WebPanelRole",
                columns: new[] { "AtherInstanceAudioNetworkConfigurationModelId", "Name" },
                unique: true);

            // Not unique, so within one AudioNetworkConfiguration two roles can share a name, for
            // example when they are scoped to different instance links.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRole_AudioNetworkConfigurationModelId_Name",
                table: "WebPanelRole",
                columns: new[] { "AudioNetworkConfigurationModelId", "Name" });

            // Lookup and cascade index for the party line side of role grants.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRolePartyLine_PartyLineModelId",
                table: "WebPanelRolePartyLine",
                column: "PartyLineModelId");

            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRolePartyLine_WebPanelRoleId_PartyLineModelId",
                table: "WebPanelRolePartyLine",
                columns: new[] { "WebPanelRoleId", "PartyLineModelId" },
                unique: true);

            // A UserId may appear once per AudioNetworkConfiguration; for example, "op1" can exist
            // in configurations 1 and 2, but not twice in configuration 1.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelUser_AudioNetworkConfigurationModelId_UserId",
                table: "WebPanelUser",
                columns: new[] { "AudioNetworkConfigurationModelId", "UserId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_WebPanelUserCoreState_AtherInstanceModelId",
                table: "WebPanelUserCoreState",
                column: "AtherInstanceModelId");

            // At most one state row per user and instance. Its leading WebPanelUserId column also
            // serves the cascade from WebPanelUser.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelUserCoreState_WebPanelUserId_AtherInstanceModelId",
                table: "WebPanelUserCoreState",
                columns: new[] { "WebPanelUserId", "AtherInstanceModelId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_WebPanelUserRole_WebPanelRoleId",
                table: "WebPanelUserRole",
                column: "WebPanelRoleId");

            // Rejects assigning the same role to the same user twice, and also serves the cascade
            // from WebPanelUser.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelUserRole_WebPanelUserId_WebPanelRoleId",
                table: "WebPanelUserRole",
                columns: new[] { "WebPanelUserId", "WebPanelRoleId" },
                unique: true);

            // One webcam per session within a configuration link.
            migrationBuilder.CreateIndex(
                name: "IX_Webcam_AtherInstanceAudioNetworkConfigurationModelId_Session~",
                table: "Webcam",
                columns: new[] { "AtherInstanceAudioNetworkConfigurationModelId", "SessionId" },
                unique: true);

            // The local admin account, admin with password admin, that onboarding and the first
            // sign-in expect. The password is stored as an ASP.NET PasswordHasher hash;
            // AdminIdentityAndDirectories moves the account into AdminUser and the Administrators
            // group.
            migrationBuilder.InsertData(
                table: "LocalUserGroup",
                columns: new[] { "GroupId", "GroupName" },
                columnTypes: new[] { "int", "varchar(100)" },
                values: new object[] { 1, "Local Administrator" });

            // GroupId 1 matches the LocalUserGroup row seeded just before, but no foreign key ties
            // the two, so the link holds by value only. The password text is written exactly as
            // given; the migration does no hashing. UserName is the primary key, so inserting this
            // row into a table that already has an "admin" login fails.
            migrationBuilder.InsertData(
                table: "Login",
                columns: new[] { "UserName", "Password", "GroupId" },
                columnTypes: new[] { "varchar(100)", "varchar(100)", "int" },
                values: new object[] { "admin", "AQAAAAIAAYagAAAAEKQ21OL1qpni8kn+cN39GNqEsZiyZhX44yMUIJYz3sDzSQqPAqY2/hGu6TkJm7mNbQ==", 1 });
        }

        /// <inheritdoc />
        protected override void Down(Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder)
        {
            // Tables that Up creates besides those dropped below.
            migrationBuilder.DropTable(
                name: "Webcam");

            // Dropped before both WebPanelUser and AtherInstance, the two tables its foreign keys
            // reference, so neither drop is blocked later.
            migrationBuilder.DropTable(
                name: "WebPanelUserCoreState");

            // Its only outgoing key goes to AtherInstanceAudioNetworkConfiguration, which is
            // dropped later.
            migrationBuilder.DropTable(
                name: "VideoRecording");

            // Must go before VideoFile, because MySQL refuses to drop a table that another table's
            // foreign key still references.
            migrationBuilder.DropTable(
                name: "VideoFileDestination");

            // Safe to drop now that VideoFileDestination, the only table referencing it, is gone.
            migrationBuilder.DropTable(
                name: "VideoFile");

            // Standalone table, so its place in the order does not matter.
            migrationBuilder.DropTable(
                name: "TurnServerSettings");

            // Dropped before AtherInstance, which its foreign key references.
            migrationBuilder.DropTable(
                name: "SystemEvent");

            // Dropped before AudioEntity, whose drop would otherwise be blocked by this table's
            // foreign key.
            migrationBuilder.DropTable(
                name: "SipCallChannelAssociation");

            // Standalone table.
            migrationBuilder.DropTable(
                name: "NmosEndpoint");

            // References AtherInstanceAudioNetworkConfiguration, which is dropped later.
            migrationBuilder.DropTable(
                name: "HttpAuthProfile");

            // AdminIdentity, ActiveDirectoryGroup and AssignedLicense have no foreign keys, so
            // they can go at any point.
            migrationBuilder.DropTable(
                name: "AdminIdentity");

            migrationBuilder.DropTable(
                name: "ActiveDirectoryGroup");

            migrationBuilder.DropTable(
                name: "AssignedLicense");

            // The three AtherInstance child tables go here, well before AtherInstance itself.
            migrationBuilder.DropTable(
                name: "AtherInstanceInputAudioDevice");

            migrationBuilder.DropTable(
                name: "AtherInstanceNetworkInterface");

            migrationBuilder.DropTable(
                name: "AtherInstanceOutputAudioDevice");

            // Standalone table, as its configuration id has no foreign key.
            migrationBuilder.DropTable(
                name: "AudioFile");

            // Dropped before both AudioRecording and AudioEntity, the two tables it references.
            migrationBuilder.DropTable(
                name: "AudioRecordingSourceChannelAssociation");

            // Both of its keys point at AudioEntity, which is dropped later.
            migrationBuilder.DropTable(
                name: "AudioStreamChannelAssociation");

            // References AtherInstanceAudioNetworkConfiguration, which is dropped later.
            migrationBuilder.DropTable(
                name: "AutomationRule");

            migrationBuilder.DropTable(
                name: "Domain");

            // Dropped before InboundStream, the table it references.
            migrationBuilder.DropTable(
                name: "InboundChannelConfigurationModel");

            migrationBuilder.DropTable(
                name: "InputDeviceAudioStream");

            // LocalUserGroup and Login have no foreign key between them, so their relative order
            // does not matter; dropping them also removes the seeded group and login.
            migrationBuilder.DropTable(
                name: "LocalUserGroup");

            migrationBuilder.DropTable(
                name: "Login");

            migrationBuilder.DropTable(
                name: "MasterLicense");

            // Dropped before OutboundStream, the table it references.
            migrationBuilder.DropTable(
                name: "OutboundStreamDestinationAddress");

            migrationBuilder.DropTable(
                name: "OutputDeviceAudio");

            // Dropped before PacketForwardingStream, the table it references.
            migrationBuilder.DropTable(
                name: "PacketForwardingDestinationAddress");

            // Dropped before both PanelKey and AudioEntity, the two tables it references.
            migrationBuilder.DropTable(
                name: "PanelKeyAudioEntity");

            // PartyLineCategory and PartyLineChannelAssociation both go before PartyLine, and the
            // channel associations also go before AudioEntity.
            migrationBuilder.DropTable(
                name: "PartyLineCategory");

            migrationBuilder.DropTable(
                name: "PartyLineChannelAssociation");

            migrationBuilder.DropTable(
                name: "PublicKey");

            migrationBuilder.DropTable(
                name: "SipAccount");

            // StreamChannelMapping, StreamRoutingIncomingStream, SystemConfiguration and
            // ToneChannel have no foreign keys.
            migrationBuilder.DropTable(
                name: "StreamChannelMapping");

            // Dropped before StreamRoutingOutgoingStream, the table it references.
            migrationBuilder.DropTable(
                name: "StreamRoutingDestinationAddress");

            migrationBuilder.DropTable(
                name: "StreamRoutingIncomingStream");

            migrationBuilder.DropTable(
                name: "SystemConfiguration");

            migrationBuilder.DropTable(
                name: "ToneChannel");

            // The two join tables go before WebPanelRole, PartyLine and WebPanelUser, the tables
            // they reference.
            migrationBuilder.DropTable(
                name: "WebPanelRolePartyLine");

            migrationBuilder.DropTable(
                name: "WebPanelUserRole");

            // Safe now that AudioRecordingSourceChannelAssociation, the only table referencing it,
            // is gone.
            migrationBuilder.DropTable(
                name: "AudioRecording");

            // Its own keys point at AtherInstance and AudioNetworkConfiguration, and both are
            // dropped later.
            migrationBuilder.DropTable(
                name: "AtherInstanceAudioNetworkConfiguration");

            migrationBuilder.DropTable(
                name: "PacketForwardingStream");

            // Safe now that PanelKeyAudioEntity is gone. PanelKey itself references
            // PanelConfiguration, which is dropped later.
            migrationBuilder.DropTable(
                name: "PanelKey");

            // Every table with a foreign key to AudioEntity is already gone: the recording source,
            // stream channel, panel key, party line channel and SIP call associations.
            migrationBuilder.DropTable(
                name: "AudioEntity");

            // Safe now that StreamRoutingDestinationAddress is gone.
            migrationBuilder.DropTable(
                name: "StreamRoutingOutgoingStream");

            // Safe now that its category, channel association and role grant tables are gone.
            migrationBuilder.DropTable(
                name: "PartyLine");

            // Its role grant and user role join tables are gone. It references
            // AudioNetworkConfiguration, which is dropped later.
            migrationBuilder.DropTable(
                name: "WebPanelRole");

            // WebPanelUserCoreState and WebPanelUserRole, the tables referencing it, are already
            // gone.
            migrationBuilder.DropTable(
                name: "WebPanelUser");

            // Its device, network interface, configuration link, system event and user state
            // tables are all dropped before this point.
            migrationBuilder.DropTable(
                name: "AtherInstance");

            // AtherInstanceAudioNetworkConfiguration, WebPanelRole and WebPanelUser, the three
            // tables referencing it, are already gone.
            migrationBuilder.DropTable(
                name: "AudioNetworkConfiguration");

            // PanelKey, its only dependent, is gone. It references OutboundStream and
            // InboundStream, which follow.
            migrationBuilder.DropTable(
                name: "PanelConfiguration");

            // OutboundStreamDestinationAddress and PanelConfiguration, the tables referencing it,
            // are gone, and InboundStream, which it references, is still to come.
            migrationBuilder.DropTable(
                name: "OutboundStream");

            // Dropped last, because InboundChannelConfigurationModel, OutboundStream and
            // PanelConfiguration all referenced it and are gone by now.
            migrationBuilder.DropTable(
                name: "InboundStream");
        }
    }
}
