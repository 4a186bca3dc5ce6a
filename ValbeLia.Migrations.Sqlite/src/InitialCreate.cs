using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <summary>
    /// The schema the first kept migration (ChangePanelConfig) starts from: every table that no
    /// later migration creates, in the shape the later migrations expect.
    /// </summary>
    [DbContext(typeof(AppDbContext))]
    [Migration("20250101000000_InitialCreate")]
    public partial class InitialCreate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Each table is created after the tables in this migration that its foreign keys point
            // at: AudioNetworkConfiguration before AtherInstance, AtherInstance before its device,
            // interface and audio configuration tables, AudioConfiguration before the stream
            // tables. Down drops them in the opposite order. SQLite gives TEXT columns no length
            // check, so every maxLength below states the model's limit only.
            migrationBuilder.CreateTable(
                name: "AcmeAccount",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Staging = table.Column<bool>(type: "INTEGER", nullable: false),
                    Email = table.Column<string>(type: "TEXT", maxLength: 320, nullable: true),
                    AccountKeyPem = table.Column<string>(type: "TEXT", maxLength: 32000, nullable: true),
                    AccountUrl = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true),
                    CreatedUnixMs = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Email allows 320 characters, the longest address form: 64 for the local
                    // part, 1 for @ and 255 for the domain. CreatedUnixMs counts milliseconds, so
                    // one second is 1000.
                    table.PrimaryKey("PK_AcmeAccount", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "ActiveDirectoryGroup",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AccessLevel = table.Column<int>(type: "INTEGER", nullable: false),
                    GroupName = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    Section = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false)
                },
                constraints: table =>
                {
                    // Id is an int here, while most tables use long, so code that joins on it has
                    // to use the narrower type.
                    table.PrimaryKey("PK_ActiveDirectoryGroup", x => x.Id);
                });

            // InstallationId is the only required text column, capped at 32 characters. The other
            // identity fields are nullable, so readers must handle a row that holds only the
            // installation id.
            migrationBuilder.CreateTable(
                name: "AdminIdentity",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    InstallationId = table.Column<string>(type: "TEXT", maxLength: 32, nullable: false),
                    InstallationHardwareId = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true),
                    Name = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    Url = table.Column<string>(type: "TEXT", maxLength: 300, nullable: true),
                    Contact = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true),
                    CreatedUnixMs = table.Column<long>(type: "INTEGER", nullable: false),
                    AnnounceOnNetwork = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AdminIdentity", x => x.Id);
                });

            // MasterLicenseModelId and AtherInstanceModelId carry no foreign keys. The database
            // neither checks these ids nor removes an assigned license when its master license or
            // instance is deleted, and AtherInstanceModelId may be null.
            migrationBuilder.CreateTable(
                name: "AssignedLicense",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    LICENSE_ID = table.Column<string>(type: "TEXT", nullable: false),
                    NUMBER_OF_CONNECTIONS = table.Column<int>(type: "INTEGER", nullable: false),
                    ALLOWED_BROWSER_CONNECTIONS = table.Column<int>(type: "INTEGER", nullable: false),
                    LICENSE_BLOB = table.Column<byte[]>(type: "BLOB", nullable: true),
                    MasterLicenseModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    AtherInstanceModelId = table.Column<long>(type: "INTEGER", nullable: true),
                    CreatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // CreatedAt is a DateTimeOffset stored as TEXT, so SQLite compares it as a
                    // string, not as an instant. 10:00 at +02:00 sorts after 09:00 at +00:00
                    // although it is an hour earlier, so ordering holds only while every value
                    // uses the same offset.
                    table.PrimaryKey("PK_AssignedLicense", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AudioNetworkConfiguration",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    IntrameshEnabled = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AudioNetworkConfiguration", x => x.Id);
                });

            // AudioNetworkConfigurationModelId is NOT NULL with default 0 and has no foreign key.
            // The link to AudioNetworkConfiguration is carried by the nullable int column
            // AudioNetworkConfigurationModelId1, so an instance without a configuration stores 0
            // in the first column and null in the second.
            migrationBuilder.CreateTable(
                name: "AtherInstance",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    PtpInterfaceAddress = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    AudioInterfaceAddress = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    PtpDomain = table.Column<int>(type: "INTEGER", nullable: false),
                    SyncInterval = table.Column<int>(type: "INTEGER", nullable: false),
                    AudioRecordingLength = table.Column<int>(type: "INTEGER", nullable: false),
                    AudioRecordingFilePathTemplate = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    InstanceType = table.Column<int>(type: "INTEGER", nullable: false),
                    MulticastTtl = table.Column<int>(type: "INTEGER", nullable: false),
                    RpcPort = table.Column<int>(type: "INTEGER", nullable: false),
                    LogFile = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    LogLevel = table.Column<int>(type: "INTEGER", nullable: false),
                    IgnoreMasterClock = table.Column<bool>(type: "INTEGER", nullable: false),
                    AudioProvider = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    AudioDriftPackets = table.Column<int>(type: "INTEGER", nullable: false),
                    InboundJitterMs = table.Column<int>(type: "INTEGER", nullable: false),
                    OutboundJitterMs = table.Column<int>(type: "INTEGER", nullable: false),
                    SdpAddress = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    SdpPort = table.Column<int>(type: "INTEGER", nullable: false),
                    GrpcUri = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    AudioNetworkConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false, defaultValue: 0L),
                    AudioNetworkConfigurationModelId1 = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AtherInstance", x => x.Id);
                    // No delete action is set, so while foreign keys are enforced, deleting an
                    // AudioNetworkConfiguration still named by an instance is refused. The
                    // instance's reference has to be set to null first.
                    table.ForeignKey(
                        name: "FK_AtherInstance_AudioNetworkConfiguration_AudioNetworkConfigurationModelId1",
                        column: x => x.AudioNetworkConfigurationModelId1,
                        principalTable: "AudioNetworkConfiguration",
                        principalColumn: "Id");
                });

            // SampleRatesJson is nullable for input devices but required for output devices, so
            // code reading both kinds must expect null only on inputs. NativeFormats is a long,
            // which holds flag values wider than 32 bits.
            migrationBuilder.CreateTable(
                name: "AtherInstanceInputAudioDevice",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AtherInstanceModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    DeviceId = table.Column<int>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", maxLength: 500, nullable: false),
                    OutputChannels = table.Column<int>(type: "INTEGER", nullable: false),
                    InputChannels = table.Column<int>(type: "INTEGER", nullable: false),
                    DuplexChannels = table.Column<int>(type: "INTEGER", nullable: false),
                    IsDefaultOutput = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsDefaultInput = table.Column<bool>(type: "INTEGER", nullable: false),
                    SampleRatesJson = table.Column<string>(type: "TEXT", maxLength: 2000, nullable: true),
                    CurrentSampleRate = table.Column<int>(type: "INTEGER", nullable: false),
                    PreferredSampleRate = table.Column<int>(type: "INTEGER", nullable: false),
                    NativeFormats = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AtherInstanceInputAudioDevice", x => x.Id);
                    // Cascade: removing an instance removes its input devices. Network interfaces,
                    // output devices, audio configurations, the web panel and system events below
                    // cascade from AtherInstance in the same way.
                    table.ForeignKey(
                        name: "FK_AtherInstanceInputAudioDevice_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "AtherInstanceNetworkInterface",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AtherInstanceModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    IpAddress = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    InterfaceName = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AtherInstanceNetworkInterface", x => x.Id);
                    // Cascade: an instance's interface list goes with it. InterfaceName is
                    // optional, while IpAddress is required.
                    table.ForeignKey(
                        name: "FK_AtherInstanceNetworkInterface_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "AtherInstanceOutputAudioDevice",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AtherInstanceModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    DeviceId = table.Column<int>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", maxLength: 500, nullable: false),
                    OutputChannels = table.Column<int>(type: "INTEGER", nullable: false),
                    InputChannels = table.Column<int>(type: "INTEGER", nullable: false),
                    DuplexChannels = table.Column<int>(type: "INTEGER", nullable: false),
                    IsDefaultOutput = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsDefaultInput = table.Column<bool>(type: "INTEGER", nullable: false),
                    SampleRatesJson = table.Column<string>(type: "TEXT", maxLength: 2000, nullable: false),
                    CurrentSampleRate = table.Column<int>(type: "INTEGER", nullable: false),
                    PreferredSampleRate = table.Column<int>(type: "INTEGER", nullable: false),
                    NativeFormats = table.Column<long>(type: "INTEGER", nullable: false)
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

            // Each audio configuration belongs to one instance and cascades from it.
            // InboundStream, OutboundStream, InputDeviceAudioStream and OutputDeviceAudio cascade
            // from here in turn, so deleting an instance clears that whole chain.
            migrationBuilder.CreateTable(
                name: "AudioConfiguration",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AtherInstanceModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    FirstChannel = table.Column<int>(type: "INTEGER", nullable: false),
                    Type = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AudioConfiguration", x => x.Id);
                    table.ForeignKey(
                        name: "FK_AudioConfiguration_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // AudioEntity stores AudioConfigurationModelId without a foreign key, so deleting a
            // configuration leaves its entities in place. SessionId and ChannelIndex are uint in
            // INTEGER columns; SQLite's signed 64-bit INTEGER holds the full 0 to 4294967295
            // range.
            migrationBuilder.CreateTable(
                name: "AudioEntity",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AudioConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    Label = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    EntityType = table.Column<int>(type: "INTEGER", nullable: false),
                    SessionId = table.Column<uint>(type: "INTEGER", nullable: false),
                    ChannelIndex = table.Column<uint>(type: "INTEGER", nullable: false),
                    AudioDirection = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AudioEntity", x => x.Id);
                });

            // StartTime is a ulong in a signed 64-bit INTEGER column, which holds values only up
            // to 9223372036854775807. Like AudioRecording and ToneChannel, this table keeps
            // AudioConfigurationModelId without a foreign key, so its rows are not removed with
            // their configuration.
            migrationBuilder.CreateTable(
                name: "AudioFile",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SessionId = table.Column<uint>(type: "INTEGER", nullable: false),
                    StreamName = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    FileLocation = table.Column<string>(type: "TEXT", maxLength: 500, nullable: false),
                    Repeat = table.Column<bool>(type: "INTEGER", nullable: false),
                    AutoPlay = table.Column<bool>(type: "INTEGER", nullable: false),
                    Gain = table.Column<int>(type: "INTEGER", nullable: false),
                    Duration = table.Column<int>(type: "INTEGER", nullable: false),
                    StartTime = table.Column<ulong>(type: "INTEGER", nullable: false),
                    ChannelCount = table.Column<uint>(type: "INTEGER", nullable: false),
                    Enabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    AudioConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AudioFile", x => x.Id);
                });

            // The size and duration limits are long because they can pass int's range. For
            // example, a 2 GiB cap is 2147483648 bytes, one more than int.MaxValue.
            migrationBuilder.CreateTable(
                name: "AudioRecording",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    RecordingId = table.Column<long>(type: "INTEGER", nullable: false),
                    RecordingName = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    FilePath = table.Column<string>(type: "TEXT", maxLength: 500, nullable: false),
                    NumberOfChannels = table.Column<int>(type: "INTEGER", nullable: false),
                    SampleRate = table.Column<int>(type: "INTEGER", nullable: false),
                    Format = table.Column<int>(type: "INTEGER", nullable: false),
                    AutoStart = table.Column<bool>(type: "INTEGER", nullable: false),
                    MaxDurationSeconds = table.Column<long>(type: "INTEGER", nullable: false),
                    MaxFileSizeBytes = table.Column<long>(type: "INTEGER", nullable: false),
                    SplitFiles = table.Column<bool>(type: "INTEGER", nullable: false),
                    SplitDurationSeconds = table.Column<long>(type: "INTEGER", nullable: false),
                    StartImmediately = table.Column<bool>(type: "INTEGER", nullable: false),
                    Enabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    AudioConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AudioRecording", x => x.Id);
                });

            // Maps one recording channel to one source entity, with a float gain stored as REAL.
            migrationBuilder.CreateTable(
                name: "AudioRecordingSourceChannelAssociation",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AudioRecordingModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    SourceAudioEntityModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    RecordingChannelIndex = table.Column<int>(type: "INTEGER", nullable: false),
                    Gain = table.Column<float>(type: "REAL", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AudioRecordingSourceChannelAssociation", x => x.Id);
                    // Restrict: an AudioEntity still used as a recording source cannot be deleted
                    // until these association rows are removed.
                    table.ForeignKey(
                        name: "FK_AudioRecordingSourceChannelAssociation_AudioEntity_SourceAudioEntityModelId",
                        column: x => x.SourceAudioEntityModelId,
                        principalTable: "AudioEntity",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Cascade: deleting the recording deletes its channel associations, and the
                    // source entities are then no longer held by them.
                    table.ForeignKey(
                        name: "FK_AudioRecordingSourceChannelAssociation_AudioRecording_AudioRecordingModelId",
                        column: x => x.AudioRecordingModelId,
                        principalTable: "AudioRecording",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // PacketTimeMicroseconds is in microseconds. 1000 means 1 ms packets, which at a
            // SampleRate of 48000 carry 48 samples per channel.
            migrationBuilder.CreateTable(
                name: "InboundStream",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AudioConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    RemoteAddress = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    RemoteAddressPort = table.Column<int>(type: "INTEGER", nullable: false),
                    DestinationInterfaceAddress = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    Codec = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    StreamName = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    SampleRate = table.Column<int>(type: "INTEGER", nullable: false),
                    PacketTimeMicroseconds = table.Column<int>(type: "INTEGER", nullable: false),
                    SessionId = table.Column<long>(type: "INTEGER", nullable: false),
                    SessionVersion = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InboundStream", x => x.Id);
                    // Cascade from AudioConfiguration. OutboundStream,
                    // AudioStreamChannelAssociation, InboundChannelConfigurationModel and
                    // PanelConfiguration point here, so this table must exist before them.
                    table.ForeignKey(
                        name: "FK_InboundStream_AudioConfiguration_AudioConfigurationModelId",
                        column: x => x.AudioConfigurationModelId,
                        principalTable: "AudioConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "OutboundStream",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AudioConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    Codec = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    StreamName = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    SampleRate = table.Column<int>(type: "INTEGER", nullable: false),
                    PacketTimeMicroseconds = table.Column<int>(type: "INTEGER", nullable: false),
                    SessionId = table.Column<long>(type: "INTEGER", nullable: false),
                    SessionVersion = table.Column<long>(type: "INTEGER", nullable: false),
                    InboundStreamModelId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OutboundStream", x => x.Id);
                    // Optional link with no delete action. While foreign keys are enforced, an
                    // inbound stream still named by an outbound stream cannot be deleted; setting
                    // InboundStreamModelId to null detaches it.
                    table.ForeignKey(
                        name: "FK_OutboundStream_InboundStream_InboundStreamModelId",
                        column: x => x.InboundStreamModelId,
                        principalTable: "InboundStream",
                        principalColumn: "Id");
                    // Cascade: outbound streams go with their audio configuration, and their
                    // destination addresses and channel associations follow.
                    table.ForeignKey(
                        name: "FK_OutboundStream_AudioConfiguration_AudioConfigurationModelId",
                        column: x => x.AudioConfigurationModelId,
                        principalTable: "AudioConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // AudioChannelId is NOT NULL with default 0 and has no foreign key. Gain is a whole
            // number here, unlike the REAL gains of the recording, SIP and stream-mapping tables.
            migrationBuilder.CreateTable(
                name: "AudioStreamChannelAssociation",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    OutboundStreamModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    OutboundStreamChannelIndex = table.Column<long>(type: "INTEGER", nullable: false),
                    Gain = table.Column<long>(type: "INTEGER", nullable: false),
                    AudioChannelId = table.Column<long>(type: "INTEGER", nullable: false, defaultValue: 0L),
                    InboundStreamModelId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AudioStreamChannelAssociation", x => x.Id);
                    // Cascade from the outbound stream. The inbound link below has no delete
                    // action, so it blocks deleting an inbound stream that is still referenced.
                    table.ForeignKey(
                        name: "FK_AudioStreamChannelAssociation_OutboundStream_OutboundStreamModelId",
                        column: x => x.OutboundStreamModelId,
                        principalTable: "OutboundStream",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_AudioStreamChannelAssociation_InboundStream_InboundStreamModelId",
                        column: x => x.InboundStreamModelId,
                        principalTable: "InboundStream",
                        principalColumn: "Id");
                });

            // RuleDefinitionJson has no length limit and is plain TEXT; the database does not
            // parse or validate the JSON.
            migrationBuilder.CreateTable(
                name: "AutomationRule",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    RuleDefinitionJson = table.Column<string>(type: "TEXT", nullable: false),
                    Enabled = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AutomationRule", x => x.Id);
                    // Cascade: rules are deleted with their network configuration.
                    table.ForeignKey(
                        name: "FK_AutomationRule_AtherInstanceAudioNetworkConfiguration_AtherInstanceAudioNetworkConfigurationModelId",
                        column: x => x.AtherInstanceAudioNetworkConfigurationModelId,
                        principalTable: "AtherInstanceAudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // LdapServerPort, like every port column in this migration, is a plain INTEGER;
            // nothing in the schema limits it to 0..65535.
            migrationBuilder.CreateTable(
                name: "Domain",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    BaseDn = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    Domain = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    LdapServerIp = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    LdapServerPort = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Domain", x => x.Id);
                });

            // The foreign key column here is InstanceAudioNetworkConfigurationModelId, without the
            // Ather prefix used by the other tables, so queries have to use that exact name.
            migrationBuilder.CreateTable(
                name: "HttpAuthProfile",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    InstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    ProfileDefinitionJson = table.Column<string>(type: "TEXT", nullable: false),
                    Enabled = table.Column<bool>(type: "INTEGER", nullable: false)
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

            migrationBuilder.CreateTable(
                name: "InboundChannelConfigurationModel",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    InboundStreamModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    Label = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InboundChannelConfigurationModel", x => x.Id);
                    // Cascade: per-channel settings go with their inbound stream. Label is a long,
                    // not text.
                    table.ForeignKey(
                        name: "FK_InboundChannelConfigurationModel_InboundStream_InboundStreamModelId",
                        column: x => x.InboundStreamModelId,
                        principalTable: "InboundStream",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "InputDeviceAudioStream",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AudioConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    DeviceId = table.Column<int>(type: "INTEGER", nullable: false),
                    StreamName = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    SampleRate = table.Column<int>(type: "INTEGER", nullable: false),
                    SessionId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InputDeviceAudioStream", x => x.Id);
                    // Cascade: device input streams go with their audio configuration.
                    table.ForeignKey(
                        name: "FK_InputDeviceAudioStream_AudioConfiguration_AudioConfigurationModelId",
                        column: x => x.AudioConfigurationModelId,
                        principalTable: "AudioConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Hostname columns allow 253 characters, the longest DNS name. Every Pending* and
            // Issued* column except IssuedStaging is nullable, so a new panel row needs none of
            // them. All *UnixMs values are milliseconds.
            migrationBuilder.CreateTable(
                name: "InstanceWebPanel",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AtherInstanceModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    ExposedToInternet = table.Column<bool>(type: "INTEGER", nullable: false),
                    PublicHostname = table.Column<string>(type: "TEXT", maxLength: 253, nullable: true),
                    LetsEncryptStaging = table.Column<bool>(type: "INTEGER", nullable: false),
                    PendingOrderUrl = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true),
                    PendingHostname = table.Column<string>(type: "TEXT", maxLength: 253, nullable: true),
                    PendingTxtName = table.Column<string>(type: "TEXT", maxLength: 300, nullable: true),
                    PendingTxtValue = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true),
                    PendingCreatedUnixMs = table.Column<long>(type: "INTEGER", nullable: true),
                    PendingExpiresUnixMs = table.Column<long>(type: "INTEGER", nullable: true),
                    IssuedFingerprint = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true),
                    IssuedHostname = table.Column<string>(type: "TEXT", maxLength: 253, nullable: true),
                    IssuedNotAfterUnixMs = table.Column<long>(type: "INTEGER", nullable: true),
                    IssuedUnixMs = table.Column<long>(type: "INTEGER", nullable: true),
                    IssuedStaging = table.Column<bool>(type: "INTEGER", nullable: false),
                    LastError = table.Column<string>(type: "TEXT", maxLength: 2000, nullable: true),
                    LastErrorUnixMs = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InstanceWebPanel", x => x.Id);
                    // Cascade from AtherInstance. Together with the unique index on
                    // AtherInstanceModelId, this allows at most one panel per instance, removed
                    // along with it.
                    table.ForeignKey(
                        name: "FK_InstanceWebPanel_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "LocalUserGroup",
                columns: table => new
                {
                    GroupId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    GroupName = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false)
                },
                constraints: table =>
                {
                    // Keyed by GroupId, not Id. Its int type matches Login.GroupId, although no
                    // foreign key joins the two tables.
                    table.PrimaryKey("PK_LocalUserGroup", x => x.GroupId);
                });

            migrationBuilder.CreateTable(
                name: "Login",
                columns: table => new
                {
                    UserName = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    GroupId = table.Column<int>(type: "INTEGER", nullable: false),
                    Password = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false)
                },
                constraints: table =>
                {
                    // UserName is the primary key, so names are unique. SQLite's default BINARY
                    // collation compares case-sensitively, so admin and Admin would be two users.
                    // The row seeded below uses GroupId 1; with no foreign key to LocalUserGroup,
                    // it is accepted although no group row is inserted here.
                    table.PrimaryKey("PK_Login", x => x.UserName);
                });

            // The local admin account, admin with password admin (an ASP.NET Identity PasswordHasher
            // hash). The identity migration moves it into AdminUser and the Administrators group.
            migrationBuilder.InsertData(
                table: "Login",
                columns: new[] { "UserName", "GroupId", "Password" },
                columnTypes: new[] { "TEXT", "INTEGER", "TEXT" },
                values: new object[] { "admin", 1, "AQAAAAIAAYagAAAAEHDM4h/YRp4XaYCdL0x6CBu3lB0lMGrFlckS0JtGWPDIhnM4Ik4WSsTXBrh0d+J63A==" });

            // CreatedAt and UpdatedAt are long numbers, while RevokedAt is a DateTimeOffset stored
            // as TEXT, so comparisons across them need conversion in code. DATE_TIME_OF_EXPIRY and
            // AtherInstanceModelId may be null, and no foreign key checks the instance id.
            migrationBuilder.CreateTable(
                name: "MasterLicense",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AtherInstanceModelId = table.Column<long>(type: "INTEGER", nullable: true),
                    NUMBER_OF_CONNECTIONS_MAX = table.Column<int>(type: "INTEGER", nullable: false),
                    ALLOWED_BROWSER_CONNECTIONS_MAX = table.Column<int>(type: "INTEGER", nullable: false),
                    DATE_TIME_OF_EXPIRY = table.Column<long>(type: "INTEGER", nullable: true),
                    LICENSE_ID = table.Column<string>(type: "TEXT", nullable: true),
                    KEY_VERSION = table.Column<string>(type: "TEXT", nullable: true),
                    LICENSE_BLOB = table.Column<byte[]>(type: "BLOB", nullable: true),
                    SIGNATURE_BASE64 = table.Column<string>(type: "TEXT", nullable: true),
                    ISSUER = table.Column<string>(type: "TEXT", nullable: true),
                    IsValid = table.Column<bool>(type: "INTEGER", nullable: false),
                    RevokedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<long>(type: "INTEGER", nullable: false),
                    UpdatedAt = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MasterLicense", x => x.Id);
                });

            // BearerToken is optional; its 4000-character limit lives in the model only, since
            // SQLite does not check TEXT length.
            migrationBuilder.CreateTable(
                name: "NmosEndpoint",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Label = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    BaseUrl = table.Column<string>(type: "TEXT", maxLength: 500, nullable: false),
                    Kind = table.Column<int>(type: "INTEGER", nullable: false),
                    BearerToken = table.Column<string>(type: "TEXT", maxLength: 4000, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_NmosEndpoint", x => x.Id);
                });

            // An outbound stream may have any number of destinations, all cascading with it.
            // TransportProtocol is optional here but required in VideoFileDestination.
            migrationBuilder.CreateTable(
                name: "OutboundStreamDestinationAddress",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    OutboundStreamModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    IpAddress = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    Port = table.Column<int>(type: "INTEGER", nullable: false),
                    InterfaceAddress = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    TransportProtocol = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true)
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

            // RemoteChannelToOutputDeviceAudio cascades from this table, so this table is created
            // first and dropped last.
            migrationBuilder.CreateTable(
                name: "OutputDeviceAudio",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AudioConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    DeviceId = table.Column<int>(type: "INTEGER", nullable: false),
                    SampleRate = table.Column<int>(type: "INTEGER", nullable: false),
                    SessionId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OutputDeviceAudio", x => x.Id);
                    table.ForeignKey(
                        name: "FK_OutputDeviceAudio_AudioConfiguration_AudioConfigurationModelId",
                        column: x => x.AudioConfigurationModelId,
                        principalTable: "AudioConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // AtherInstanceAudioNetworkConfigurationModelId has no foreign key, so forwarded
            // streams are not removed with their configuration; only their destination addresses
            // cascade from this table. SampleRate and PacketTimeMicroseconds are nullable here,
            // unlike in the other stream tables.
            migrationBuilder.CreateTable(
                name: "PacketForwardingStream",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SessionId = table.Column<uint>(type: "INTEGER", nullable: false),
                    SourceIpAddress = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    SourcePort = table.Column<int>(type: "INTEGER", nullable: false),
                    StreamName = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    DestinationInterfaceAddress = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    TransportProtocol = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    TcpRole = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    SrtSettingsJson = table.Column<string>(type: "TEXT", maxLength: 2000, nullable: true),
                    UpdateMediaClockOnSend = table.Column<bool>(type: "INTEGER", nullable: false),
                    JitterMilliseconds = table.Column<int>(type: "INTEGER", nullable: false),
                    IdBytesJson = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true),
                    SampleRate = table.Column<int>(type: "INTEGER", nullable: true),
                    PacketTimeMicroseconds = table.Column<int>(type: "INTEGER", nullable: true),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    Enabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    ProvisionedAt = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PacketForwardingStream", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "PacketForwardingDestinationAddress",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PacketForwardingStreamModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    IpAddress = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    Port = table.Column<int>(type: "INTEGER", nullable: false),
                    DestinationInterfaceAddress = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    TransportProtocol = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    TcpRole = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    SrtSettingsJson = table.Column<string>(type: "TEXT", maxLength: 2000, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PacketForwardingDestinationAddress", x => x.Id);
                    // Cascade: destinations go with their forwarding stream.
                    table.ForeignKey(
                        name: "FK_PacketForwardingDestinationAddress_PacketForwardingStream_PacketForwardingStreamModelId",
                        column: x => x.PacketForwardingStreamModelId,
                        principalTable: "PacketForwardingStream",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // InboundStreamModelId and OutboundStreamModelId are int NOT NULL with default 0 and
            // no foreign key. The enforced links are the nullable long columns with the 1 suffix,
            // so a panel without streams stores 0 in the first pair and null in the second.
            migrationBuilder.CreateTable(
                name: "PanelConfiguration",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AudioConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    PanelName = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    NumberOfKeys = table.Column<int>(type: "INTEGER", nullable: false),
                    InboundStreamModelId = table.Column<int>(type: "INTEGER", nullable: false, defaultValue: 0),
                    OutboundStreamModelId = table.Column<int>(type: "INTEGER", nullable: false, defaultValue: 0),
                    InboundStreamModelId1 = table.Column<long>(type: "INTEGER", nullable: true),
                    OutboundStreamModelId1 = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PanelConfiguration", x => x.Id);
                    // Neither stream link sets a delete action, so while foreign keys are
                    // enforced, a stream still chosen by a panel cannot be deleted until the
                    // panel's reference is nulled.
                    table.ForeignKey(
                        name: "FK_PanelConfiguration_InboundStream_InboundStreamModelId1",
                        column: x => x.InboundStreamModelId1,
                        principalTable: "InboundStream",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_PanelConfiguration_OutboundStream_OutboundStreamModelId1",
                        column: x => x.OutboundStreamModelId1,
                        principalTable: "OutboundStream",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "PanelKey",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PanelConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    KeyPosition = table.Column<long>(type: "INTEGER", nullable: false),
                    Label = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    Activation = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PanelKey", x => x.Id);
                    // Cascade: a panel's keys are deleted with it. KeyPosition is a long.
                    table.ForeignKey(
                        name: "FK_PanelKey_PanelConfiguration_PanelConfigurationModelId",
                        column: x => x.PanelConfigurationModelId,
                        principalTable: "PanelConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // PanelKeyModelId and AudioEntityModelId are int columns without foreign keys. The
            // constrained links are the long columns PanelKeyId and AudioEntityId.
            migrationBuilder.CreateTable(
                name: "PanelKeyAudioEntity",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PanelKeyModelId = table.Column<int>(type: "INTEGER", nullable: false),
                    AudioEntityModelId = table.Column<int>(type: "INTEGER", nullable: false),
                    PanelKeyId = table.Column<long>(type: "INTEGER", nullable: false),
                    AudioEntityId = table.Column<long>(type: "INTEGER", nullable: false),
                    Direction = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PanelKeyAudioEntity", x => x.Id);
                    // Both links cascade, so deleting either the key or the entity removes the
                    // pairing.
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

            // AudioConfigurationModelId defaults to 0 and has no foreign key. CreatedAt is a
            // DateTimeOffset kept as TEXT, with the same string ordering as
            // AssignedLicense.CreatedAt.
            migrationBuilder.CreateTable(
                name: "PartyLine",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AudioConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false, defaultValue: 0L),
                    Label = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    CreatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    Enabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    Page = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PartyLine", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "PartyLineCategory",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PartyLineModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    Category = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PartyLineCategory", x => x.Id);
                    // Cascade: categories go with their party line.
                    table.ForeignKey(
                        name: "FK_PartyLineCategory_PartyLine_PartyLineModelId",
                        column: x => x.PartyLineModelId,
                        principalTable: "PartyLine",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Talk and listen entities are each nullable, so a row may carry one side only.
            // ListenDbLevel is a nullable int.
            migrationBuilder.CreateTable(
                name: "PartyLineChannelAssociation",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PartyLineModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    TalkAudioEntityModelId = table.Column<long>(type: "INTEGER", nullable: true),
                    ListenAudioEntityModelId = table.Column<long>(type: "INTEGER", nullable: true),
                    ListenDbLevel = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PartyLineChannelAssociation", x => x.Id);
                    // Restrict on both entity links: an AudioEntity used as a talk or listen
                    // source on any party line cannot be deleted until those rows are gone.
                    // Deleting the party line itself cascades them away.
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
                    table.ForeignKey(
                        name: "FK_PartyLineChannelAssociation_PartyLine_PartyLineModelId",
                        column: x => x.PartyLineModelId,
                        principalTable: "PartyLine",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // KeyVersion and PublicKeyPem are required. Nothing in the schema makes KeyVersion
            // unique or limits how many rows have IsActive set. CreatedAt is a DateTimeOffset
            // stored as TEXT.
            migrationBuilder.CreateTable(
                name: "PublicKey",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    KeyVersion = table.Column<string>(type: "TEXT", nullable: false),
                    PublicKeyPem = table.Column<string>(type: "TEXT", nullable: false),
                    Algorithm = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    IsActive = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PublicKey", x => x.Id);
                });

            // AudioSessionId has no foreign key; only the output device link is enforced, and it
            // cascades.
            migrationBuilder.CreateTable(
                name: "RemoteChannelToOutputDeviceAudio",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AudioSessionId = table.Column<long>(type: "INTEGER", nullable: false),
                    ChannelIndex = table.Column<int>(type: "INTEGER", nullable: false),
                    OutputDeviceAudioModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    OutputDeviceChannelIndex = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RemoteChannelToOutputDeviceAudio", x => x.Id);
                    table.ForeignKey(
                        name: "FK_RemoteChannelToOutputDeviceAudio_OutputDeviceAudio_OutputDeviceAudioModelId",
                        column: x => x.OutputDeviceAudioModelId,
                        principalTable: "OutputDeviceAudio",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // SessionId is a uint. TransportProtocol, OutboundProxy, AllowList and the other text
            // columns are required, so each row must supply a non-null value, possibly empty.
            // AtherInstanceAudioNetworkConfigurationModelId has no foreign key.
            migrationBuilder.CreateTable(
                name: "SipAccount",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SessionId = table.Column<uint>(type: "INTEGER", nullable: false),
                    Port = table.Column<int>(type: "INTEGER", nullable: false),
                    Username = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    Password = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    DisplayName = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    Domain = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    TransportProtocol = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    AutoAnswer = table.Column<bool>(type: "INTEGER", nullable: false),
                    StrictAllowList = table.Column<bool>(type: "INTEGER", nullable: false),
                    SkipRegistration = table.Column<bool>(type: "INTEGER", nullable: false),
                    OutboundProxy = table.Column<string>(type: "TEXT", maxLength: 500, nullable: false),
                    AllowList = table.Column<string>(type: "TEXT", nullable: false),
                    Enabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SipAccount", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "SipCallChannelAssociation",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SessionId = table.Column<uint>(type: "INTEGER", nullable: false),
                    TxChannelIndex = table.Column<uint>(type: "INTEGER", nullable: false),
                    SourceEntityId = table.Column<long>(type: "INTEGER", nullable: false),
                    Gain = table.Column<float>(type: "REAL", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SipCallChannelAssociation", x => x.Id);
                    // Unlike the recording and party-line links, this one cascades from
                    // AudioEntity. Deleting a source entity drops the SIP call channels fed from
                    // it without any error.
                    table.ForeignKey(
                        name: "FK_SipCallChannelAssociation_AudioEntity_SourceEntityId",
                        column: x => x.SourceEntityId,
                        principalTable: "AudioEntity",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Incoming and outgoing stream ids are plain uint values with no foreign keys. A
            // mapping may name a stream id with no row, and nothing removes mappings when streams
            // are deleted.
            migrationBuilder.CreateTable(
                name: "StreamChannelMapping",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    IncomingStreamId = table.Column<uint>(type: "INTEGER", nullable: false),
                    IncomingChannelIndex = table.Column<int>(type: "INTEGER", nullable: false),
                    OutgoingStreamId = table.Column<uint>(type: "INTEGER", nullable: false),
                    OutgoingChannelIndex = table.Column<int>(type: "INTEGER", nullable: false),
                    Gain = table.Column<float>(type: "REAL", nullable: false),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_StreamChannelMapping", x => x.Id);
                });

            // Codec is capped at 50 here, against 100 in InboundStream and OutboundStream.
            // ChannelLabelsJson is nullable.
            migrationBuilder.CreateTable(
                name: "StreamRoutingOutgoingStream",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    StreamId = table.Column<uint>(type: "INTEGER", nullable: false),
                    NumberOfChannels = table.Column<int>(type: "INTEGER", nullable: false),
                    SampleRate = table.Column<int>(type: "INTEGER", nullable: false),
                    PacketTimeMicroseconds = table.Column<int>(type: "INTEGER", nullable: false),
                    SessionVersion = table.Column<uint>(type: "INTEGER", nullable: false),
                    ChannelLabelsJson = table.Column<string>(type: "TEXT", maxLength: 2000, nullable: true),
                    Codec = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    StreamName = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    Enabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_StreamRoutingOutgoingStream", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "StreamRoutingDestinationAddress",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    StreamRoutingOutgoingStreamModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    IpAddress = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    Port = table.Column<int>(type: "INTEGER", nullable: false),
                    DestinationInterfaceAddress = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_StreamRoutingDestinationAddress", x => x.Id);
                    // Cascade: destination addresses go with their outgoing stream.
                    table.ForeignKey(
                        name: "FK_StreamRoutingDestinationAddress_StreamRoutingOutgoingStream_StreamRoutingOutgoingStreamModelId",
                        column: x => x.StreamRoutingOutgoingStreamModelId,
                        principalTable: "StreamRoutingOutgoingStream",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // No foreign keys at all, so incoming streams survive the removal of their
            // configuration.
            migrationBuilder.CreateTable(
                name: "StreamRoutingIncomingStream",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    StreamId = table.Column<uint>(type: "INTEGER", nullable: false),
                    SourceIpAddress = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    SourcePort = table.Column<int>(type: "INTEGER", nullable: false),
                    DestinationInterfaceAddress = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    TransportProtocol = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Codec = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    StreamName = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    NumberOfChannels = table.Column<int>(type: "INTEGER", nullable: false),
                    SampleRate = table.Column<int>(type: "INTEGER", nullable: false),
                    PacketTimeMicroseconds = table.Column<int>(type: "INTEGER", nullable: false),
                    ChannelLabelsJson = table.Column<string>(type: "TEXT", maxLength: 2000, nullable: true),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    Enabled = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_StreamRoutingIncomingStream", x => x.Id);
                });

            // SystemEventRetentionDays defaults to 90 for rows inserted without it. HiddenFeatures
            // is required, so a row with no hidden features must store a non-null value such as an
            // empty string.
            migrationBuilder.CreateTable(
                name: "SystemConfiguration",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    UseLdap = table.Column<bool>(type: "INTEGER", nullable: false),
                    HiddenFeatures = table.Column<string>(type: "TEXT", maxLength: 1000, nullable: false),
                    SystemEventRetentionDays = table.Column<int>(type: "INTEGER", nullable: false, defaultValue: 90)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SystemConfiguration", x => x.Id);
                });

            // AtherInstanceModelId defaults to 0, but it is also a cascading foreign key to
            // AtherInstance, whose automatically assigned ids start at 1. While foreign keys are
            // enforced, each insert must name an existing instance.
            migrationBuilder.CreateTable(
                name: "SystemEvent",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AtherInstanceModelId = table.Column<long>(type: "INTEGER", nullable: false, defaultValue: 0L),
                    BootId = table.Column<string>(type: "TEXT", maxLength: 64, nullable: false),
                    Sequence = table.Column<long>(type: "INTEGER", nullable: false),
                    Kind = table.Column<int>(type: "INTEGER", nullable: false),
                    Severity = table.Column<int>(type: "INTEGER", nullable: false),
                    Category = table.Column<int>(type: "INTEGER", nullable: false),
                    ConditionId = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true),
                    Title = table.Column<string>(type: "TEXT", maxLength: 500, nullable: false),
                    Detail = table.Column<string>(type: "TEXT", maxLength: 2000, nullable: true),
                    TimestampUnixMs = table.Column<long>(type: "INTEGER", nullable: false),
                    RaisedAtUnixMs = table.Column<long>(type: "INTEGER", nullable: false),
                    EntityType = table.Column<int>(type: "INTEGER", nullable: false),
                    SessionId = table.Column<long>(type: "INTEGER", nullable: false),
                    ReceivedAtUnixMs = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SystemEvent", x => x.Id);
                    // Cascade: an instance's event history is deleted with it.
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
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SessionId = table.Column<long>(type: "INTEGER", nullable: false),
                    StreamName = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    Frequency = table.Column<int>(type: "INTEGER", nullable: false),
                    Gain = table.Column<int>(type: "INTEGER", nullable: false),
                    SampleRate = table.Column<int>(type: "INTEGER", nullable: false),
                    Shape = table.Column<int>(type: "INTEGER", nullable: false),
                    AudioConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    Enabled = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // No foreign key on AudioConfigurationModelId, so tone channels are not
                    // removed with their configuration.
                    table.PrimaryKey("PK_ToneChannel", x => x.Id);
                });

            // FpsNum and FpsDen hold the frame rate as a fraction: 30000/1001 gives about 29.97
            // fps, and 25/1 gives 25. BitrateKbps 5000 means 5000 kilobits per second.
            migrationBuilder.CreateTable(
                name: "VideoFile",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    SessionId = table.Column<long>(type: "INTEGER", nullable: false),
                    StreamName = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    FileName = table.Column<string>(type: "TEXT", maxLength: 120, nullable: false),
                    Repeat = table.Column<bool>(type: "INTEGER", nullable: false),
                    AutoPlay = table.Column<bool>(type: "INTEGER", nullable: false),
                    SendCodec = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    Width = table.Column<int>(type: "INTEGER", nullable: false),
                    Height = table.Column<int>(type: "INTEGER", nullable: false),
                    FpsNum = table.Column<int>(type: "INTEGER", nullable: false),
                    FpsDen = table.Column<int>(type: "INTEGER", nullable: false),
                    Sampling = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    BitDepth = table.Column<int>(type: "INTEGER", nullable: false),
                    Colorimetry = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    BitrateKbps = table.Column<int>(type: "INTEGER", nullable: false),
                    Gop = table.Column<int>(type: "INTEGER", nullable: false),
                    PayloadType = table.Column<int>(type: "INTEGER", nullable: false),
                    Enabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    ProvisionedAt = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_VideoFile", x => x.Id);
                    // Cascade: video files go with their configuration, and their destinations
                    // follow.
                    table.ForeignKey(
                        name: "FK_VideoFile_AtherInstanceAudioNetworkConfiguration_AtherInstanceAudioNetworkConfigurationModelId",
                        column: x => x.AtherInstanceAudioNetworkConfigurationModelId,
                        principalTable: "AtherInstanceAudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Every transport column is required here, unlike the nullable ones in
            // PacketForwardingDestinationAddress, so rows must carry non-null TcpRole and
            // SrtSettingsJson even when unused.
            migrationBuilder.CreateTable(
                name: "VideoFileDestination",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    VideoFileModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    IpAddress = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    Port = table.Column<int>(type: "INTEGER", nullable: false),
                    InterfaceAddress = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    TransportProtocol = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    TcpRole = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    SrtSettingsJson = table.Column<string>(type: "TEXT", maxLength: 2000, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_VideoFileDestination", x => x.Id);
                    table.ForeignKey(
                        name: "FK_VideoFileDestination_VideoFile_VideoFileModelId",
                        column: x => x.VideoFileModelId,
                        principalTable: "VideoFile",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "VideoRecording",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    SessionId = table.Column<long>(type: "INTEGER", nullable: false),
                    RecordingName = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    Enabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    SourceKind = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    SourceSessionId = table.Column<long>(type: "INTEGER", nullable: false),
                    Container = table.Column<string>(type: "TEXT", maxLength: 10, nullable: false),
                    Codec = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    Width = table.Column<int>(type: "INTEGER", nullable: false),
                    Height = table.Column<int>(type: "INTEGER", nullable: false),
                    FpsNum = table.Column<int>(type: "INTEGER", nullable: false),
                    FpsDen = table.Column<int>(type: "INTEGER", nullable: false),
                    BitrateKbps = table.Column<int>(type: "INTEGER", nullable: false),
                    Gop = table.Column<int>(type: "INTEGER", nullable: false),
                    AutoStart = table.Column<bool>(type: "INTEGER", nullable: false),
                    SplitMinutes = table.Column<int>(type: "INTEGER", nullable: false),
                    SplitMegabytes = table.Column<int>(type: "INTEGER", nullable: false),
                    ProvisionedAt = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_VideoRecording", x => x.Id);
                    // Cascade: recordings go with their configuration. The frame rate uses the
                    // same numerator and denominator pair as VideoFile.
                    table.ForeignKey(
                        name: "FK_VideoRecording_AtherInstanceAudioNetworkConfiguration_AtherInstanceAudioNetworkConfigurationModelId",
                        column: x => x.AtherInstanceAudioNetworkConfigurationModelId,
                        principalTable: "AtherInstanceAudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "Webcam",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    SessionId = table.Column<long>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    DeviceId = table.Column<string>(type: "TEXT", maxLength: 512, nullable: false),
                    DeviceName = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    Width = table.Column<int>(type: "INTEGER", nullable: false),
                    Height = table.Column<int>(type: "INTEGER", nullable: false),
                    FpsNum = table.Column<int>(type: "INTEGER", nullable: false),
                    FpsDen = table.Column<int>(type: "INTEGER", nullable: false),
                    Enabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    ProvisionedAt = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Webcam", x => x.Id);
                    // Cascade: webcams go with their configuration. DeviceId is a string of up to
                    // 512 characters, not an int as in the audio device tables.
                    table.ForeignKey(
                        name: "FK_Webcam_AtherInstanceAudioNetworkConfiguration_AtherInstanceAudioNetworkConfigurationModelId",
                        column: x => x.AtherInstanceAudioNetworkConfigurationModelId,
                        principalTable: "AtherInstanceAudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "WebPanelRole",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false, defaultValue: 0L),
                    Name = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    IsAdmin = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelRole", x => x.Id);
                    // Cascade: roles are deleted with their configuration, and the role links
                    // below follow. The 0 default still needs a matching configuration row when
                    // foreign keys are enforced.
                    table.ForeignKey(
                        name: "FK_WebPanelRole_AtherInstanceAudioNetworkConfiguration_AtherInstanceAudioNetworkConfigurationModelId",
                        column: x => x.AtherInstanceAudioNetworkConfigurationModelId,
                        principalTable: "AtherInstanceAudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "WebPanelRolePartyLine",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    WebPanelRoleId = table.Column<long>(type: "INTEGER", nullable: false),
                    PartyLineModelId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelRolePartyLine", x => x.Id);
                    // Both links cascade: removing a party line or a role removes the grant that
                    // joins them.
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

            // AuthGeneration defaults to 0, and PasswordIsReset and ResetPending default to false.
            // PasswordHash and LastLoginAt are nullable, while ResetToken is capped at 19
            // characters.
            migrationBuilder.CreateTable(
                name: "WebPanelUser",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    UserId = table.Column<string>(type: "TEXT", maxLength: 64, nullable: false),
                    DisplayName = table.Column<string>(type: "TEXT", maxLength: 128, nullable: false),
                    AllowEmptyPassword = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreatedAt = table.Column<long>(type: "INTEGER", nullable: false),
                    AuthGeneration = table.Column<long>(type: "INTEGER", nullable: false, defaultValue: 0L),
                    LastLoginAt = table.Column<long>(type: "INTEGER", nullable: true),
                    PasswordHash = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    PasswordIsReset = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    ResetPending = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    ResetToken = table.Column<string>(type: "TEXT", maxLength: 19, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelUser", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "WebPanelUserRole",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    WebPanelUserId = table.Column<long>(type: "INTEGER", nullable: false),
                    WebPanelRoleId = table.Column<long>(type: "INTEGER", nullable: false),
                    IsForced = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelUserRole", x => x.Id);
                    // Both links cascade, so deleting a user or a role removes their assignment
                    // rows.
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

            // A unique index on a bool column allows at most two accounts, one with Staging true
            // and one with it false. A second account with the same Staging value fails on insert.
            migrationBuilder.CreateIndex(
                name: "IX_AcmeAccount_Staging",
                table: "AcmeAccount",
                column: "Staging",
                unique: true);

            // SQLite does not index foreign key columns on its own. Without an index like this
            // one, each delete in the parent table scans the child table for cascades and checks.
            migrationBuilder.CreateIndex(
                name: "IX_AtherInstance_AudioNetworkConfigurationModelId1",
                table: "AtherInstance",
                column: "AudioNetworkConfigurationModelId1");

            // Two instances cannot share one GrpcUri; inserting a duplicate fails.
            migrationBuilder.CreateIndex(
                name: "IX_AtherInstance_GrpcUri",
                table: "AtherInstance",
                column: "GrpcUri",
                unique: true);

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

            migrationBuilder.CreateIndex(
                name: "IX_AudioConfiguration_AtherInstanceModelId",
                table: "AudioConfiguration",
                column: "AtherInstanceModelId");

            // One row per configuration, session, entity type, channel and direction. Channel 0 of
            // session 5 may exist once for each direction, but a second identical row fails.
            migrationBuilder.CreateIndex(
                name: "IX_AudioEntity_AtherInstanceAudioNetworkConfigurationModelId_SessionId_EntityType_ChannelIndex_AudioDirection",
                table: "AudioEntity",
                columns: new[] { "AudioConfigurationModelId", "SessionId", "EntityType", "ChannelIndex", "AudioDirection" },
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
                name: "IX_AudioStreamChannelAssociation_InboundStreamModelId",
                table: "AudioStreamChannelAssociation",
                column: "InboundStreamModelId");

            migrationBuilder.CreateIndex(
                name: "IX_AudioStreamChannelAssociation_OutboundStreamModelId",
                table: "AudioStreamChannelAssociation",
                column: "OutboundStreamModelId");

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
                name: "IX_InboundStream_AudioConfigurationModelId",
                table: "InboundStream",
                column: "AudioConfigurationModelId");

            migrationBuilder.CreateIndex(
                name: "IX_InputDeviceAudioStream_AudioConfigurationModelId",
                table: "InputDeviceAudioStream",
                column: "AudioConfigurationModelId");

            // Unique, so each instance has at most one web panel row.
            migrationBuilder.CreateIndex(
                name: "IX_InstanceWebPanel_AtherInstanceModelId",
                table: "InstanceWebPanel",
                column: "AtherInstanceModelId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_OutboundStream_AudioConfigurationModelId",
                table: "OutboundStream",
                column: "AudioConfigurationModelId");

            migrationBuilder.CreateIndex(
                name: "IX_OutboundStream_InboundStreamModelId",
                table: "OutboundStream",
                column: "InboundStreamModelId");

            migrationBuilder.CreateIndex(
                name: "IX_OutboundStreamDestinationAddress_OutboundStreamModelId",
                table: "OutboundStreamDestinationAddress",
                column: "OutboundStreamModelId");

            migrationBuilder.CreateIndex(
                name: "IX_OutputDeviceAudio_AudioConfigurationModelId",
                table: "OutputDeviceAudio",
                column: "AudioConfigurationModelId");

            migrationBuilder.CreateIndex(
                name: "IX_PacketForwardingDestinationAddress_PacketForwardingStreamModelId",
                table: "PacketForwardingDestinationAddress",
                column: "PacketForwardingStreamModelId");

            migrationBuilder.CreateIndex(
                name: "IX_PanelConfiguration_InboundStreamModelId1",
                table: "PanelConfiguration",
                column: "InboundStreamModelId1");

            migrationBuilder.CreateIndex(
                name: "IX_PanelConfiguration_OutboundStreamModelId1",
                table: "PanelConfiguration",
                column: "OutboundStreamModelId1");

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

            // A category may be listed only once per party line; the same category under two lines
            // is accepted.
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
                name: "IX_RemoteChannelToOutputDeviceAudio_OutputDeviceAudioModelId",
                table: "RemoteChannelToOutputDeviceAudio",
                column: "OutputDeviceAudioModelId");

            migrationBuilder.CreateIndex(
                name: "IX_SipCallChannelAssociation_SourceEntityId",
                table: "SipCallChannelAssociation",
                column: "SourceEntityId");

            migrationBuilder.CreateIndex(
                name: "IX_StreamRoutingDestinationAddress_StreamRoutingOutgoingStreamModelId",
                table: "StreamRoutingDestinationAddress",
                column: "StreamRoutingOutgoingStreamModelId");

            // Not unique, so events with the same instance, boot and sequence are all accepted.
            // The index serves lookups in sequence order within one boot of one instance.
            migrationBuilder.CreateIndex(
                name: "IX_SystemEvent_AtherInstanceModelId_BootId_Sequence",
                table: "SystemEvent",
                columns: new[] { "AtherInstanceModelId", "BootId", "Sequence" });

            migrationBuilder.CreateIndex(
                name: "IX_SystemEvent_AtherInstanceModelId_TimestampUnixMs",
                table: "SystemEvent",
                columns: new[] { "AtherInstanceModelId", "TimestampUnixMs" });

            // A time range over all instances cannot use the composite index above, whose first
            // column is the instance id, so it needs its own index.
            migrationBuilder.CreateIndex(
                name: "IX_SystemEvent_TimestampUnixMs",
                table: "SystemEvent",
                column: "TimestampUnixMs");

            // A SessionId may appear only once per configuration among video files; VideoRecording
            // and Webcam below follow the same rule.
            migrationBuilder.CreateIndex(
                name: "IX_VideoFile_AtherInstanceAudioNetworkConfigurationModelId_SessionId",
                table: "VideoFile",
                columns: new[] { "AtherInstanceAudioNetworkConfigurationModelId", "SessionId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_VideoFileDestination_VideoFileModelId",
                table: "VideoFileDestination",
                column: "VideoFileModelId");

            migrationBuilder.CreateIndex(
                name: "IX_VideoRecording_AtherInstanceAudioNetworkConfigurationModelId_SessionId",
                table: "VideoRecording",
                columns: new[] { "AtherInstanceAudioNetworkConfigurationModelId", "SessionId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Webcam_AtherInstanceAudioNetworkConfigurationModelId_SessionId",
                table: "Webcam",
                columns: new[] { "AtherInstanceAudioNetworkConfigurationModelId", "SessionId" },
                unique: true);

            // Role names are unique within a configuration; the same name under two configurations
            // is accepted.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRole_AtherInstanceAudioNetworkConfigurationModelId_Name",
                table: "WebPanelRole",
                columns: new[] { "AtherInstanceAudioNetworkConfigurationModelId", "Name" },
                unique: true);

            // The unique index below starts with WebPanelRoleId, so lookups and cascades by
            // PartyLineModelId need this separate index.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRolePartyLine_PartyLineModelId",
                table: "WebPanelRolePartyLine",
                column: "PartyLineModelId");

            // A role can be granted a given party line only once; a duplicate grant fails on
            // insert.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelRolePartyLine_WebPanelRoleId_PartyLineModelId",
                table: "WebPanelRolePartyLine",
                columns: new[] { "WebPanelRoleId", "PartyLineModelId" },
                unique: true);

            // UserId is unique and, under BINARY collation, case-sensitive, so user1 and User1 can
            // both exist.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelUser_UserId",
                table: "WebPanelUser",
                column: "UserId",
                unique: true);

            // Serves lookups and cascades by role, which the unique index below cannot, because
            // its first column is WebPanelUserId.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelUserRole_WebPanelRoleId",
                table: "WebPanelUserRole",
                column: "WebPanelRoleId");

            // A user holds each role at most once.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelUserRole_WebPanelUserId_WebPanelRoleId",
                table: "WebPanelUserRole",
                columns: new[] { "WebPanelUserId", "WebPanelRoleId" },
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // This runs in the reverse of Up's dependency order: each table is dropped before the
            // tables its foreign keys point at, such as WebPanelUserRole before WebPanelUser and
            // WebPanelRole. Dropping Login also removes the seeded admin account.
            migrationBuilder.DropTable(
                name: "WebPanelUserRole");

            migrationBuilder.DropTable(
                name: "WebPanelUser");

            migrationBuilder.DropTable(
                name: "WebPanelRolePartyLine");

            migrationBuilder.DropTable(
                name: "WebPanelRole");

            migrationBuilder.DropTable(
                name: "Webcam");

            migrationBuilder.DropTable(
                name: "VideoRecording");

            migrationBuilder.DropTable(
                name: "VideoFileDestination");

            migrationBuilder.DropTable(
                name: "VideoFile");

            migrationBuilder.DropTable(
                name: "ToneChannel");

            migrationBuilder.DropTable(
                name: "SystemEvent");

            migrationBuilder.DropTable(
                name: "SystemConfiguration");

            migrationBuilder.DropTable(
                name: "StreamRoutingIncomingStream");

            migrationBuilder.DropTable(
                name: "StreamRoutingDestinationAddress");

            migrationBuilder.DropTable(
                name: "StreamRoutingOutgoingStream");

            migrationBuilder.DropTable(
                name: "StreamChannelMapping");

            migrationBuilder.DropTable(
                name: "SipCallChannelAssociation");

            migrationBuilder.DropTable(
                name: "SipAccount");

            migrationBuilder.DropTable(
                name: "RemoteChannelToOutputDeviceAudio");

            migrationBuilder.DropTable(
                name: "PublicKey");

            migrationBuilder.DropTable(
                name: "PartyLineChannelAssociation");

            migrationBuilder.DropTable(
                name: "PartyLineCategory");

            migrationBuilder.DropTable(
                name: "PartyLine");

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

            migrationBuilder.DropTable(
                name: "NmosEndpoint");

            migrationBuilder.DropTable(
                name: "MasterLicense");

            migrationBuilder.DropTable(
                name: "Login");

            migrationBuilder.DropTable(
                name: "LocalUserGroup");

            migrationBuilder.DropTable(
                name: "InstanceWebPanel");

            migrationBuilder.DropTable(
                name: "InputDeviceAudioStream");

            migrationBuilder.DropTable(
                name: "InboundChannelConfigurationModel");

            migrationBuilder.DropTable(
                name: "HttpAuthProfile");

            migrationBuilder.DropTable(
                name: "Domain");

            migrationBuilder.DropTable(
                name: "AutomationRule");

            migrationBuilder.DropTable(
                name: "AudioStreamChannelAssociation");

            migrationBuilder.DropTable(
                name: "OutboundStream");

            migrationBuilder.DropTable(
                name: "InboundStream");

            migrationBuilder.DropTable(
                name: "AudioRecordingSourceChannelAssociation");

            migrationBuilder.DropTable(
                name: "AudioRecording");

            migrationBuilder.DropTable(
                name: "AudioFile");

            migrationBuilder.DropTable(
                name: "AudioEntity");

            migrationBuilder.DropTable(
                name: "AudioConfiguration");

            migrationBuilder.DropTable(
                name: "AtherInstanceOutputAudioDevice");

            migrationBuilder.DropTable(
                name: "AtherInstanceNetworkInterface");

            migrationBuilder.DropTable(
                name: "AtherInstanceInputAudioDevice");

            // AtherInstance is dropped only after every table that cascades from it, and before
            // AudioNetworkConfiguration, which it references.
            migrationBuilder.DropTable(
                name: "AtherInstance");

            migrationBuilder.DropTable(
                name: "AudioNetworkConfiguration");

            migrationBuilder.DropTable(
                name: "AssignedLicense");

            migrationBuilder.DropTable(
                name: "AdminIdentity");

            migrationBuilder.DropTable(
                name: "ActiveDirectoryGroup");

            migrationBuilder.DropTable(
                name: "AcmeAccount");
        }
    }
}
