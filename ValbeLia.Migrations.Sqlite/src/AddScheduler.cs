/*
 * Adds scheduler storage to a SQLite database and can take it out again. Up creates fifteen
 * tables: participants and events at the root, and sites, groups, resources, feeds, party lines,
 * receives, cores and bindings hanging off them. It then builds lookup and uniqueness indexes and
 * gives every AtherInstance row a scheduler port range. Down drops the same fifteen tables, each
 * one before any table it points at, and then removes the two port columns. Both directions rely
 * on the AtherInstance, AtherInstanceAudioNetworkConfiguration and WebPanelRole tables already
 * existing, since foreign keys here point at them and Up alters AtherInstance.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    public partial class AddScheduler : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The inverse of Down: each table after the tables it points at, then each instance's
            // scheduler port range.
            migrationBuilder.CreateTable(
                name: "SchedulerParticipant",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    Abbreviation = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    IsLocal = table.Column<bool>(type: "INTEGER", nullable: false),
                    BaseUrl = table.Column<string>(type: "TEXT", maxLength: 300, nullable: true),
                    LastSeenAtUtcMs = table.Column<long>(type: "INTEGER", nullable: true),
                    AdminId = table.Column<string>(type: "TEXT", maxLength: 64, nullable: true),
                    CaFingerprint = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    // The participant table has no foreign keys, so it is created first; events,
                    // sites, invitations and feed publishers all reference its Id. The
                    // Sqlite:Autoincrement annotation makes Id an INTEGER PRIMARY KEY
                    // AUTOINCREMENT, so SQLite never hands out an id that a deleted row once had.
                    // maxLength values on TEXT columns are kept in the model only, because SQLite
                    // does not enforce a length on TEXT.
                    table.PrimaryKey("PK_SchedulerParticipant", x => x.Id);
                });

            // Events reference their originating participant, so this table must follow
            // SchedulerParticipant. StartUtcMs, EndUtcMs and the other time columns are 64-bit
            // integers named as UTC milliseconds. Status, RecurringUnit and HostCancelResolution
            // are stored as plain integers, so their meaning lives in the model, not the schema.
            // StreamCodec, StreamSampleRate and StreamPacketTimeMicroseconds are NOT NULL with no
            // default, so every insert must supply them.
            migrationBuilder.CreateTable(
                name: "SchedulerEvent",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    EventGuid = table.Column<string>(type: "TEXT", maxLength: 128, nullable: false),
                    Name = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    Description = table.Column<string>(type: "TEXT", maxLength: 1000, nullable: true),
                    OwnerName = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true),
                    Status = table.Column<int>(type: "INTEGER", nullable: false),
                    StartUtcMs = table.Column<long>(type: "INTEGER", nullable: false),
                    EndUtcMs = table.Column<long>(type: "INTEGER", nullable: false),
                    Timezone = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    Tags = table.Column<string>(type: "TEXT", maxLength: 1000, nullable: true),
                    IsOngoing = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsRecurring = table.Column<bool>(type: "INTEGER", nullable: false),
                    RecurringEvery = table.Column<int>(type: "INTEGER", nullable: true),
                    RecurringUnit = table.Column<int>(type: "INTEGER", nullable: true),
                    OriginSchedulerParticipantModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    IsRemoteOrigin = table.Column<bool>(type: "INTEGER", nullable: false),
                    MeshFrozenAtUtcMs = table.Column<long>(type: "INTEGER", nullable: true),
                    ScheduleVersion = table.Column<int>(type: "INTEGER", nullable: false),
                    HostCancelledAtUtcMs = table.Column<long>(type: "INTEGER", nullable: true),
                    HostCancelReason = table.Column<string>(type: "TEXT", maxLength: 1000, nullable: true),
                    HostCancelResolution = table.Column<int>(type: "INTEGER", nullable: true),
                    CreatedAtUtcMs = table.Column<long>(type: "INTEGER", nullable: false),
                    ReservedPortSlots = table.Column<int>(type: "INTEGER", nullable: false),
                    StreamCodec = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    StreamSampleRate = table.Column<int>(type: "INTEGER", nullable: false),
                    StreamPacketTimeMicroseconds = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Id is the target of the foreign keys from all eight event-child tables
                    // created below.
                    table.PrimaryKey("PK_SchedulerEvent", x => x.Id);
                    // Restrict means a participant cannot be deleted while any event still names
                    // it as origin; those events must be removed or repointed first.
                    table.ForeignKey(
                        name: "FK_SchedulerEvent_SchedulerParticipant_OriginSchedulerParticipantModelId",
                        column: x => x.OriginSchedulerParticipantModelId,
                        principalTable: "SchedulerParticipant",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // The change rows hold only the event id, an integer ChangeType, an optional user
            // name, a time and an optional note. Nothing ties them to participants, so they stay
            // valid whoever is later removed.
            migrationBuilder.CreateTable(
                name: "SchedulerEventChange",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SchedulerEventModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    ChangeType = table.Column<int>(type: "INTEGER", nullable: false),
                    UserName = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true),
                    AtUtcMs = table.Column<long>(type: "INTEGER", nullable: false),
                    Note = table.Column<string>(type: "TEXT", maxLength: 1000, nullable: true)
                },
                constraints: table =>
                {
                    // Rows are keyed by their own autoincrement Id, so many changes may share the
                    // same event and time.
                    table.PrimaryKey("PK_SchedulerEventChange", x => x.Id);
                    // Cascade removes an event's change rows together with the event, so deleting
                    // an event does not have to clear them first.
                    table.ForeignKey(
                        name: "FK_SchedulerEventChange_SchedulerEvent_SchedulerEventModelId",
                        column: x => x.SchedulerEventModelId,
                        principalTable: "SchedulerEvent",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // One row per participant per event, made unique by the index built further down. Its
            // status, acknowledgement and cancel-delivery columns are stored per invitation, so
            // each participant's progress can differ within one event. DeliveredScheduleVersion is
            // a NOT NULL integer alongside SchedulerEvent.ScheduleVersion.
            migrationBuilder.CreateTable(
                name: "SchedulerEventParticipant",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SchedulerEventModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    SchedulerParticipantModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    InviteStatus = table.Column<int>(type: "INTEGER", nullable: false),
                    RespondedAtUtcMs = table.Column<long>(type: "INTEGER", nullable: true),
                    Acknowledged = table.Column<bool>(type: "INTEGER", nullable: false),
                    AcknowledgedAtUtcMs = table.Column<long>(type: "INTEGER", nullable: true),
                    AcknowledgeDelivered = table.Column<bool>(type: "INTEGER", nullable: false),
                    RejectReason = table.Column<string>(type: "TEXT", maxLength: 256, nullable: true),
                    CanPublishNonPartyLineAudio = table.Column<bool>(type: "INTEGER", nullable: false),
                    CanInviteOthers = table.Column<bool>(type: "INTEGER", nullable: false),
                    LastError = table.Column<string>(type: "TEXT", maxLength: 1000, nullable: true),
                    CancelDeliveredAtUtcMs = table.Column<long>(type: "INTEGER", nullable: true),
                    DeliveredScheduleVersion = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // SchedulerEventCore points at this Id, which is why Down drops
                    // SchedulerEventCore before this table.
                    table.PrimaryKey("PK_SchedulerEventParticipant", x => x.Id);
                    // Deleting an event removes all of its participant rows.
                    table.ForeignKey(
                        name: "FK_SchedulerEventParticipant_SchedulerEvent_SchedulerEventModelId",
                        column: x => x.SchedulerEventModelId,
                        principalTable: "SchedulerEvent",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Restrict keeps a participant from being deleted while it is still invited to
                    // any event.
                    table.ForeignKey(
                        name: "FK_SchedulerEventParticipant_SchedulerParticipant_SchedulerParticipantModelId",
                        column: x => x.SchedulerParticipantModelId,
                        principalTable: "SchedulerParticipant",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Sites belong to a participant and may point at an AtherInstance and at one of its
            // audio network configurations. Both of those links are nullable, so a site can exist
            // unbound. The Opus and Stream columns keep per-site codec settings; only OpusFec and
            // the three Stream columns are required.
            migrationBuilder.CreateTable(
                name: "SchedulerSite",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SchedulerParticipantModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    Code = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    AtherInstanceModelId = table.Column<long>(type: "INTEGER", nullable: true),
                    AtherInstanceAudioNetworkConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: true),
                    Description = table.Column<string>(type: "TEXT", maxLength: 1000, nullable: true),
                    OpusBitrate = table.Column<int>(type: "INTEGER", nullable: true),
                    OpusFec = table.Column<bool>(type: "INTEGER", nullable: false),
                    OpusExpectedLossPercent = table.Column<int>(type: "INTEGER", nullable: true),
                    OpusComplexity = table.Column<int>(type: "INTEGER", nullable: true),
                    StreamCodec = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    StreamSampleRate = table.Column<int>(type: "INTEGER", nullable: false),
                    StreamPacketTimeMicroseconds = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Groups, site resources, feeds, cores and event-site rows all reference this
                    // Id.
                    table.PrimaryKey("PK_SchedulerSite", x => x.Id);
                    // SetNull clears the site's configuration reference when the configuration row
                    // is deleted, instead of blocking the delete. This works only because
                    // AtherInstanceAudioNetworkConfigurationModelId is nullable.
                    table.ForeignKey(
                        name: "FK_SchedulerSite_AtherInstanceAudioNetworkConfiguration_AtherInstanceAudioNetworkConfigurationModelId",
                        column: x => x.AtherInstanceAudioNetworkConfigurationModelId,
                        principalTable: "AtherInstanceAudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                    // Restrict, unlike the configuration key above, blocks deleting an
                    // AtherInstance while any site still points at it.
                    table.ForeignKey(
                        name: "FK_SchedulerSite_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Cascade means deleting a participant removes its sites. That delete is still
                    // blocked by the Restrict keys from cores, feeds and event-site rows that
                    // reference those sites.
                    table.ForeignKey(
                        name: "FK_SchedulerSite_SchedulerParticipant_SchedulerParticipantModelId",
                        column: x => x.SchedulerParticipantModelId,
                        principalTable: "SchedulerParticipant",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // A core row ties one event to one invitation and, optionally, to a site and an
            // instance. It has four foreign keys, so it is created after all four target tables.
            // PeerKey and PeerIndex are each unique within an event, as the indexes below enforce.
            // PortBase, PushState, LastPushedAtUtcMs and PushedScheduleVersion hold per-peer state
            // that is independent of the other cores of the same event.
            migrationBuilder.CreateTable(
                name: "SchedulerEventCore",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SchedulerEventModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    SchedulerEventParticipantModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    SchedulerSiteModelId = table.Column<long>(type: "INTEGER", nullable: true),
                    AtherInstanceModelId = table.Column<long>(type: "INTEGER", nullable: true),
                    PeerKey = table.Column<string>(type: "TEXT", maxLength: 128, nullable: false),
                    PeerIndex = table.Column<int>(type: "INTEGER", nullable: false),
                    DisplayName = table.Column<string>(type: "TEXT", maxLength: 300, nullable: false),
                    AudioIpAddress = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    PortBase = table.Column<int>(type: "INTEGER", nullable: false),
                    PushState = table.Column<int>(type: "INTEGER", nullable: false),
                    LastError = table.Column<string>(type: "TEXT", maxLength: 1000, nullable: true),
                    LastPushedAtUtcMs = table.Column<long>(type: "INTEGER", nullable: true),
                    PushedScheduleVersion = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // SchedulerEventResourceBinding references this Id with Cascade, so removing a
                    // core removes its bindings.
                    table.PrimaryKey("PK_SchedulerEventCore", x => x.Id);
                    // A core may omit its instance, since AtherInstanceModelId is nullable. When
                    // set, it keeps that instance from being deleted.
                    table.ForeignKey(
                        name: "FK_SchedulerEventCore_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Restrict blocks deleting an invitation while a core still refers to it.
                    table.ForeignKey(
                        name: "FK_SchedulerEventCore_SchedulerEventParticipant_SchedulerEventParticipantModelId",
                        column: x => x.SchedulerEventParticipantModelId,
                        principalTable: "SchedulerEventParticipant",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Deleting an event removes its cores, and through their Cascade key the
                    // cores' resource bindings.
                    table.ForeignKey(
                        name: "FK_SchedulerEventCore_SchedulerEvent_SchedulerEventModelId",
                        column: x => x.SchedulerEventModelId,
                        principalTable: "SchedulerEvent",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // SchedulerSiteModelId is nullable, so a core need not name a site. When it
                    // does, the site cannot be deleted until the core is gone or repointed.
                    table.ForeignKey(
                        name: "FK_SchedulerEventCore_SchedulerSite_SchedulerSiteModelId",
                        column: x => x.SchedulerSiteModelId,
                        principalTable: "SchedulerSite",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Groups hang off a single site and carry an OrderIndex for their position. Prefix is
            // limited to 7 characters in the model only; SQLite itself does not enforce it.
            migrationBuilder.CreateTable(
                name: "SchedulerGroup",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SchedulerSiteModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    Description = table.Column<string>(type: "TEXT", maxLength: 1000, nullable: true),
                    Prefix = table.Column<string>(type: "TEXT", maxLength: 7, nullable: true),
                    OrderIndex = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Feeds, receives and group-resource rows reference this Id.
                    table.PrimaryKey("PK_SchedulerGroup", x => x.Id);
                    // Deleting a site removes its groups. Groups that feeds or receives still
                    // reference stay protected by those tables' Restrict keys.
                    table.ForeignKey(
                        name: "FK_SchedulerGroup_SchedulerSite_SchedulerSiteModelId",
                        column: x => x.SchedulerSiteModelId,
                        principalTable: "SchedulerSite",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // A site resource is identified within its site by the combination of EntityType,
            // SessionId and ChannelIndex, which the unique index below enforces. For example, a
            // site may hold channels 0 and 1 of the same session, but not two rows for channel 1.
            migrationBuilder.CreateTable(
                name: "SchedulerSiteResource",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SchedulerSiteModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    EntityType = table.Column<int>(type: "INTEGER", nullable: false),
                    SessionId = table.Column<long>(type: "INTEGER", nullable: false),
                    ChannelIndex = table.Column<int>(type: "INTEGER", nullable: false),
                    Label = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false)
                },
                constraints: table =>
                {
                    // Feeds, receives, resource bindings and group-resource rows all reference
                    // this Id, so this table is created before them and dropped after them in
                    // Down.
                    table.PrimaryKey("PK_SchedulerSiteResource", x => x.Id);
                    // Deleting a site removes its resources unless another table's Restrict key
                    // still holds them.
                    table.ForeignKey(
                        name: "FK_SchedulerSiteResource_SchedulerSite_SchedulerSiteModelId",
                        column: x => x.SchedulerSiteModelId,
                        principalTable: "SchedulerSite",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // A feed belongs to an event and names a publishing participant. It can also name a
            // site, a group and a site resource, all three nullable. FeedKey is unique within an
            // event. PartyLineKey is a plain string with no foreign key to
            // SchedulerEventPartyLine, so matching a feed to a party line happens by value in the
            // application. PortSlot is nullable here but required on party lines.
            migrationBuilder.CreateTable(
                name: "SchedulerEventFeed",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SchedulerEventModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    FeedKey = table.Column<string>(type: "TEXT", maxLength: 128, nullable: false),
                    PublisherSchedulerParticipantModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    Label = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    PartyLineKey = table.Column<string>(type: "TEXT", maxLength: 128, nullable: true),
                    OrderIndex = table.Column<int>(type: "INTEGER", nullable: false),
                    PortSlot = table.Column<int>(type: "INTEGER", nullable: true),
                    SchedulerSiteModelId = table.Column<long>(type: "INTEGER", nullable: true),
                    SchedulerGroupModelId = table.Column<long>(type: "INTEGER", nullable: true),
                    SchedulerSiteResourceModelId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    // Feeds are identified to other tables by (SchedulerEventModelId, FeedKey)
                    // text values rather than by this Id; SchedulerEventReceive carries a FeedKey
                    // of its own.
                    table.PrimaryKey("PK_SchedulerEventFeed", x => x.Id);
                    // Deleting an event removes its feeds.
                    table.ForeignKey(
                        name: "FK_SchedulerEventFeed_SchedulerEvent_SchedulerEventModelId",
                        column: x => x.SchedulerEventModelId,
                        principalTable: "SchedulerEvent",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // A group referenced by a feed cannot be deleted until the feed releases it.
                    table.ForeignKey(
                        name: "FK_SchedulerEventFeed_SchedulerGroup_SchedulerGroupModelId",
                        column: x => x.SchedulerGroupModelId,
                        principalTable: "SchedulerGroup",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // The publisher is a required reference, and Restrict keeps that participant
                    // from being deleted while it publishes any feed.
                    table.ForeignKey(
                        name: "FK_SchedulerEventFeed_SchedulerParticipant_PublisherSchedulerParticipantModelId",
                        column: x => x.PublisherSchedulerParticipantModelId,
                        principalTable: "SchedulerParticipant",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // A site resource used as a feed source is protected from deletion by this
                    // key.
                    table.ForeignKey(
                        name: "FK_SchedulerEventFeed_SchedulerSiteResource_SchedulerSiteResourceModelId",
                        column: x => x.SchedulerSiteResourceModelId,
                        principalTable: "SchedulerSiteResource",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // A site used by a feed is protected as well. Together with the keys above, a
                    // feed's optional site, group and resource references all block deletion
                    // rather than being cleared.
                    table.ForeignKey(
                        name: "FK_SchedulerEventFeed_SchedulerSite_SchedulerSiteModelId",
                        column: x => x.SchedulerSiteModelId,
                        principalTable: "SchedulerSite",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Party lines are keyed per event by PartyLineKey, which the unique index below
            // enforces. PortSlot is required here, Hidden controls the line's visibility flag, and
            // SourceFeedKey is an optional string that is matched by value, not by foreign key, to
            // SchedulerEventFeed.FeedKey.
            migrationBuilder.CreateTable(
                name: "SchedulerEventPartyLine",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SchedulerEventModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    PartyLineKey = table.Column<string>(type: "TEXT", maxLength: 128, nullable: false),
                    Label = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    Page = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true),
                    OrderIndex = table.Column<int>(type: "INTEGER", nullable: false),
                    PortSlot = table.Column<int>(type: "INTEGER", nullable: false),
                    Hidden = table.Column<bool>(type: "INTEGER", nullable: false),
                    SourceFeedKey = table.Column<string>(type: "TEXT", maxLength: 128, nullable: true)
                },
                constraints: table =>
                {
                    // Only the event references a party line row; role, binding and feed rows
                    // refer to it by PartyLineKey text.
                    table.PrimaryKey("PK_SchedulerEventPartyLine", x => x.Id);
                    // Deleting an event removes its party lines.
                    table.ForeignKey(
                        name: "FK_SchedulerEventPartyLine_SchedulerEvent_SchedulerEventModelId",
                        column: x => x.SchedulerEventModelId,
                        principalTable: "SchedulerEvent",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each row grants one WebPanelRole on one party line of one event, identified by the
            // event id and the PartyLineKey string. The triple is unique, so granting the same
            // role twice on the same line is rejected.
            migrationBuilder.CreateTable(
                name: "SchedulerEventPartyLineRole",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SchedulerEventModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    PartyLineKey = table.Column<string>(type: "TEXT", maxLength: 128, nullable: false),
                    WebPanelRoleModelId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Only the unique triple index below keeps grants distinct; Id is just the row
                    // key.
                    table.PrimaryKey("PK_SchedulerEventPartyLineRole", x => x.Id);
                    // Deleting an event removes its role grants.
                    table.ForeignKey(
                        name: "FK_SchedulerEventPartyLineRole_SchedulerEvent_SchedulerEventModelId",
                        column: x => x.SchedulerEventModelId,
                        principalTable: "SchedulerEvent",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Cascade here means deleting a web panel role silently removes its grants
                    // across all events, in contrast to the Restrict keys used toward
                    // AtherInstance.
                    table.ForeignKey(
                        name: "FK_SchedulerEventPartyLineRole_WebPanelRole_WebPanelRoleModelId",
                        column: x => x.WebPanelRoleModelId,
                        principalTable: "WebPanelRole",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // A receive row routes a feed, named by FeedKey within the event, to one site resource
            // in one group. Both references are required, unlike on SchedulerEventFeed. The unique
            // index allows a feed to reach many resources, but each resource only once per feed.
            migrationBuilder.CreateTable(
                name: "SchedulerEventReceive",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SchedulerEventModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    FeedKey = table.Column<string>(type: "TEXT", maxLength: 128, nullable: false),
                    SchedulerGroupModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    SchedulerSiteResourceModelId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // No other table references receive rows.
                    table.PrimaryKey("PK_SchedulerEventReceive", x => x.Id);
                    // Deleting an event removes its receives.
                    table.ForeignKey(
                        name: "FK_SchedulerEventReceive_SchedulerEvent_SchedulerEventModelId",
                        column: x => x.SchedulerEventModelId,
                        principalTable: "SchedulerEvent",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // A group that still has receives cannot be deleted.
                    table.ForeignKey(
                        name: "FK_SchedulerEventReceive_SchedulerGroup_SchedulerGroupModelId",
                        column: x => x.SchedulerGroupModelId,
                        principalTable: "SchedulerGroup",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // A site resource that is still a receive target cannot be deleted.
                    table.ForeignKey(
                        name: "FK_SchedulerEventReceive_SchedulerSiteResource_SchedulerSiteResourceModelId",
                        column: x => x.SchedulerSiteResourceModelId,
                        principalTable: "SchedulerSiteResource",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // A binding attaches a site resource to a party line for one core, with separate
            // Inbound and Outbound flags. ExclusionKeys is a required string of up to 1024
            // characters, so an empty value must be stored as an empty string, not NULL. It
            // references SchedulerEventCore, which is why it is created after that table.
            migrationBuilder.CreateTable(
                name: "SchedulerEventResourceBinding",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SchedulerEventCoreModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    SchedulerSiteResourceModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    PartyLineKey = table.Column<string>(type: "TEXT", maxLength: 128, nullable: false),
                    Inbound = table.Column<bool>(type: "INTEGER", nullable: false),
                    Outbound = table.Column<bool>(type: "INTEGER", nullable: false),
                    ExclusionKeys = table.Column<string>(type: "TEXT", maxLength: 1024, nullable: false)
                },
                constraints: table =>
                {
                    // This table is a leaf: nothing points at it, so Down may drop it in any
                    // position before SchedulerEventCore and SchedulerSiteResource.
                    table.PrimaryKey("PK_SchedulerEventResourceBinding", x => x.Id);
                    // Bindings go away with their core, and so, through the core's own Cascade
                    // key, with their event.
                    table.ForeignKey(
                        name: "FK_SchedulerEventResourceBinding_SchedulerEventCore_SchedulerEventCoreModelId",
                        column: x => x.SchedulerEventCoreModelId,
                        principalTable: "SchedulerEventCore",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // A resource still bound to any core cannot be deleted.
                    table.ForeignKey(
                        name: "FK_SchedulerEventResourceBinding_SchedulerSiteResource_SchedulerSiteResourceModelId",
                        column: x => x.SchedulerSiteResourceModelId,
                        principalTable: "SchedulerSiteResource",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // A pure link table between events and sites. The unique pair index stops a site from
            // being linked to the same event twice.
            migrationBuilder.CreateTable(
                name: "SchedulerEventSite",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SchedulerEventModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    SchedulerSiteModelId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The surrogate Id exists alongside the unique pair index, so the pair is not
                    // the primary key.
                    table.PrimaryKey("PK_SchedulerEventSite", x => x.Id);
                    // Deleting an event unlinks all of its sites.
                    table.ForeignKey(
                        name: "FK_SchedulerEventSite_SchedulerEvent_SchedulerEventModelId",
                        column: x => x.SchedulerEventModelId,
                        principalTable: "SchedulerEvent",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // A site that is still linked to any event cannot be deleted, which also
                    // blocks the participant Cascade from reaching it.
                    table.ForeignKey(
                        name: "FK_SchedulerEventSite_SchedulerSite_SchedulerSiteModelId",
                        column: x => x.SchedulerSiteModelId,
                        principalTable: "SchedulerSite",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Places site resources into groups, with OrderIndex giving each resource's position
            // within its group. The unique pair index lets a resource appear in several groups,
            // but at most once in each.
            migrationBuilder.CreateTable(
                name: "SchedulerGroupResource",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SchedulerGroupModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    SchedulerSiteResourceModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    OrderIndex = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Nothing references this table, so it can be dropped before both
                    // SchedulerGroup and SchedulerSiteResource.
                    table.PrimaryKey("PK_SchedulerGroupResource", x => x.Id);
                    // Deleting a group removes its memberships.
                    table.ForeignKey(
                        name: "FK_SchedulerGroupResource_SchedulerGroup_SchedulerGroupModelId",
                        column: x => x.SchedulerGroupModelId,
                        principalTable: "SchedulerGroup",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // A resource that is still a member of any group cannot be deleted.
                    table.ForeignKey(
                        name: "FK_SchedulerGroupResource_SchedulerSiteResource_SchedulerSiteResourceModelId",
                        column: x => x.SchedulerSiteResourceModelId,
                        principalTable: "SchedulerSiteResource",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Unique: no two events may share an EventGuid, so an event can be found by that
            // string alone. Because the column is NOT NULL, SQLite's rule that NULLs never collide
            // does not come into play.
            migrationBuilder.CreateIndex(
                name: "IX_SchedulerEvent_EventGuid",
                table: "SchedulerEvent",
                column: "EventGuid",
                unique: true);

            // Serves the origin foreign key, so checking or following a participant's originated
            // events does not scan every event.
            migrationBuilder.CreateIndex(
                name: "IX_SchedulerEvent_OriginSchedulerParticipantModelId",
                table: "SchedulerEvent",
                column: "OriginSchedulerParticipantModelId");

            // Composite index led by StartUtcMs. Range filters on start time, optionally narrowed
            // by end time, can use it, but a filter on EndUtcMs alone cannot use its order.
            migrationBuilder.CreateIndex(
                name: "IX_SchedulerEvent_StartUtcMs_EndUtcMs",
                table: "SchedulerEvent",
                columns: new[] { "StartUtcMs", "EndUtcMs" });

            migrationBuilder.CreateIndex(
                name: "IX_SchedulerEventChange_SchedulerEventModelId",
                table: "SchedulerEventChange",
                column: "SchedulerEventModelId");

            migrationBuilder.CreateIndex(
                name: "IX_SchedulerEventCore_AtherInstanceModelId",
                table: "SchedulerEventCore",
                column: "AtherInstanceModelId");

            // Unique per event: for example, event 7 may hold cores with PeerIndex 0 and 1, and a
            // second core with event 7 and index 1 is rejected, while event 8 may reuse index 1.
            // This index also covers lookups by SchedulerEventModelId, which is why no
            // single-column index on that key is created.
            migrationBuilder.CreateIndex(
                name: "IX_SchedulerEventCore_SchedulerEventModelId_PeerIndex",
                table: "SchedulerEventCore",
                columns: new[] { "SchedulerEventModelId", "PeerIndex" },
                unique: true);

            // The same per-event uniqueness applies to PeerKey, so within one event a core is
            // found by either its index or its key.
            migrationBuilder.CreateIndex(
                name: "IX_SchedulerEventCore_SchedulerEventModelId_PeerKey",
                table: "SchedulerEventCore",
                columns: new[] { "SchedulerEventModelId", "PeerKey" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_SchedulerEventCore_SchedulerEventParticipantModelId",
                table: "SchedulerEventCore",
                column: "SchedulerEventParticipantModelId");

            migrationBuilder.CreateIndex(
                name: "IX_SchedulerEventCore_SchedulerSiteModelId",
                table: "SchedulerEventCore",
                column: "SchedulerSiteModelId");

            migrationBuilder.CreateIndex(
                name: "IX_SchedulerEventFeed_PublisherSchedulerParticipantModelId",
                table: "SchedulerEventFeed",
                column: "PublisherSchedulerParticipantModelId");

            // FeedKey is unique within an event, which makes (event, FeedKey) a usable identity
            // for SchedulerEventReceive and SchedulerEventPartyLine.SourceFeedKey to match
            // against.
            migrationBuilder.CreateIndex(
                name: "IX_SchedulerEventFeed_SchedulerEventModelId_FeedKey",
                table: "SchedulerEventFeed",
                columns: new[] { "SchedulerEventModelId", "FeedKey" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_SchedulerEventFeed_SchedulerGroupModelId",
                table: "SchedulerEventFeed",
                column: "SchedulerGroupModelId");

            migrationBuilder.CreateIndex(
                name: "IX_SchedulerEventFeed_SchedulerSiteModelId",
                table: "SchedulerEventFeed",
                column: "SchedulerSiteModelId");

            migrationBuilder.CreateIndex(
                name: "IX_SchedulerEventFeed_SchedulerSiteResourceModelId",
                table: "SchedulerEventFeed",
                column: "SchedulerSiteResourceModelId");

            // Enforces one invitation per participant per event. Its leading column also serves
            // the event foreign key, while the next index serves lookups from the participant
            // side.
            migrationBuilder.CreateIndex(
                name: "IX_SchedulerEventParticipant_SchedulerEventModelId_SchedulerParticipantModelId",
                table: "SchedulerEventParticipant",
                columns: new[] { "SchedulerEventModelId", "SchedulerParticipantModelId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_SchedulerEventParticipant_SchedulerParticipantModelId",
                table: "SchedulerEventParticipant",
                column: "SchedulerParticipantModelId");

            // PartyLineKey is unique within an event, so feeds, role grants and bindings that
            // carry the same key string resolve to a single party line.
            migrationBuilder.CreateIndex(
                name: "IX_SchedulerEventPartyLine_SchedulerEventModelId_PartyLineKey",
                table: "SchedulerEventPartyLine",
                columns: new[] { "SchedulerEventModelId", "PartyLineKey" },
                unique: true);

            // Unique triple: for example, role 3 may be granted on lines "a" and "b" of event 7,
            // but a second grant of role 3 on line "a" of event 7 fails.
            migrationBuilder.CreateIndex(
                name: "IX_SchedulerEventPartyLineRole_SchedulerEventModelId_PartyLineKey_WebPanelRoleModelId",
                table: "SchedulerEventPartyLineRole",
                columns: new[] { "SchedulerEventModelId", "PartyLineKey", "WebPanelRoleModelId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_SchedulerEventPartyLineRole_WebPanelRoleModelId",
                table: "SchedulerEventPartyLineRole",
                column: "WebPanelRoleModelId");

            // A feed may route to many resources, but only once to each resource within an event.
            // The group is not part of the key, so the same feed and resource cannot appear twice
            // even under different groups.
            migrationBuilder.CreateIndex(
                name: "IX_SchedulerEventReceive_SchedulerEventModelId_FeedKey_SchedulerSiteResourceModelId",
                table: "SchedulerEventReceive",
                columns: new[] { "SchedulerEventModelId", "FeedKey", "SchedulerSiteResourceModelId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_SchedulerEventReceive_SchedulerGroupModelId",
                table: "SchedulerEventReceive",
                column: "SchedulerGroupModelId");

            migrationBuilder.CreateIndex(
                name: "IX_SchedulerEventReceive_SchedulerSiteResourceModelId",
                table: "SchedulerEventReceive",
                column: "SchedulerSiteResourceModelId");

            // Within one core, a resource may be bound to several party lines but only once per
            // line.
            migrationBuilder.CreateIndex(
                name: "IX_SchedulerEventResourceBinding_SchedulerEventCoreModelId_PartyLineKey_SchedulerSiteResourceModelId",
                table: "SchedulerEventResourceBinding",
                columns: new[] { "SchedulerEventCoreModelId", "PartyLineKey", "SchedulerSiteResourceModelId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_SchedulerEventResourceBinding_SchedulerSiteResourceModelId",
                table: "SchedulerEventResourceBinding",
                column: "SchedulerSiteResourceModelId");

            // Leading with the event column, this index also serves the event foreign key, so only
            // the site side gets its own index below.
            migrationBuilder.CreateIndex(
                name: "IX_SchedulerEventSite_SchedulerEventModelId_SchedulerSiteModelId",
                table: "SchedulerEventSite",
                columns: new[] { "SchedulerEventModelId", "SchedulerSiteModelId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_SchedulerEventSite_SchedulerSiteModelId",
                table: "SchedulerEventSite",
                column: "SchedulerSiteModelId");

            migrationBuilder.CreateIndex(
                name: "IX_SchedulerGroup_SchedulerSiteModelId",
                table: "SchedulerGroup",
                column: "SchedulerSiteModelId");

            // Each resource may belong to a given group only once. The leading group column also
            // covers the group foreign key.
            migrationBuilder.CreateIndex(
                name: "IX_SchedulerGroupResource_SchedulerGroupModelId_SchedulerSiteResourceModelId",
                table: "SchedulerGroupResource",
                columns: new[] { "SchedulerGroupModelId", "SchedulerSiteResourceModelId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_SchedulerGroupResource_SchedulerSiteResourceModelId",
                table: "SchedulerGroupResource",
                column: "SchedulerSiteResourceModelId");

            // Indexes the IsLocal flag so rows with a given value, such as the local participant,
            // can be found without a full scan.
            migrationBuilder.CreateIndex(
                name: "IX_SchedulerParticipant_IsLocal",
                table: "SchedulerParticipant",
                column: "IsLocal");

            // The indexes on SchedulerSite's three foreign key columns speed up the Cascade,
            // SetNull and Restrict checks that run when the referenced rows are deleted.
            migrationBuilder.CreateIndex(
                name: "IX_SchedulerSite_AtherInstanceAudioNetworkConfigurationModelId",
                table: "SchedulerSite",
                column: "AtherInstanceAudioNetworkConfigurationModelId");

            migrationBuilder.CreateIndex(
                name: "IX_SchedulerSite_AtherInstanceModelId",
                table: "SchedulerSite",
                column: "AtherInstanceModelId");

            migrationBuilder.CreateIndex(
                name: "IX_SchedulerSite_SchedulerParticipantModelId",
                table: "SchedulerSite",
                column: "SchedulerParticipantModelId");

            // Unique four-column key for a resource inside a site. The leading
            // SchedulerSiteModelId also serves the site foreign key, so that column needs no
            // separate index.
            migrationBuilder.CreateIndex(
                name: "IX_SchedulerSiteResource_SchedulerSiteModelId_EntityType_SessionId_ChannelIndex",
                table: "SchedulerSiteResource",
                columns: new[] { "SchedulerSiteModelId", "EntityType", "SessionId", "ChannelIndex" },
                unique: true);

            // The new column is NOT NULL, so SQLite needs a default to fill the AtherInstance rows
            // that already exist; each of them reads 43999 here. Rows written later get whatever
            // value the application supplies.
            migrationBuilder.AddColumn<int>(
                name: "SchedulerPortRangeEnd",
                table: "AtherInstance",
                type: "INTEGER",
                nullable: false,
                defaultValue: 43999);

            // Existing instances get 42000 as the start. Together with the end column, the default
            // range covers 2000 integers counting both ends. Up adds the end before the start, and
            // nothing in this migration checks that the start stays at or below the end.
            migrationBuilder.AddColumn<int>(
                name: "SchedulerPortRangeStart",
                table: "AtherInstance",
                type: "INTEGER",
                nullable: false,
                defaultValue: 42000);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Tables are dropped in dependency order: every table goes before any table it
            // references, so no foreign key is left pointing at a missing table. In SQLite,
            // dropping a table also drops its indexes, which is why Down has no DropIndex calls.
            // All scheduler data is lost; running Up again recreates only empty tables.
            migrationBuilder.DropTable(
                name: "SchedulerEventChange");

            migrationBuilder.DropTable(
                name: "SchedulerEventFeed");

            migrationBuilder.DropTable(
                name: "SchedulerEventPartyLine");

            migrationBuilder.DropTable(
                name: "SchedulerEventPartyLineRole");

            migrationBuilder.DropTable(
                name: "SchedulerEventReceive");

            migrationBuilder.DropTable(
                name: "SchedulerEventResourceBinding");

            migrationBuilder.DropTable(
                name: "SchedulerEventSite");

            migrationBuilder.DropTable(
                name: "SchedulerGroupResource");

            // SchedulerEventCore can go only after SchedulerEventResourceBinding, the one table
            // that references it, has been dropped.
            migrationBuilder.DropTable(
                name: "SchedulerEventCore");

            // Groups come after feeds, receives and group-resource rows, the three tables that
            // point at them.
            migrationBuilder.DropTable(
                name: "SchedulerGroup");

            // Site resources are dropped only after all four of their referencing tables are gone.
            migrationBuilder.DropTable(
                name: "SchedulerSiteResource");

            // Invitations follow SchedulerEventCore, the only table that referenced them.
            migrationBuilder.DropTable(
                name: "SchedulerEventParticipant");

            // Sites outlive cores, groups, resources, feeds and event-site rows, all of which
            // referenced them.
            migrationBuilder.DropTable(
                name: "SchedulerSite");

            // Events are dropped once all eight event-child tables are gone.
            migrationBuilder.DropTable(
                name: "SchedulerEvent");

            // Participants have no outgoing keys and are referenced by events, invitations, sites
            // and feeds, so they are dropped last among the tables.
            migrationBuilder.DropTable(
                name: "SchedulerParticipant");

            // Dropping the port columns discards any ranges set after Up. Running Up again brings
            // back the 42000 and 43999 defaults, not the earlier values.
            migrationBuilder.DropColumn(
                name: "SchedulerPortRangeEnd",
                table: "AtherInstance");

            // Columns are dropped in the same end-then-start order in which Up added them; neither
            // depends on the other, so the order has no effect.
            migrationBuilder.DropColumn(
                name: "SchedulerPortRangeStart",
                table: "AtherInstance");
        }
    }
}
