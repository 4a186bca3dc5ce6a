using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    /// <summary>
    /// Brings the schema to the model where no earlier migration does: the instance and stream
    /// columns that the ReworkingSystem rebuild drops, the panel talk/listen settings, and the
    /// columns whose type or nullability the model changed since they were added.
    /// </summary>
    [DbContext(typeof(AppDbContext))]
    [Migration("20261208000000_SyncSchemaWithModel")]
    public partial class SyncSchemaWithModel : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The four uint session and channel-count columns are removed outright. Down adds them
            // back filled with 0, so their values do not survive a round trip.
            migrationBuilder.DropColumn(
                name: "ListenChannelCount",
                table: "PanelConfiguration");

            migrationBuilder.DropColumn(
                name: "ListenSessionId",
                table: "PanelConfiguration");

            migrationBuilder.DropColumn(
                name: "TalkChannelCount",
                table: "PanelConfiguration");

            migrationBuilder.DropColumn(
                name: "TalkSessionId",
                table: "PanelConfiguration");

            // Both AudioEntity foreign keys are dropped here and added back at the end of Up
            // without onDelete, which gives NoAction instead of the former cascade. Where foreign
            // keys are enforced, deleting an AudioEntity that an association still names is then
            // refused rather than removing the association.
            migrationBuilder.DropForeignKey(
                name: "FK_AudioStreamChannelAssociation_AudioEntity_DestinationEntityId",
                table: "AudioStreamChannelAssociation");

            migrationBuilder.DropForeignKey(
                name: "FK_AudioStreamChannelAssociation_AudioEntity_SourceEntityId",
                table: "AudioStreamChannelAssociation");

            // This key sits on InboundStreamModelId and must go, along with its index, before that
            // column can be dropped.
            migrationBuilder.DropForeignKey(
                name: "FK_AudioStreamChannelAssociation_InboundStream_InboundStreamModelId",
                table: "AudioStreamChannelAssociation");

            migrationBuilder.DropIndex(
                name: "IX_AudioStreamChannelAssociation_InboundStreamModelId",
                table: "AudioStreamChannelAssociation");

            // Associations lose their inbound stream link here. Down re-adds the column as
            // nullable, so every row comes back with null and the link is not restored.
            migrationBuilder.DropColumn(
                name: "InboundStreamModelId",
                table: "AudioStreamChannelAssociation");

            // Existing panel configurations get 0 for the new talk and listen numbers, an empty
            // codec and Enabled false.
            migrationBuilder.AddColumn<int>(
                name: "TalkSampleRate",
                table: "PanelConfiguration",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "TalkPort",
                table: "PanelConfiguration",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "TalkPacketTimeMicroseconds",
                table: "PanelConfiguration",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "ListenSampleRate",
                table: "PanelConfiguration",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            // SecurityJson becomes required on all three video tables, with the empty string as
            // the default. The empty string is not a JSON document and does not parse as one.
            migrationBuilder.AlterColumn<string>(
                name: "SecurityJson",
                table: "VideoOutboundDestination",
                type: "TEXT",
                maxLength: 4000,
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldMaxLength: 4000,
                oldNullable: true);

            migrationBuilder.AlterColumn<string>(
                name: "SecurityJson",
                table: "VideoInboundStream",
                type: "TEXT",
                maxLength: 4000,
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldMaxLength: 4000,
                oldNullable: true);

            migrationBuilder.AlterColumn<string>(
                name: "SecurityJson",
                table: "VideoFileDestination",
                type: "TEXT",
                maxLength: 4000,
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldMaxLength: 4000,
                oldNullable: true);

            // Existing party lines get DateTimeOffset.MinValue at offset zero as their creation
            // time. They therefore sort before every party line created afterwards and cannot be
            // told apart from one another by this column.
            migrationBuilder.AddColumn<DateTimeOffset>(
                name: "CreatedAt",
                table: "PartyLine",
                type: "TEXT",
                nullable: false,
                defaultValue: new DateTimeOffset(new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), new TimeSpan(0, 0, 0, 0, 0)));

            // Enabled defaults to false here and on OutputDeviceAudio, OutboundStream,
            // InputDeviceAudioStream and InboundStream, so every existing row of those tables
            // comes out of this migration disabled.
            migrationBuilder.AddColumn<bool>(
                name: "Enabled",
                table: "PanelConfiguration",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<string>(
                name: "ListenCodec",
                table: "PanelConfiguration",
                type: "TEXT",
                maxLength: 100,
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<int>(
                name: "ListenPacketTimeMicroseconds",
                table: "PanelConfiguration",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "ListenPort",
                table: "PanelConfiguration",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<string>(
                name: "TalkCodec",
                table: "PanelConfiguration",
                type: "TEXT",
                maxLength: 100,
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<bool>(
                name: "Enabled",
                table: "OutputDeviceAudio",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<long>(
                name: "ProvisionedAt",
                table: "OutputDeviceAudio",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0L);

            migrationBuilder.AddColumn<string>(
                name: "StreamName",
                table: "OutputDeviceAudio",
                type: "TEXT",
                maxLength: 100,
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<bool>(
                name: "Enabled",
                table: "OutboundStream",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<long>(
                name: "ProvisionedAt",
                table: "OutboundStream",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0L);

            migrationBuilder.AddColumn<bool>(
                name: "Enabled",
                table: "InputDeviceAudioStream",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<long>(
                name: "ProvisionedAt",
                table: "InputDeviceAudioStream",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0L);

            migrationBuilder.AddColumn<bool>(
                name: "Enabled",
                table: "InboundStream",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<long>(
                name: "ProvisionedAt",
                table: "InboundStream",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0L);

            // 45 characters fits the longest text form of an IPv6 address, one with an embedded
            // IPv4 part. The column becomes required, with the empty string as its default.
            migrationBuilder.AlterColumn<string>(
                name: "MulticastSenderIp",
                table: "DuplexStream",
                type: "TEXT",
                maxLength: 45,
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldMaxLength: 45,
                oldNullable: true);

            // Required here with an empty-string default. The later
            // PanelKeyChannelKeysAndOutputDeviceUid migration makes DeviceUid nullable again, so
            // once both have run it accepts null.
            migrationBuilder.AlterColumn<string>(
                name: "DeviceUid",
                table: "AtherInstanceOutputAudioDevice",
                type: "TEXT",
                maxLength: 1000,
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldMaxLength: 1000,
                oldNullable: true);

            // The three LastApplied columns are nullable, so existing network configurations get
            // no value and need none.
            migrationBuilder.AddColumn<DateTimeOffset>(
                name: "LastAppliedAt",
                table: "AtherInstanceAudioNetworkConfiguration",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<long>(
                name: "LastAppliedConfigurationVersion",
                table: "AtherInstanceAudioNetworkConfiguration",
                type: "INTEGER",
                nullable: true);

            migrationBuilder.AddColumn<byte[]>(
                name: "LastAppliedSnapshot",
                table: "AtherInstanceAudioNetworkConfiguration",
                type: "BLOB",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "AcknowledgedAdminVersion",
                table: "AtherInstance",
                type: "TEXT",
                maxLength: 50,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "AcknowledgedCoreVersion",
                table: "AtherInstance",
                type: "TEXT",
                maxLength: 50,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "FeatureOverrides",
                table: "AtherInstance",
                type: "TEXT",
                maxLength: 1000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "GrpcApiKey",
                table: "AtherInstance",
                type: "TEXT",
                maxLength: 1000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "GrpcApiKeyId",
                table: "AtherInstance",
                type: "TEXT",
                maxLength: 100,
                nullable: true);

            // GrpcTlsActive, NmosAuthRequired, NmosControllerEnabled, NmosEnabled and NmosUseTls
            // all start false on existing instances.
            migrationBuilder.AddColumn<bool>(
                name: "GrpcTlsActive",
                table: "AtherInstance",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<int>(
                name: "HttpPort",
                table: "AtherInstance",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<bool>(
                name: "NmosAuthRequired",
                table: "AtherInstance",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<string>(
                name: "NmosAuthSecret",
                table: "AtherInstance",
                type: "TEXT",
                maxLength: 1000,
                nullable: true);

            migrationBuilder.AddColumn<bool>(
                name: "NmosControllerEnabled",
                table: "AtherInstance",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // Existing instances get 0 for HttpPort, WsPort and WebRtcUdpPort. The NMOS ports
            // instead get the nonzero defaults 5001, 50055 and 50054.
            migrationBuilder.AddColumn<int>(
                name: "NmosControllerFacadePort",
                table: "AtherInstance",
                type: "INTEGER",
                nullable: false,
                defaultValue: 5001);

            migrationBuilder.AddColumn<bool>(
                name: "NmosEnabled",
                table: "AtherInstance",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<int>(
                name: "NmosEventsPort",
                table: "AtherInstance",
                type: "INTEGER",
                nullable: false,
                defaultValue: 50055);

            migrationBuilder.AddColumn<int>(
                name: "NmosPort",
                table: "AtherInstance",
                type: "INTEGER",
                nullable: false,
                defaultValue: 50054);

            migrationBuilder.AddColumn<bool>(
                name: "NmosUseTls",
                table: "AtherInstance",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // A nullable bool, so existing instances hold null, a third state next to true and
            // false.
            migrationBuilder.AddColumn<bool>(
                name: "PersistConfiguration",
                table: "AtherInstance",
                type: "INTEGER",
                nullable: true);

            // SQLite does not enforce the maxLength of a TEXT column; the 32000 here and the other
            // limits in this migration only mirror the model.
            migrationBuilder.AddColumn<string>(
                name: "TlsCaCertificatePem",
                table: "AtherInstance",
                type: "TEXT",
                maxLength: 32000,
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "WebRtcUdpPort",
                table: "AtherInstance",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "WsPort",
                table: "AtherInstance",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            // Creating this unique index fails, and the migration with it, if two existing
            // instances already share a GrpcUri. Such duplicates have to be resolved before Up
            // runs.
            migrationBuilder.CreateIndex(
                name: "IX_AtherInstance_GrpcUri",
                table: "AtherInstance",
                column: "GrpcUri",
                unique: true);

            // No onDelete is given, so the key gets NoAction rather than the cascade it had before
            // Up.
            migrationBuilder.AddForeignKey(
                name: "FK_AudioStreamChannelAssociation_AudioEntity_DestinationEntityId",
                table: "AudioStreamChannelAssociation",
                column: "DestinationEntityId",
                principalTable: "AudioEntity",
                principalColumn: "Id");

            migrationBuilder.AddForeignKey(
                name: "FK_AudioStreamChannelAssociation_AudioEntity_SourceEntityId",
                table: "AudioStreamChannelAssociation",
                column: "SourceEntityId",
                principalTable: "AudioEntity",
                principalColumn: "Id");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down mirrors Up: the new columns go, then the old ones return with default values.
            // Data written into the new columns is lost, and the old values do not come back.
            migrationBuilder.DropColumn(
                name: "ListenSampleRate",
                table: "PanelConfiguration");

            migrationBuilder.DropColumn(
                name: "TalkPacketTimeMicroseconds",
                table: "PanelConfiguration");

            migrationBuilder.DropColumn(
                name: "TalkPort",
                table: "PanelConfiguration");

            migrationBuilder.DropColumn(
                name: "TalkSampleRate",
                table: "PanelConfiguration");

            migrationBuilder.DropForeignKey(
                name: "FK_AudioStreamChannelAssociation_AudioEntity_DestinationEntityId",
                table: "AudioStreamChannelAssociation");

            migrationBuilder.DropForeignKey(
                name: "FK_AudioStreamChannelAssociation_AudioEntity_SourceEntityId",
                table: "AudioStreamChannelAssociation");

            // Dropping the unique GrpcUri index lets duplicate GrpcUri values in again.
            migrationBuilder.DropIndex(
                name: "IX_AtherInstance_GrpcUri",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "PartyLine");

            migrationBuilder.DropColumn(
                name: "Enabled",
                table: "PanelConfiguration");

            migrationBuilder.DropColumn(
                name: "ListenCodec",
                table: "PanelConfiguration");

            migrationBuilder.DropColumn(
                name: "ListenPacketTimeMicroseconds",
                table: "PanelConfiguration");

            migrationBuilder.DropColumn(
                name: "ListenPort",
                table: "PanelConfiguration");

            migrationBuilder.DropColumn(
                name: "TalkCodec",
                table: "PanelConfiguration");

            migrationBuilder.DropColumn(
                name: "Enabled",
                table: "OutputDeviceAudio");

            migrationBuilder.DropColumn(
                name: "ProvisionedAt",
                table: "OutputDeviceAudio");

            migrationBuilder.DropColumn(
                name: "StreamName",
                table: "OutputDeviceAudio");

            migrationBuilder.DropColumn(
                name: "Enabled",
                table: "OutboundStream");

            migrationBuilder.DropColumn(
                name: "ProvisionedAt",
                table: "OutboundStream");

            migrationBuilder.DropColumn(
                name: "Enabled",
                table: "InputDeviceAudioStream");

            migrationBuilder.DropColumn(
                name: "ProvisionedAt",
                table: "InputDeviceAudioStream");

            migrationBuilder.DropColumn(
                name: "Enabled",
                table: "InboundStream");

            migrationBuilder.DropColumn(
                name: "ProvisionedAt",
                table: "InboundStream");

            migrationBuilder.DropColumn(
                name: "LastAppliedAt",
                table: "AtherInstanceAudioNetworkConfiguration");

            migrationBuilder.DropColumn(
                name: "LastAppliedConfigurationVersion",
                table: "AtherInstanceAudioNetworkConfiguration");

            migrationBuilder.DropColumn(
                name: "LastAppliedSnapshot",
                table: "AtherInstanceAudioNetworkConfiguration");

            migrationBuilder.DropColumn(
                name: "AcknowledgedAdminVersion",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "AcknowledgedCoreVersion",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "FeatureOverrides",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "GrpcApiKey",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "GrpcApiKeyId",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "GrpcTlsActive",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "HttpPort",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "NmosAuthRequired",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "NmosAuthSecret",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "NmosControllerEnabled",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "NmosControllerFacadePort",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "NmosEnabled",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "NmosEventsPort",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "NmosPort",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "NmosUseTls",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "PersistConfiguration",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "TlsCaCertificatePem",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "WebRtcUdpPort",
                table: "AtherInstance");

            migrationBuilder.DropColumn(
                name: "WsPort",
                table: "AtherInstance");

            migrationBuilder.AddColumn<uint>(
                name: "TalkSessionId",
                table: "PanelConfiguration",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0u);

            migrationBuilder.AddColumn<uint>(
                name: "TalkChannelCount",
                table: "PanelConfiguration",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0u);

            migrationBuilder.AddColumn<uint>(
                name: "ListenSessionId",
                table: "PanelConfiguration",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0u);

            migrationBuilder.AddColumn<uint>(
                name: "ListenChannelCount",
                table: "PanelConfiguration",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0u);

            // SecurityJson may be null again, but empty strings already stored are not turned back
            // into null.
            migrationBuilder.AlterColumn<string>(
                name: "SecurityJson",
                table: "VideoOutboundDestination",
                type: "TEXT",
                maxLength: 4000,
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldMaxLength: 4000);

            migrationBuilder.AlterColumn<string>(
                name: "SecurityJson",
                table: "VideoInboundStream",
                type: "TEXT",
                maxLength: 4000,
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldMaxLength: 4000);

            migrationBuilder.AlterColumn<string>(
                name: "SecurityJson",
                table: "VideoFileDestination",
                type: "TEXT",
                maxLength: 4000,
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldMaxLength: 4000);

            migrationBuilder.AlterColumn<string>(
                name: "MulticastSenderIp",
                table: "DuplexStream",
                type: "TEXT",
                maxLength: 45,
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldMaxLength: 45);

            migrationBuilder.AddColumn<long>(
                name: "InboundStreamModelId",
                table: "AudioStreamChannelAssociation",
                type: "INTEGER",
                nullable: true);

            // Back to nullable; values stored as empty strings stay empty strings.
            migrationBuilder.AlterColumn<string>(
                name: "DeviceUid",
                table: "AtherInstanceOutputAudioDevice",
                type: "TEXT",
                maxLength: 1000,
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldMaxLength: 1000);

            migrationBuilder.CreateIndex(
                name: "IX_AudioStreamChannelAssociation_InboundStreamModelId",
                table: "AudioStreamChannelAssociation",
                column: "InboundStreamModelId");

            // The AudioEntity keys return with cascade delete, as they were before Up. The
            // InboundStream key below gets NoAction because no onDelete is given.
            migrationBuilder.AddForeignKey(
                name: "FK_AudioStreamChannelAssociation_AudioEntity_DestinationEntityId",
                table: "AudioStreamChannelAssociation",
                column: "DestinationEntityId",
                principalTable: "AudioEntity",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_AudioStreamChannelAssociation_AudioEntity_SourceEntityId",
                table: "AudioStreamChannelAssociation",
                column: "SourceEntityId",
                principalTable: "AudioEntity",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_AudioStreamChannelAssociation_InboundStream_InboundStreamModelId",
                table: "AudioStreamChannelAssociation",
                column: "InboundStreamModelId",
                principalTable: "InboundStream",
                principalColumn: "Id");
        }
    }
}
