namespace ValbeLia.Migrations.SqlServer.Migrations
{
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;


    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20260602033400_SqlServerInitialCreate")]
    public partial class SqlServerInitialCreate : Migration
    {
        /// <summary>
        /// Creates the tables that the later migrations start from: everything that no later
        /// migration creates, in the state the next one expects.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Id is an int here, as GroupId is in LocalUserGroup, where other tables use bigint; a
            // foreign key to either must be an int. GroupName has no unique index, so a name may
            // repeat.
            migrationBuilder.CreateTable(
                name: "ActiveDirectoryGroup",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    GroupName = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    Section = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    AccessLevel = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ActiveDirectoryGroup", x => x.Id);
                });

            // InstallationId has no unique index, and nothing here limits the table to one row.
            // CreatedUnixMs holds milliseconds since the Unix epoch in a bigint.
            migrationBuilder.CreateTable(
                name: "AdminIdentity",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    InstallationId = table.Column<string>(type: "nvarchar(32)", maxLength: 32, nullable: false),
                    InstallationHardwareId = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: true),
                    Name = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: true),
                    Url = table.Column<string>(type: "nvarchar(300)", maxLength: 300, nullable: true),
                    Contact = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: true),
                    CreatedUnixMs = table.Column<long>(type: "bigint", nullable: false),
                    AnnounceOnNetwork = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AdminIdentity", x => x.Id);
                });

            // MasterLicenseModelId and AtherInstanceModelId carry no foreign key constraints. The
            // database accepts ids with no matching row, and deleting a master license or an
            // instance leaves these rows in place. LICENSE_ID is nvarchar(max), which SQL Server
            // cannot use as an index key column.
            migrationBuilder.CreateTable(
                name: "AssignedLicense",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    LICENSE_ID = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    NUMBER_OF_CONNECTIONS = table.Column<int>(type: "int", nullable: false),
                    ALLOWED_BROWSER_CONNECTIONS = table.Column<int>(type: "int", nullable: false),
                    LICENSE_BLOB = table.Column<byte[]>(type: "varbinary(max)", nullable: true),
                    CAPABILITIES = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    QUANTITIES = table.Column<string>(type: "nvarchar(1000)", maxLength: 1000, nullable: true),
                    MasterLicenseModelId = table.Column<long>(type: "bigint", nullable: false),
                    AtherInstanceModelId = table.Column<long>(type: "bigint", nullable: true),
                    CreatedAt = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AssignedLicense", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AtherInstance",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false),
                    MeshCoreId = table.Column<int>(type: "int", nullable: true),
                    PublicIpAddress = table.Column<string>(type: "nvarchar(45)", maxLength: 45, nullable: true),
                    PublicIpRetrievedAt = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: true),
                    PtpInterfaceAddress = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    AudioInterfaceAddress = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    PtpDomain = table.Column<int>(type: "int", nullable: false),
                    SyncInterval = table.Column<int>(type: "int", nullable: false),
                    AudioRecordingLength = table.Column<int>(type: "int", nullable: false),
                    AudioRecordingFilePathTemplate = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false),
                    InstanceType = table.Column<int>(type: "int", nullable: false),
                    MulticastTtl = table.Column<int>(type: "int", nullable: false),
                    RpcPort = table.Column<int>(type: "int", nullable: false),
                    WsPort = table.Column<int>(type: "int", nullable: false),
                    HttpPort = table.Column<int>(type: "int", nullable: false),
                    WebRtcUdpPort = table.Column<int>(type: "int", nullable: false),
                    LogFile = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    LogLevel = table.Column<int>(type: "int", nullable: false),
                    IgnoreMasterClock = table.Column<bool>(type: "bit", nullable: false),
                    AudioProvider = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    AudioDriftPackets = table.Column<int>(type: "int", nullable: false),
                    InboundJitterMs = table.Column<int>(type: "int", nullable: false),
                    OutboundJitterMs = table.Column<int>(type: "int", nullable: false),
                    PlayoutDelayAuto = table.Column<bool>(type: "bit", nullable: false),
                    SdpAddress = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false),
                    SdpPort = table.Column<int>(type: "int", nullable: false),
                    PersistConfiguration = table.Column<bool>(type: "bit", nullable: true),
                    SipPort = table.Column<int>(type: "int", nullable: true),
                    FeatureOverrides = table.Column<string>(type: "nvarchar(1000)", maxLength: 1000, nullable: true),
                    NmosEnabled = table.Column<bool>(type: "bit", nullable: false),
                    NmosUseTls = table.Column<bool>(type: "bit", nullable: false),
                    NmosAuthRequired = table.Column<bool>(type: "bit", nullable: false),
                    NmosAuthSecret = table.Column<string>(type: "nvarchar(1000)", maxLength: 1000, nullable: true),
                    NmosControllerEnabled = table.Column<bool>(type: "bit", nullable: false),
                    PlayoutDelayMs = table.Column<int>(type: "int", nullable: false, defaultValue: 18),
                    ForwardingLeadMs = table.Column<int>(type: "int", nullable: false, defaultValue: 18),
                    ResyncThresholdMs = table.Column<int>(type: "int", nullable: false, defaultValue: 20),
                    NmosPort = table.Column<int>(type: "int", nullable: false, defaultValue: 50054),
                    NmosEventsPort = table.Column<int>(type: "int", nullable: false, defaultValue: 50055),
                    NmosControllerFacadePort = table.Column<int>(type: "int", nullable: false, defaultValue: 5001),
                    UseAdminTurn = table.Column<bool>(type: "bit", nullable: false),
                    GrpcUri = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false),
                    GrpcTlsActive = table.Column<bool>(type: "bit", nullable: false),
                    GrpcApiKey = table.Column<string>(type: "nvarchar(1000)", maxLength: 1000, nullable: true),
                    GrpcApiKeyId = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: true),
                    TlsCaCertificatePem = table.Column<string>(type: "nvarchar(max)", maxLength: 32000, nullable: true),
                    AcknowledgedCoreVersion = table.Column<string>(type: "nvarchar(50)", maxLength: 50, nullable: true),
                    AcknowledgedAdminVersion = table.Column<string>(type: "nvarchar(50)", maxLength: 50, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AtherInstance", x => x.Id);
                });

            // Deleting an instance deletes its input devices. SampleRatesJson may be null here,
            // while on output devices it stays required until
            // PanelKeyChannelKeysAndOutputDeviceUid relaxes it.
            migrationBuilder.CreateTable(
                name: "AtherInstanceInputAudioDevice",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AtherInstanceModelId = table.Column<long>(type: "bigint", nullable: false),
                    DeviceId = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(500)", maxLength: 500, nullable: false),
                    OutputChannels = table.Column<int>(type: "int", nullable: false),
                    InputChannels = table.Column<int>(type: "int", nullable: false),
                    DuplexChannels = table.Column<int>(type: "int", nullable: false),
                    IsDefaultOutput = table.Column<bool>(type: "bit", nullable: false),
                    IsDefaultInput = table.Column<bool>(type: "bit", nullable: false),
                    SampleRatesJson = table.Column<string>(type: "nvarchar(2000)", maxLength: 2000, nullable: true),
                    CurrentSampleRate = table.Column<int>(type: "int", nullable: false),
                    PreferredSampleRate = table.Column<int>(type: "int", nullable: false),
                    NativeFormats = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AtherInstanceInputAudioDevice", x => x.Id);
                    table.ForeignKey(
                        name: "FK_AtherInstanceInputAudioDevice_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Deleting an instance deletes its interfaces. Nothing stops one instance from listing
            // the same IpAddress twice.
            migrationBuilder.CreateTable(
                name: "AtherInstanceNetworkInterface",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AtherInstanceModelId = table.Column<long>(type: "bigint", nullable: false),
                    IpAddress = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    InterfaceName = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AtherInstanceNetworkInterface", x => x.Id);
                    table.ForeignKey(
                        name: "FK_AtherInstanceNetworkInterface_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Same columns as AtherInstanceInputAudioDevice, except that SampleRatesJson is
            // required. Deleting an instance deletes these rows too.
            migrationBuilder.CreateTable(
                name: "AtherInstanceOutputAudioDevice",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AtherInstanceModelId = table.Column<long>(type: "bigint", nullable: false),
                    DeviceId = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(500)", maxLength: 500, nullable: false),
                    OutputChannels = table.Column<int>(type: "int", nullable: false),
                    InputChannels = table.Column<int>(type: "int", nullable: false),
                    DuplexChannels = table.Column<int>(type: "int", nullable: false),
                    IsDefaultOutput = table.Column<bool>(type: "bit", nullable: false),
                    IsDefaultInput = table.Column<bool>(type: "bit", nullable: false),
                    SampleRatesJson = table.Column<string>(type: "nvarchar(2000)", maxLength: 2000, nullable: false),
                    CurrentSampleRate = table.Column<int>(type: "int", nullable: false),
                    PreferredSampleRate = table.Column<int>(type: "int", nullable: false),
                    NativeFormats = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AtherInstanceOutputAudioDevice", x => x.Id);
                    table.ForeignKey(
                        name: "FK_AtherInstanceOutputAudioDevice_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // AtherInstanceAudioNetworkConfigurationModelId has no foreign key constraint here, so
            // deleting a configuration link leaves its entities. The unique index created further
            // down allows one entity per configuration, session, entity type, channel and
            // direction.
            migrationBuilder.CreateTable(
                name: "AudioEntity",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    Label = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false),
                    EntityType = table.Column<int>(type: "int", nullable: false),
                    SessionId = table.Column<long>(type: "bigint", nullable: false),
                    ChannelIndex = table.Column<long>(type: "bigint", nullable: false),
                    AudioDirection = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AudioEntity", x => x.Id);
                });

            // StartTime is decimal(20,0). Twenty digits hold any unsigned 64-bit value, whose
            // largest value 18446744073709551615 has 20 digits and is beyond a signed bigint. The
            // configuration id has no foreign key constraint.
            migrationBuilder.CreateTable(
                name: "AudioFile",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    SessionId = table.Column<long>(type: "bigint", nullable: false),
                    StreamName = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    FileLocation = table.Column<string>(type: "nvarchar(500)", maxLength: 500, nullable: false),
                    Repeat = table.Column<bool>(type: "bit", nullable: false),
                    AutoPlay = table.Column<bool>(type: "bit", nullable: false),
                    Gain = table.Column<int>(type: "int", nullable: false),
                    Duration = table.Column<int>(type: "int", nullable: false),
                    StartTime = table.Column<decimal>(type: "decimal(20,0)", nullable: false),
                    ChannelCount = table.Column<long>(type: "bigint", nullable: false),
                    Enabled = table.Column<bool>(type: "bit", nullable: false),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    IntrameshGlobal = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AudioFile", x => x.Id);
                });

            // This is the principal for AtherInstanceAudioNetworkConfiguration, WebPanelRole and
            // WebPanelUser, so it is created before them.
            migrationBuilder.CreateTable(
                name: "AudioNetworkConfiguration",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false),
                    IntrameshEnabled = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AudioNetworkConfiguration", x => x.Id);
                });

            // Links an instance to an audio network configuration, and is created after both so
            // its foreign keys have targets. There is no unique index on the pair, so the same
            // instance may be linked to the same configuration more than once.
            migrationBuilder.CreateTable(
                name: "AtherInstanceAudioNetworkConfiguration",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AtherInstanceModelId = table.Column<long>(type: "bigint", nullable: false),
                    AudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    LastAppliedSnapshot = table.Column<byte[]>(type: "varbinary(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AtherInstanceAudioNetworkConfiguration", x => x.Id);
                    // Deleting the instance or the configuration deletes the link. Further
                    // cascades then remove its automation rules, HTTP auth profiles and the
                    // WebPanelRole rows tied to it, along with those roles' user and party line
                    // rows.
                    table.ForeignKey(
                        name: "FK_AtherInstanceAudioNetworkConfiguration_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_AtherInstanceAudioNetworkConfiguration_AudioNetworkConfiguration_AudioNetworkConfigurationModelId",
                        column: x => x.AudioNetworkConfigurationModelId,
                        principalTable: "AudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Recording settings are keyed by configuration id with no foreign key constraint. The
            // PLC columns repeat those on OutboundStream, OutputDeviceAudio and
            // PacketForwardingStream.
            migrationBuilder.CreateTable(
                name: "AudioRecording",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    RecordingId = table.Column<long>(type: "bigint", nullable: false),
                    RecordingName = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false),
                    FilePath = table.Column<string>(type: "nvarchar(500)", maxLength: 500, nullable: false),
                    NumberOfChannels = table.Column<int>(type: "int", nullable: false),
                    SampleRate = table.Column<int>(type: "int", nullable: false),
                    Format = table.Column<int>(type: "int", nullable: false),
                    AutoStart = table.Column<bool>(type: "bit", nullable: false),
                    MaxDurationSeconds = table.Column<long>(type: "bigint", nullable: false),
                    MaxFileSizeBytes = table.Column<long>(type: "bigint", nullable: false),
                    SplitFiles = table.Column<bool>(type: "bit", nullable: false),
                    SplitDurationSeconds = table.Column<long>(type: "bigint", nullable: false),
                    StartImmediately = table.Column<bool>(type: "bit", nullable: false),
                    WriteTimeReference = table.Column<bool>(type: "bit", nullable: false),
                    Enabled = table.Column<bool>(type: "bit", nullable: false),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    PlcEnabled = table.Column<bool>(type: "bit", nullable: false),
                    PlcLtcEnabled = table.Column<bool>(type: "bit", nullable: false),
                    PlcLtcChannel = table.Column<int>(type: "int", nullable: false),
                    PlcFadeAfterLostPackets = table.Column<int>(type: "int", nullable: false),
                    PlcRestoreAfterPackets = table.Column<int>(type: "int", nullable: false),
                    PlcFadeMilliseconds = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AudioRecording", x => x.Id);
                });

            // Maps a recording channel to a source audio entity, with a real gain per row. The
            // table is created after both AudioRecording and AudioEntity, which it references.
            migrationBuilder.CreateTable(
                name: "AudioRecordingSourceChannelAssociation",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AudioRecordingModelId = table.Column<long>(type: "bigint", nullable: false),
                    SourceAudioEntityModelId = table.Column<long>(type: "bigint", nullable: false),
                    RecordingChannelIndex = table.Column<int>(type: "int", nullable: false),
                    Gain = table.Column<float>(type: "real", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AudioRecordingSourceChannelAssociation", x => x.Id);
                    // Restrict: an audio entity used as a recording source cannot be deleted until
                    // these rows are removed.
                    table.ForeignKey(
                        name: "FK_AudioRecordingSourceChannelAssociation_AudioEntity_SourceAudioEntityModelId",
                        column: x => x.SourceAudioEntityModelId,
                        principalTable: "AudioEntity",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Deleting a recording deletes its source channel rows.
                    table.ForeignKey(
                        name: "FK_AudioRecordingSourceChannelAssociation_AudioRecording_AudioRecordingModelId",
                        column: x => x.AudioRecordingModelId,
                        principalTable: "AudioRecording",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each row joins a source and a destination audio entity. Gain is a bigint here, while
            // other association tables store it as real.
            migrationBuilder.CreateTable(
                name: "AudioStreamChannelAssociation",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    SourceEntityId = table.Column<long>(type: "bigint", nullable: false),
                    DestinationEntityId = table.Column<long>(type: "bigint", nullable: false),
                    Gain = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AudioStreamChannelAssociation", x => x.Id);
                    // With no onDelete given, both keys get NoAction, so an entity still named as
                    // source or destination cannot be deleted. Making both keys cascade would give
                    // SQL Server two cascade paths from AudioEntity into this table, which it
                    // rejects.
                    table.ForeignKey(
                        name: "FK_AudioStreamChannelAssociation_AudioEntity_DestinationEntityId",
                        column: x => x.DestinationEntityId,
                        principalTable: "AudioEntity",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_AudioStreamChannelAssociation_AudioEntity_SourceEntityId",
                        column: x => x.SourceEntityId,
                        principalTable: "AudioEntity",
                        principalColumn: "Id");
                });

            // Deleting the instance configuration link deletes its rules. RuleDefinitionJson is
            // required and unbounded.
            migrationBuilder.CreateTable(
                name: "AutomationRule",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    RuleDefinitionJson = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Enabled = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AutomationRule", x => x.Id);
                    table.ForeignKey(
                        name: "FK_AutomationRule_AtherInstanceAudioNetworkConfiguration_AtherInstanceAudioNetworkConfigurationModelId",
                        column: x => x.AtherInstanceAudioNetworkConfigurationModelId,
                        principalTable: "AtherInstanceAudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Domain has no unique index, so the same domain may be stored twice. Nothing ties
            // these rows to ActiveDirectoryGroup.
            migrationBuilder.CreateTable(
                name: "Domain",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Domain = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    LdapServerIp = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    LdapServerPort = table.Column<int>(type: "int", nullable: false),
                    BaseDn = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Domain", x => x.Id);
                });

            // The key column is named InstanceAudioNetworkConfigurationModelId, unlike
            // AtherInstanceAudioNetworkConfigurationModelId on AutomationRule; the index below
            // uses this name too. Deleting the link deletes the profiles.
            migrationBuilder.CreateTable(
                name: "HttpAuthProfile",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    InstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    ProfileDefinitionJson = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Enabled = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_HttpAuthProfile", x => x.Id);
                    table.ForeignKey(
                        name: "FK_HttpAuthProfile_AtherInstanceAudioNetworkConfiguration_InstanceAudioNetworkConfigurationModelId",
                        column: x => x.InstanceAudioNetworkConfigurationModelId,
                        principalTable: "AtherInstanceAudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Created before InboundChannelConfigurationModel, OutboundStream and
            // PanelConfiguration, whose foreign keys reference it. MulticastSenderIp has the same
            // 45-character limit as AtherInstance.PublicIpAddress. ProvisionedAt is a bigint, not
            // a date type.
            migrationBuilder.CreateTable(
                name: "InboundStream",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    Enabled = table.Column<bool>(type: "bit", nullable: false),
                    IntrameshGlobal = table.Column<bool>(type: "bit", nullable: false),
                    RemoteAddress = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    RemoteAddressPort = table.Column<int>(type: "int", nullable: false),
                    DestinationInterfaceAddress = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    Codec = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    StreamName = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    MulticastSenderIp = table.Column<string>(type: "nvarchar(45)", maxLength: 45, nullable: true),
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
                });

            // Deleting an inbound stream deletes its channel rows. Label is a bigint, not text.
            migrationBuilder.CreateTable(
                name: "InboundChannelConfigurationModel",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    InboundStreamModelId = table.Column<long>(type: "bigint", nullable: false),
                    Label = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InboundChannelConfigurationModel", x => x.Id);
                    table.ForeignKey(
                        name: "FK_InboundChannelConfigurationModel_InboundStream_InboundStreamModelId",
                        column: x => x.InboundStreamModelId,
                        principalTable: "InboundStream",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The configuration id has no foreign key constraint, so deleting a configuration link
            // leaves these rows.
            migrationBuilder.CreateTable(
                name: "InputDeviceAudioStream",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    Enabled = table.Column<bool>(type: "bit", nullable: false),
                    IntrameshGlobal = table.Column<bool>(type: "bit", nullable: false),
                    DeviceId = table.Column<int>(type: "int", nullable: false),
                    StreamName = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    SampleRate = table.Column<int>(type: "int", nullable: false),
                    SessionId = table.Column<long>(type: "bigint", nullable: false),
                    ProvisionedAt = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InputDeviceAudioStream", x => x.Id);
                });

            // The key column is GroupId, not Id, and it is an int identity.
            migrationBuilder.CreateTable(
                name: "LocalUserGroup",
                columns: table => new
                {
                    GroupId = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    GroupName = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LocalUserGroup", x => x.GroupId);
                });

            // UserName is the primary key, so each user name appears once. GroupId has no foreign
            // key to LocalUserGroup, so deleting a group leaves its logins in place. Password
            // holds the stored hash in up to 100 characters.
            migrationBuilder.CreateTable(
                name: "Login",
                columns: table => new
                {
                    UserName = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    Password = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    GroupId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Login", x => x.UserName);
                });

            // CreatedAt and UpdatedAt are bigint here, while RevokedAt on this table and the time
            // columns of AssignedLicense and PublicKey are datetimeoffset. AtherInstanceModelId
            // has no foreign key constraint. DATE_TIME_OF_EXPIRY may be null.
            migrationBuilder.CreateTable(
                name: "MasterLicense",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AtherInstanceModelId = table.Column<long>(type: "bigint", nullable: true),
                    NUMBER_OF_CONNECTIONS_MAX = table.Column<int>(type: "int", nullable: false),
                    ALLOWED_BROWSER_CONNECTIONS_MAX = table.Column<int>(type: "int", nullable: false),
                    DATE_TIME_OF_EXPIRY = table.Column<long>(type: "bigint", nullable: true),
                    LICENSE_ID = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    KEY_VERSION = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    LICENSE_BLOB = table.Column<byte[]>(type: "varbinary(max)", nullable: true),
                    SIGNATURE_BASE64 = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ISSUER = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    CAPABILITIES = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    QUANTITIES = table.Column<string>(type: "nvarchar(1000)", maxLength: 1000, nullable: true),
                    IsValid = table.Column<bool>(type: "bit", nullable: false),
                    RevokedAt = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: true),
                    CreatedAt = table.Column<long>(type: "bigint", nullable: false),
                    UpdatedAt = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MasterLicense", x => x.Id);
                });

            // BearerToken is optional and capped at 4000. Label and BaseUrl have no unique index.
            migrationBuilder.CreateTable(
                name: "NmosEndpoint",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Label = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false),
                    BaseUrl = table.Column<string>(type: "nvarchar(500)", maxLength: 500, nullable: false),
                    Kind = table.Column<int>(type: "int", nullable: false),
                    BearerToken = table.Column<string>(type: "nvarchar(4000)", maxLength: 4000, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_NmosEndpoint", x => x.Id);
                });

            // Created after InboundStream, which InboundStreamModelId references. That column is
            // nullable, so an outbound stream need not reference one.
            migrationBuilder.CreateTable(
                name: "OutboundStream",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    Enabled = table.Column<bool>(type: "bit", nullable: false),
                    PlcEnabled = table.Column<bool>(type: "bit", nullable: false),
                    PlcFadeAfterLostPackets = table.Column<int>(type: "int", nullable: false),
                    PlcRestoreAfterPackets = table.Column<int>(type: "int", nullable: false),
                    PlcFadeMilliseconds = table.Column<int>(type: "int", nullable: false),
                    PlcLtcEnabled = table.Column<bool>(type: "bit", nullable: false),
                    PlcLtcChannel = table.Column<int>(type: "int", nullable: false),
                    Codec = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    StreamName = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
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
                    // With no onDelete given, NoAction applies: an inbound stream cannot be
                    // deleted while an outbound stream still references it.
                    table.ForeignKey(
                        name: "FK_OutboundStream_InboundStream_InboundStreamModelId",
                        column: x => x.InboundStreamModelId,
                        principalTable: "InboundStream",
                        principalColumn: "Id");
                });

            // Deleting an outbound stream deletes its destination addresses.
            migrationBuilder.CreateTable(
                name: "OutboundStreamDestinationAddress",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    OutboundStreamModelId = table.Column<long>(type: "bigint", nullable: false),
                    IpAddress = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    Port = table.Column<int>(type: "int", nullable: false),
                    InterfaceAddress = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    TransportProtocol = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OutboundStreamDestinationAddress", x => x.Id);
                    table.ForeignKey(
                        name: "FK_OutboundStreamDestinationAddress_OutboundStream_OutboundStreamModelId",
                        column: x => x.OutboundStreamModelId,
                        principalTable: "OutboundStream",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "OutputDeviceAudio",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    Enabled = table.Column<bool>(type: "bit", nullable: false),
                    PlcEnabled = table.Column<bool>(type: "bit", nullable: false),
                    PlcFadeAfterLostPackets = table.Column<int>(type: "int", nullable: false),
                    PlcRestoreAfterPackets = table.Column<int>(type: "int", nullable: false),
                    PlcFadeMilliseconds = table.Column<int>(type: "int", nullable: false),
                    PlcLtcEnabled = table.Column<bool>(type: "bit", nullable: false),
                    PlcLtcChannel = table.Column<int>(type: "int", nullable: false),
                    StreamName = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    DeviceId = table.Column<int>(type: "int", nullable: false),
                    SampleRate = table.Column<int>(type: "int", nullable: false),
                    SessionId = table.Column<long>(type: "bigint", nullable: false),
                    ProvisionedAt = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OutputDeviceAudio", x => x.Id);
                });

            // SampleRate and PacketTimeMicroseconds are nullable here, unlike on InboundStream and
            // OutboundStream. DisabledByLicense is a flag separate from Enabled. The configuration
            // id has no foreign key constraint.
            migrationBuilder.CreateTable(
                name: "PacketForwardingStream",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    SessionId = table.Column<long>(type: "bigint", nullable: false),
                    Kind = table.Column<int>(type: "int", nullable: false),
                    SourceIpAddress = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    SourcePort = table.Column<int>(type: "int", nullable: false),
                    StreamName = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false),
                    DestinationInterfaceAddress = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: true),
                    TransportProtocol = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    TcpRole = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    SrtSettingsJson = table.Column<string>(type: "nvarchar(2000)", maxLength: 2000, nullable: true),
                    MulticastSenderIp = table.Column<string>(type: "nvarchar(45)", maxLength: 45, nullable: true),
                    ClockReference = table.Column<int>(type: "int", nullable: false),
                    UpdateMediaClockOnSend = table.Column<bool>(type: "bit", nullable: false),
                    JitterMilliseconds = table.Column<int>(type: "int", nullable: false),
                    IdBytesJson = table.Column<string>(type: "nvarchar(500)", maxLength: 500, nullable: true),
                    SampleRate = table.Column<int>(type: "int", nullable: true),
                    PacketTimeMicroseconds = table.Column<int>(type: "int", nullable: true),
                    NumberOfChannels = table.Column<int>(type: "int", nullable: false),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    Enabled = table.Column<bool>(type: "bit", nullable: false),
                    DisabledByLicense = table.Column<bool>(type: "bit", nullable: false),
                    PlcEnabled = table.Column<bool>(type: "bit", nullable: false),
                    PlcCodec = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    PlcNumberOfChannels = table.Column<int>(type: "int", nullable: false),
                    PlcLtcEnabled = table.Column<bool>(type: "bit", nullable: false),
                    PlcLtcChannel = table.Column<int>(type: "int", nullable: false),
                    PlcFadeAfterLostPackets = table.Column<int>(type: "int", nullable: false),
                    PlcRestoreAfterPackets = table.Column<int>(type: "int", nullable: false),
                    PlcFadeMilliseconds = table.Column<int>(type: "int", nullable: false),
                    ProvisionedAt = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PacketForwardingStream", x => x.Id);
                });

            // Deleting a forwarding stream deletes its destination addresses.
            migrationBuilder.CreateTable(
                name: "PacketForwardingDestinationAddress",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    PacketForwardingStreamModelId = table.Column<long>(type: "bigint", nullable: false),
                    IpAddress = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    Port = table.Column<int>(type: "int", nullable: false),
                    DestinationInterfaceAddress = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: true),
                    TransportProtocol = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    TcpRole = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    SrtSettingsJson = table.Column<string>(type: "nvarchar(2000)", maxLength: 2000, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PacketForwardingDestinationAddress", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PacketForwardingDestinationAddress_PacketForwardingStream_PacketForwardingStreamModelId",
                        column: x => x.PacketForwardingStreamModelId,
                        principalTable: "PacketForwardingStream",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // A panel optionally references one inbound and one outbound stream, so it is created
            // after both tables.
            migrationBuilder.CreateTable(
                name: "PanelConfiguration",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    DisabledByLicense = table.Column<bool>(type: "bit", nullable: false),
                    PanelName = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    TalkSampleRate = table.Column<int>(type: "int", nullable: false),
                    TalkPacketTimeMicroseconds = table.Column<int>(type: "int", nullable: false),
                    ListenSampleRate = table.Column<int>(type: "int", nullable: false),
                    ListenPacketTimeMicroseconds = table.Column<int>(type: "int", nullable: false),
                    TalkCodec = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    ListenCodec = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    Enabled = table.Column<bool>(type: "bit", nullable: false),
                    TalkPort = table.Column<int>(type: "int", nullable: false),
                    ListenPort = table.Column<int>(type: "int", nullable: false),
                    NumberOfKeys = table.Column<int>(type: "int", nullable: false),
                    InboundStreamModelId = table.Column<long>(type: "bigint", nullable: true),
                    OutboundStreamModelId = table.Column<long>(type: "bigint", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PanelConfiguration", x => x.Id);
                    // NoAction on both keys: a stream cannot be deleted while a panel still
                    // references it, so clear the reference first.
                    table.ForeignKey(
                        name: "FK_PanelConfiguration_InboundStream_InboundStreamModelId",
                        column: x => x.InboundStreamModelId,
                        principalTable: "InboundStream",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_PanelConfiguration_OutboundStream_OutboundStreamModelId",
                        column: x => x.OutboundStreamModelId,
                        principalTable: "OutboundStream",
                        principalColumn: "Id");
                });

            // Deleting a panel configuration deletes its keys, and through the next table their
            // audio links. KeyPosition has no unique index, so two keys of one panel may share a
            // position.
            migrationBuilder.CreateTable(
                name: "PanelKey",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    PanelConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    KeyPosition = table.Column<long>(type: "bigint", nullable: false),
                    Label = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    Activation = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PanelKey", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PanelKey_PanelConfiguration_PanelConfigurationModelId",
                        column: x => x.PanelConfigurationModelId,
                        principalTable: "PanelConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // This table has two pairs of key columns. PanelKeyModelId and AudioEntityModelId are
            // int while the keys they name are bigint, and only the bigint PanelKeyId and
            // AudioEntityId carry foreign keys. PanelKeyChannelKeysAndOutputDeviceUid copies the
            // relations over and drops the second pair, and it expects exactly this layout.
            migrationBuilder.CreateTable(
                name: "PanelKeyAudioEntity",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    PanelKeyModelId = table.Column<int>(type: "int", nullable: false),
                    AudioEntityModelId = table.Column<int>(type: "int", nullable: false),
                    PanelKeyId = table.Column<long>(type: "bigint", nullable: false),
                    AudioEntityId = table.Column<long>(type: "bigint", nullable: false),
                    Direction = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PanelKeyAudioEntity", x => x.Id);
                    // Deleting an audio entity or a panel key deletes its rows here. The two
                    // cascades start from different tables, which SQL Server accepts.
                    table.ForeignKey(
                        name: "FK_PanelKeyAudioEntity_AudioEntity_AudioEntityId",
                        column: x => x.AudioEntityId,
                        principalTable: "AudioEntity",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_PanelKeyAudioEntity_PanelKey_PanelKeyId",
                        column: x => x.PanelKeyId,
                        principalTable: "PanelKey",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The defaults 0 and false fill the configuration id and IntrameshGlobal for inserts
            // that omit them. The configuration id has no foreign key constraint.
            // TranscriptionFileFormats and TranscriptionHotwords are required and unbounded.
            migrationBuilder.CreateTable(
                name: "PartyLine",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false, defaultValue: 0L),
                    Label = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false),
                    CreatedAt = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: false),
                    Enabled = table.Column<bool>(type: "bit", nullable: false),
                    Page = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: true),
                    TranscriptionEnabled = table.Column<bool>(type: "bit", nullable: false),
                    TranscriptionModelId = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    TranscriptionLanguage = table.Column<string>(type: "nvarchar(16)", maxLength: 16, nullable: false),
                    TranscriptionPartialResults = table.Column<bool>(type: "bit", nullable: false),
                    TranscriptionSaveToDisk = table.Column<bool>(type: "bit", nullable: false),
                    TranscriptionRetentionDays = table.Column<int>(type: "int", nullable: false),
                    TranscriptionMinConfidence = table.Column<float>(type: "real", nullable: false),
                    TranscriptionFileFormats = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    TranscriptionHotwords = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    IntrameshGlobal = table.Column<bool>(type: "bit", nullable: false, defaultValue: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PartyLine", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "PartyLineCategory",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    PartyLineModelId = table.Column<long>(type: "bigint", nullable: false),
                    Category = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PartyLineCategory", x => x.Id);
                    // Deleting a party line deletes its categories. The unique index created
                    // further down allows each category once per party line.
                    table.ForeignKey(
                        name: "FK_PartyLineCategory_PartyLine_PartyLineModelId",
                        column: x => x.PartyLineModelId,
                        principalTable: "PartyLine",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Both the talk entity and the listen entity are optional. ListenDbLevel may be null.
            migrationBuilder.CreateTable(
                name: "PartyLineChannelAssociation",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    PartyLineModelId = table.Column<long>(type: "bigint", nullable: false),
                    TalkAudioEntityModelId = table.Column<long>(type: "bigint", nullable: true),
                    ListenAudioEntityModelId = table.Column<long>(type: "bigint", nullable: true),
                    ListenDbLevel = table.Column<int>(type: "int", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PartyLineChannelAssociation", x => x.Id);
                    // Restrict on both audio entity keys: an entity that a party line still talks
                    // or listens on cannot be deleted. SQL Server would reject two cascading keys
                    // from AudioEntity into one table as multiple cascade paths.
                    table.ForeignKey(
                        name: "FK_PartyLineChannelAssociation_AudioEntity_ListenAudioEntityModelId",
                        column: x => x.ListenAudioEntityModelId,
                        principalTable: "AudioEntity",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_PartyLineChannelAssociation_AudioEntity_TalkAudioEntityModelId",
                        column: x => x.TalkAudioEntityModelId,
                        principalTable: "AudioEntity",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Deleting a party line deletes its channel associations.
                    table.ForeignKey(
                        name: "FK_PartyLineChannelAssociation_PartyLine_PartyLineModelId",
                        column: x => x.PartyLineModelId,
                        principalTable: "PartyLine",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // IsActive has no unique constraint, so nothing here stops several keys from being
            // active at once. KeyVersion is nvarchar(max) and cannot be an index key.
            migrationBuilder.CreateTable(
                name: "PublicKey",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    KeyVersion = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    PublicKeyPem = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Algorithm = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    CreatedAt = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: false),
                    IsActive = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PublicKey", x => x.Id);
                });

            // AllowList and OutboundProxy are required. The configuration id has no foreign key
            // constraint.
            migrationBuilder.CreateTable(
                name: "SipAccount",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    SessionId = table.Column<long>(type: "bigint", nullable: false),
                    Port = table.Column<int>(type: "int", nullable: false),
                    Username = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false),
                    Password = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false),
                    DisplayName = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false),
                    Domain = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false),
                    TransportProtocol = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: false),
                    AutoAnswer = table.Column<bool>(type: "bit", nullable: false),
                    StrictAllowList = table.Column<bool>(type: "bit", nullable: false),
                    SkipRegistration = table.Column<bool>(type: "bit", nullable: false),
                    OutboundProxy = table.Column<string>(type: "nvarchar(500)", maxLength: 500, nullable: false),
                    AllowList = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Enabled = table.Column<bool>(type: "bit", nullable: false),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    DisabledByLicense = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SipAccount", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "SipCallChannelAssociation",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    SessionId = table.Column<long>(type: "bigint", nullable: false),
                    TxChannelIndex = table.Column<long>(type: "bigint", nullable: false),
                    SourceEntityId = table.Column<long>(type: "bigint", nullable: false),
                    Gain = table.Column<float>(type: "real", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SipCallChannelAssociation", x => x.Id);
                    // Deleting an audio entity deletes the SIP call channel rows that use it as
                    // their source.
                    table.ForeignKey(
                        name: "FK_SipCallChannelAssociation_AudioEntity_SourceEntityId",
                        column: x => x.SourceEntityId,
                        principalTable: "AudioEntity",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // IncomingStreamId and OutgoingStreamId carry no foreign keys, so the database does
            // not check that either stream exists.
            migrationBuilder.CreateTable(
                name: "StreamChannelMapping",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    IncomingStreamId = table.Column<long>(type: "bigint", nullable: false),
                    IncomingChannelIndex = table.Column<int>(type: "int", nullable: false),
                    OutgoingStreamId = table.Column<long>(type: "bigint", nullable: false),
                    OutgoingChannelIndex = table.Column<int>(type: "int", nullable: false),
                    Gain = table.Column<float>(type: "real", nullable: false),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_StreamChannelMapping", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "StreamRoutingIncomingStream",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    StreamId = table.Column<long>(type: "bigint", nullable: false),
                    SourceIpAddress = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    SourcePort = table.Column<int>(type: "int", nullable: false),
                    DestinationInterfaceAddress = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: true),
                    TransportProtocol = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Codec = table.Column<string>(type: "nvarchar(50)", maxLength: 50, nullable: false),
                    StreamName = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false),
                    NumberOfChannels = table.Column<int>(type: "int", nullable: false),
                    SampleRate = table.Column<int>(type: "int", nullable: false),
                    PacketTimeMicroseconds = table.Column<int>(type: "int", nullable: false),
                    ChannelLabelsJson = table.Column<string>(type: "nvarchar(2000)", maxLength: 2000, nullable: true),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    Enabled = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_StreamRoutingIncomingStream", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "StreamRoutingOutgoingStream",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    StreamId = table.Column<long>(type: "bigint", nullable: false),
                    NumberOfChannels = table.Column<int>(type: "int", nullable: false),
                    SampleRate = table.Column<int>(type: "int", nullable: false),
                    PacketTimeMicroseconds = table.Column<int>(type: "int", nullable: false),
                    SessionVersion = table.Column<long>(type: "bigint", nullable: false),
                    ChannelLabelsJson = table.Column<string>(type: "nvarchar(2000)", maxLength: 2000, nullable: true),
                    Codec = table.Column<string>(type: "nvarchar(50)", maxLength: 50, nullable: false),
                    StreamName = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false),
                    Enabled = table.Column<bool>(type: "bit", nullable: false),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_StreamRoutingOutgoingStream", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "StreamRoutingDestinationAddress",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    StreamRoutingOutgoingStreamModelId = table.Column<long>(type: "bigint", nullable: false),
                    IpAddress = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    Port = table.Column<int>(type: "int", nullable: false),
                    DestinationInterfaceAddress = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_StreamRoutingDestinationAddress", x => x.Id);
                    // Deleting an outgoing stream deletes its destination addresses. The incoming
                    // stream table has no child table here.
                    table.ForeignKey(
                        name: "FK_StreamRoutingDestinationAddress_StreamRoutingOutgoingStream_StreamRoutingOutgoingStreamModelId",
                        column: x => x.StreamRoutingOutgoingStreamModelId,
                        principalTable: "StreamRoutingOutgoingStream",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // SystemEventRetentionDays defaults to 90 when an insert omits it. HiddenFeatures is
            // required.
            migrationBuilder.CreateTable(
                name: "SystemConfiguration",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    UseLdap = table.Column<bool>(type: "bit", nullable: false),
                    HiddenFeatures = table.Column<string>(type: "nvarchar(1000)", maxLength: 1000, nullable: false),
                    SystemEventRetentionDays = table.Column<int>(type: "int", nullable: false, defaultValue: 90)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SystemConfiguration", x => x.Id);
                });

            // AtherInstanceModelId is required here, with default 0; NotificationsAndAdminEvents
            // later makes it nullable. Three indexes created further down serve lookups by
            // instance, boot and sequence; by instance and time; and by time alone.
            migrationBuilder.CreateTable(
                name: "SystemEvent",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AtherInstanceModelId = table.Column<long>(type: "bigint", nullable: false, defaultValue: 0L),
                    BootId = table.Column<string>(type: "nvarchar(64)", maxLength: 64, nullable: false),
                    Sequence = table.Column<long>(type: "bigint", nullable: false),
                    Kind = table.Column<int>(type: "int", nullable: false),
                    Severity = table.Column<int>(type: "int", nullable: false),
                    Category = table.Column<int>(type: "int", nullable: false),
                    ConditionId = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: true),
                    Title = table.Column<string>(type: "nvarchar(500)", maxLength: 500, nullable: false),
                    Detail = table.Column<string>(type: "nvarchar(2000)", maxLength: 2000, nullable: true),
                    TimestampUnixMs = table.Column<long>(type: "bigint", nullable: false),
                    RaisedAtUnixMs = table.Column<long>(type: "bigint", nullable: false),
                    EntityType = table.Column<int>(type: "int", nullable: false),
                    SessionId = table.Column<long>(type: "bigint", nullable: false),
                    ReceivedAtUnixMs = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SystemEvent", x => x.Id);
                    // Deleting an instance deletes its events.
                    table.ForeignKey(
                        name: "FK_SystemEvent_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ToneChannel",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    SessionId = table.Column<long>(type: "bigint", nullable: false),
                    StreamName = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    Frequency = table.Column<int>(type: "int", nullable: false),
                    Gain = table.Column<int>(type: "int", nullable: false),
                    SampleRate = table.Column<int>(type: "int", nullable: false),
                    Shape = table.Column<int>(type: "int", nullable: false),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    IntrameshGlobal = table.Column<bool>(type: "bit", nullable: false),
                    Enabled = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ToneChannel", x => x.Id);
                });

            // A role belongs to one audio network configuration and may also be tied to one
            // instance link.
            migrationBuilder.CreateTable(
                name: "WebPanelRole",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: true),
                    Name = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    IsAdmin = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelRole", x => x.Id);
                    // Deleting the instance link deletes the roles tied to it.
                    table.ForeignKey(
                        name: "FK_WebPanelRole_AtherInstanceAudioNetworkConfiguration_AtherInstanceAudioNetworkConfigurationModelId",
                        column: x => x.AtherInstanceAudioNetworkConfigurationModelId,
                        principalTable: "AtherInstanceAudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Restrict means a configuration that still has roles cannot be deleted. A
                    // cascade here would make SQL Server refuse the table, since
                    // AudioNetworkConfiguration already reaches WebPanelRole through
                    // AtherInstanceAudioNetworkConfiguration.
                    table.ForeignKey(
                        name: "FK_WebPanelRole_AudioNetworkConfiguration_AudioNetworkConfigurationModelId",
                        column: x => x.AudioNetworkConfigurationModelId,
                        principalTable: "AudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            migrationBuilder.CreateTable(
                name: "WebPanelRolePartyLine",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    WebPanelRoleId = table.Column<long>(type: "bigint", nullable: false),
                    PartyLineModelId = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelRolePartyLine", x => x.Id);
                    // Deleting a party line or a role deletes the join rows. The two cascades
                    // start from different tables.
                    table.ForeignKey(
                        name: "FK_WebPanelRolePartyLine_PartyLine_PartyLineModelId",
                        column: x => x.PartyLineModelId,
                        principalTable: "PartyLine",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_WebPanelRolePartyLine_WebPanelRole_WebPanelRoleId",
                        column: x => x.WebPanelRoleId,
                        principalTable: "WebPanelRole",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "WebPanelUser",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    UserId = table.Column<string>(type: "nvarchar(64)", maxLength: 64, nullable: false),
                    DisplayName = table.Column<string>(type: "nvarchar(128)", maxLength: 128, nullable: false),
                    CreatedAt = table.Column<long>(type: "bigint", nullable: false),
                    AllowEmptyPassword = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelUser", x => x.Id);
                    // Restrict means a configuration that still has web panel users cannot be
                    // deleted.
                    table.ForeignKey(
                        name: "FK_WebPanelUser_AudioNetworkConfiguration_AudioNetworkConfigurationModelId",
                        column: x => x.AudioNetworkConfigurationModelId,
                        principalTable: "AudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Holds per-instance state for a web panel user. Defaults of false, false and 0 fill
            // PasswordIsReset, ResetRequested and WebPanelUserId for inserts that omit them.
            migrationBuilder.CreateTable(
                name: "WebPanelUserCoreState",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AtherInstanceModelId = table.Column<long>(type: "bigint", nullable: false),
                    Reported = table.Column<bool>(type: "bit", nullable: false),
                    LastLoginAt = table.Column<long>(type: "bigint", nullable: true),
                    ReportedAtUnixMs = table.Column<long>(type: "bigint", nullable: true),
                    PasswordIsReset = table.Column<bool>(type: "bit", nullable: false, defaultValue: false),
                    ResetRequested = table.Column<bool>(type: "bit", nullable: false, defaultValue: false),
                    ResetToken = table.Column<string>(type: "nvarchar(64)", maxLength: 64, nullable: true),
                    WebPanelUserId = table.Column<long>(type: "bigint", nullable: false, defaultValue: 0L)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelUserCoreState", x => x.Id);
                    // Deleting an instance or a user deletes the state rows. The two cascades
                    // start from different tables.
                    table.ForeignKey(
                        name: "FK_WebPanelUserCoreState_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_WebPanelUserCoreState_WebPanelUser_WebPanelUserId",
                        column: x => x.WebPanelUserId,
                        principalTable: "WebPanelUser",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "WebPanelUserRole",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    WebPanelUserId = table.Column<long>(type: "bigint", nullable: false),
                    WebPanelRoleId = table.Column<long>(type: "bigint", nullable: false),
                    IsForced = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelUserRole", x => x.Id);
                    // Deleting a role or a user deletes the assignment. IsForced is a plain flag
                    // with no default.
                    table.ForeignKey(
                        name: "FK_WebPanelUserRole_WebPanelRole_WebPanelRoleId",
                        column: x => x.WebPanelRoleId,
                        principalTable: "WebPanelRole",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_WebPanelUserRole_WebPanelUser_WebPanelUserId",
                        column: x => x.WebPanelUserId,
                        principalTable: "WebPanelUser",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each instance needs its own GrpcUri, and inserting a second instance with the same
            // value fails. The key is 200 nvarchar characters, at most 400 bytes, within SQL
            // Server's 1700-byte limit for a nonclustered index key.
            migrationBuilder.CreateIndex(
                name: "IX_AtherInstance_GrpcUri",
                table: "AtherInstance",
                column: "GrpcUri",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AtherInstanceAudioNetworkConfiguration_AtherInstanceModelId",
                table: "AtherInstanceAudioNetworkConfiguration",
                column: "AtherInstanceModelId");

            migrationBuilder.CreateIndex(
                name: "IX_AtherInstanceAudioNetworkConfiguration_AudioNetworkConfigurationModelId",
                table: "AtherInstanceAudioNetworkConfiguration",
                column: "AudioNetworkConfigurationModelId");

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

            // For example, session 7, channel 0 may hold one input and one output entity in a
            // configuration, since AudioDirection differs, but not two inputs.
            migrationBuilder.CreateIndex(
                name: "IX_AudioEntity_AtherInstanceAudioNetworkConfigurationModelId_SessionId_EntityType_ChannelIndex_AudioDirection",
                table: "AudioEntity",
                columns: new[] { "AtherInstanceAudioNetworkConfigurationModelId", "SessionId", "EntityType", "ChannelIndex", "AudioDirection" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AudioRecordingSourceChannelAssociation_AudioRecordingModelId",
                table: "AudioRecordingSourceChannelAssociation",
                column: "AudioRecordingModelId");

            migrationBuilder.CreateIndex(
                name: "IX_AudioRecordingSourceChannelAssociation_SourceAudioEntityModelId",
                table: "AudioRecordingSourceChannelAssociation",
                column: "SourceAudioEntityModelId");

            migrationBuilder.CreateIndex(
                name: "IX_AudioStreamChannelAssociation_DestinationEntityId",
                table: "AudioStreamChannelAssociation",
                column: "DestinationEntityId");

            migrationBuilder.CreateIndex(
                name: "IX_AudioStreamChannelAssociation_SourceEntityId",
                table: "AudioStreamChannelAssociation",
                column: "SourceEntityId");

            migrationBuilder.CreateIndex(
                name: "IX_AutomationRule_AtherInstanceAudioNetworkConfigurationModelId",
                table: "AutomationRule",
                column: "AtherInstanceAudioNetworkConfigurationModelId");

            migrationBuilder.CreateIndex(
                name: "IX_HttpAuthProfile_InstanceAudioNetworkConfigurationModelId",
                table: "HttpAuthProfile",
                column: "InstanceAudioNetworkConfigurationModelId");

            migrationBuilder.CreateIndex(
                name: "IX_InboundChannelConfigurationModel_InboundStreamModelId",
                table: "InboundChannelConfigurationModel",
                column: "InboundStreamModelId");

            migrationBuilder.CreateIndex(
                name: "IX_OutboundStream_InboundStreamModelId",
                table: "OutboundStream",
                column: "InboundStreamModelId");

            migrationBuilder.CreateIndex(
                name: "IX_OutboundStreamDestinationAddress_OutboundStreamModelId",
                table: "OutboundStreamDestinationAddress",
                column: "OutboundStreamModelId");

            migrationBuilder.CreateIndex(
                name: "IX_PacketForwardingDestinationAddress_PacketForwardingStreamModelId",
                table: "PacketForwardingDestinationAddress",
                column: "PacketForwardingStreamModelId");

            migrationBuilder.CreateIndex(
                name: "IX_PanelConfiguration_InboundStreamModelId",
                table: "PanelConfiguration",
                column: "InboundStreamModelId");

            migrationBuilder.CreateIndex(
                name: "IX_PanelConfiguration_OutboundStreamModelId",
                table: "PanelConfiguration",
                column: "OutboundStreamModelId");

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

            // Each category may appear once per party line. The key is 8 bytes plus up to 400,
            // well under the 1700-byte limit.
            migrationBuilder.CreateIndex(
                name: "IX_PartyLineCategory_PartyLineModelId_Category",
                table: "PartyLineCategory",
                columns: new[] { "PartyLineModelId", "Category" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_PartyLineChannelAssociation_ListenAudioEntityModelId",
                table: "PartyLineChannelAssociation",
                column: "ListenAudioEntityModelId");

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
                name: "IX_StreamRoutingDestinationAddress_StreamRoutingOutgoingStreamModelId",
                table: "StreamRoutingDestinationAddress",
                column: "StreamRoutingOutgoingStreamModelId");

            // This index is not unique, so two events with the same instance, boot and sequence
            // are both accepted.
            migrationBuilder.CreateIndex(
                name: "IX_SystemEvent_AtherInstanceModelId_BootId_Sequence",
                table: "SystemEvent",
                columns: new[] { "AtherInstanceModelId", "BootId", "Sequence" });

            migrationBuilder.CreateIndex(
                name: "IX_SystemEvent_AtherInstanceModelId_TimestampUnixMs",
                table: "SystemEvent",
                columns: new[] { "AtherInstanceModelId", "TimestampUnixMs" });

            migrationBuilder.CreateIndex(
                name: "IX_SystemEvent_TimestampUnixMs",
                table: "SystemEvent",
                column: "TimestampUnixMs");

            // The filter leaves roles without an instance link out of the index. Without it, SQL
            // Server would treat NULLs as equal in this unique index and allow only one unlinked
            // role per name.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRole_AtherInstanceAudioNetworkConfigurationModelId_Name",
                table: "WebPanelRole",
                columns: new[] { "AtherInstanceAudioNetworkConfigurationModelId", "Name" },
                unique: true,
                filter: "[AtherInstanceAudioNetworkConfigurationModelId] IS NOT NULL");

            // Not unique: two roles of one configuration may share a name, for example when they
            // are tied to different instance links.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRole_AudioNetworkConfigurationModelId_Name",
                table: "WebPanelRole",
                columns: new[] { "AudioNetworkConfigurationModelId", "Name" });

            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRolePartyLine_PartyLineModelId",
                table: "WebPanelRolePartyLine",
                column: "PartyLineModelId");

            // Each role and party line pair may appear once. WebPanelRoleId leads, so lookups by
            // role need no separate index; only PartyLineModelId gets its own index, above.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRolePartyLine_WebPanelRoleId_PartyLineModelId",
                table: "WebPanelRolePartyLine",
                columns: new[] { "WebPanelRoleId", "PartyLineModelId" },
                unique: true);

            // A UserId is unique within a configuration but may repeat across configurations.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelUser_AudioNetworkConfigurationModelId_UserId",
                table: "WebPanelUser",
                columns: new[] { "AudioNetworkConfigurationModelId", "UserId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_WebPanelUserCoreState_AtherInstanceModelId",
                table: "WebPanelUserCoreState",
                column: "AtherInstanceModelId");

            // One state row per user and instance. WebPanelUserId leads, so it needs no index of
            // its own.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelUserCoreState_WebPanelUserId_AtherInstanceModelId",
                table: "WebPanelUserCoreState",
                columns: new[] { "WebPanelUserId", "AtherInstanceModelId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_WebPanelUserRole_WebPanelRoleId",
                table: "WebPanelUserRole",
                column: "WebPanelRoleId");

            // A role may be assigned to a user once. WebPanelUserId leads, so only WebPanelRoleId
            // gets its own index, above.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelUserRole_WebPanelUserId_WebPanelRoleId",
                table: "WebPanelUserRole",
                columns: new[] { "WebPanelUserId", "WebPanelRoleId" },
                unique: true);

            // The local admin account, admin with password admin, that onboarding and the first
            // sign-in expect. The password is stored as an ASP.NET PasswordHasher hash;
            // AdminIdentityAndDirectories moves the account into AdminUser and the Administrators
            // group.
            migrationBuilder.InsertData(
                table: "LocalUserGroup",
                columns: new[] { "GroupId", "GroupName" },
                columnTypes: new[] { "int", "nvarchar(100)" },
                values: new object[] { 1, "Local Administrator" });

            // GroupId 1 is the group inserted just above, but no foreign key checks the match. EF
            // wraps the explicit GroupId in IDENTITY_INSERT, and SQL Server then moves the
            // identity past it, so the next generated GroupId is 2.
            migrationBuilder.InsertData(
                table: "Login",
                columns: new[] { "UserName", "Password", "GroupId" },
                columnTypes: new[] { "nvarchar(100)", "nvarchar(100)", "int" },
                values: new object[] { "admin", "AQAAAAIAAYagAAAAEKQ21OL1qpni8kn+cN39GNqEsZiyZhX44yMUIJYz3sDzSQqPAqY2/hGu6TkJm7mNbQ==", 1 });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down drops each table before the tables it references, because SQL Server refuses to
            // drop a table that a foreign key still references. WebPanelUserRole and
            // WebPanelUserCoreState go before WebPanelUser and WebPanelRole.
            migrationBuilder.DropTable(
                name: "WebPanelUserRole");

            migrationBuilder.DropTable(
                name: "WebPanelUserCoreState");

            migrationBuilder.DropTable(
                name: "WebPanelUser");

            migrationBuilder.DropTable(
                name: "WebPanelRolePartyLine");

            migrationBuilder.DropTable(
                name: "WebPanelRole");

            migrationBuilder.DropTable(
                name: "ToneChannel");

            migrationBuilder.DropTable(
                name: "SystemEvent");

            migrationBuilder.DropTable(
                name: "SystemConfiguration");

            migrationBuilder.DropTable(
                name: "StreamRoutingDestinationAddress");

            migrationBuilder.DropTable(
                name: "StreamRoutingOutgoingStream");

            migrationBuilder.DropTable(
                name: "StreamRoutingIncomingStream");

            migrationBuilder.DropTable(
                name: "StreamChannelMapping");

            migrationBuilder.DropTable(
                name: "SipCallChannelAssociation");

            migrationBuilder.DropTable(
                name: "SipAccount");

            migrationBuilder.DropTable(
                name: "PublicKey");

            migrationBuilder.DropTable(
                name: "PartyLineChannelAssociation");

            migrationBuilder.DropTable(
                name: "PartyLineCategory");

            migrationBuilder.DropTable(
                name: "PartyLine");

            // Dropped before PanelKey, and PanelKey before PanelConfiguration, following their
            // foreign keys.
            migrationBuilder.DropTable(
                name: "PanelKeyAudioEntity");

            migrationBuilder.DropTable(
                name: "PanelKey");

            migrationBuilder.DropTable(
                name: "PanelConfiguration");

            migrationBuilder.DropTable(
                name: "PacketForwardingDestinationAddress");

            migrationBuilder.DropTable(
                name: "PacketForwardingStream");

            migrationBuilder.DropTable(
                name: "OutputDeviceAudio");

            migrationBuilder.DropTable(
                name: "OutboundStreamDestinationAddress");

            // OutboundStream goes after PanelConfiguration and its destination addresses, which
            // reference it, and before InboundStream, which it references.
            migrationBuilder.DropTable(
                name: "OutboundStream");

            migrationBuilder.DropTable(
                name: "NmosEndpoint");

            migrationBuilder.DropTable(
                name: "MasterLicense");

            migrationBuilder.DropTable(
                name: "Login");

            migrationBuilder.DropTable(
                name: "LocalUserGroup");

            migrationBuilder.DropTable(
                name: "InputDeviceAudioStream");

            migrationBuilder.DropTable(
                name: "InboundChannelConfigurationModel");

            migrationBuilder.DropTable(
                name: "InboundStream");

            migrationBuilder.DropTable(
                name: "HttpAuthProfile");

            migrationBuilder.DropTable(
                name: "Domain");

            migrationBuilder.DropTable(
                name: "AutomationRule");

            migrationBuilder.DropTable(
                name: "AudioStreamChannelAssociation");

            migrationBuilder.DropTable(
                name: "AudioRecordingSourceChannelAssociation");

            migrationBuilder.DropTable(
                name: "AudioRecording");

            // The link table goes before AudioNetworkConfiguration and AtherInstance. WebPanelRole
            // and WebPanelUser, which also reference AudioNetworkConfiguration, are already gone.
            migrationBuilder.DropTable(
                name: "AtherInstanceAudioNetworkConfiguration");

            migrationBuilder.DropTable(
                name: "AudioNetworkConfiguration");

            migrationBuilder.DropTable(
                name: "AudioFile");

            // AudioEntity goes after every table with a key into it: the stream, recording, party
            // line, SIP and panel key association tables.
            migrationBuilder.DropTable(
                name: "AudioEntity");

            migrationBuilder.DropTable(
                name: "AtherInstanceOutputAudioDevice");

            migrationBuilder.DropTable(
                name: "AtherInstanceNetworkInterface");

            migrationBuilder.DropTable(
                name: "AtherInstanceInputAudioDevice");

            // AtherInstance comes after all its dependents: devices, interfaces, link rows, events
            // and core state are dropped above.
            migrationBuilder.DropTable(
                name: "AtherInstance");

            migrationBuilder.DropTable(
                name: "AssignedLicense");

            migrationBuilder.DropTable(
                name: "AdminIdentity");

            migrationBuilder.DropTable(
                name: "ActiveDirectoryGroup");
        }
    }
}
