using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <inheritdoc />
    public partial class InitialCreate : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        /// <inheritdoc />
        protected override void Down(Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder)
        {
            // Tables are dropped in reverse dependency order, because MySQL refuses to drop a
            // table that another remaining table still references through a foreign key. A table
            // added to this list must go before every table it references and after every table
            // that references it.
            migrationBuilder.DropTable(
                name: "ActiveDirectoryGroup");

            migrationBuilder.DropTable(
                name: "AssignedLicense");

            migrationBuilder.DropTable(
                name: "AtherInstanceInputAudioDevice");

            migrationBuilder.DropTable(
                name: "AtherInstanceNetworkInterface");

            migrationBuilder.DropTable(
                name: "AtherInstanceOutputAudioDevice");

            migrationBuilder.DropTable(
                name: "AudioFile");

            migrationBuilder.DropTable(
                name: "AudioRecordingSourceChannelAssociation");

            migrationBuilder.DropTable(
                name: "AudioStreamChannelAssociation");

            migrationBuilder.DropTable(
                name: "AutomationRule");

            migrationBuilder.DropTable(
                name: "Domain");

            migrationBuilder.DropTable(
                name: "InboundChannelConfigurationModel");

            migrationBuilder.DropTable(
                name: "InputDeviceAudioStream");

            migrationBuilder.DropTable(
                name: "LocalUserGroup");

            migrationBuilder.DropTable(
                name: "Login");

            migrationBuilder.DropTable(
                name: "MasterLicense");

            migrationBuilder.DropTable(
                name: "OutboundStreamDestinationAddress");

            migrationBuilder.DropTable(
                name: "OutputDeviceAudio");

            migrationBuilder.DropTable(
                name: "PacketForwardingDestinationAddress");

            migrationBuilder.DropTable(
                name: "PanelKeyAudioEntity");

            migrationBuilder.DropTable(
                name: "PartyLineCategory");

            migrationBuilder.DropTable(
                name: "PartyLineChannelAssociation");

            migrationBuilder.DropTable(
                name: "PublicKey");

            migrationBuilder.DropTable(
                name: "SipAccount");

            migrationBuilder.DropTable(
                name: "StreamChannelMapping");

            migrationBuilder.DropTable(
                name: "StreamRoutingDestinationAddress");

            migrationBuilder.DropTable(
                name: "StreamRoutingIncomingStream");

            migrationBuilder.DropTable(
                name: "SystemConfiguration");

            migrationBuilder.DropTable(
                name: "ToneChannel");

            migrationBuilder.DropTable(
                name: "WebPanelRolePartyLine");

            migrationBuilder.DropTable(
                name: "WebPanelUserRole");

            // From here on, each table is one that earlier-dropped tables may point to, so these
            // drops only succeed once those tables are gone. Moving any of these above the first
            // group can make the rollback fail partway.
            migrationBuilder.DropTable(
                name: "AudioRecording");

            migrationBuilder.DropTable(
                name: "AtherInstanceAudioNetworkConfiguration");

            migrationBuilder.DropTable(
                name: "PacketForwardingStream");

            migrationBuilder.DropTable(
                name: "PanelKey");

            migrationBuilder.DropTable(
                name: "AudioEntity");

            migrationBuilder.DropTable(
                name: "StreamRoutingOutgoingStream");

            migrationBuilder.DropTable(
                name: "PartyLine");

            migrationBuilder.DropTable(
                name: "WebPanelRole");

            migrationBuilder.DropTable(
                name: "WebPanelUser");

            // This group is dropped late because the tables above can depend on it. Each drop runs
            // as its own statement and MySQL DDL commits implicitly, so a failure here leaves the
            // earlier tables already removed.
            migrationBuilder.DropTable(
                name: "AtherInstance");

            migrationBuilder.DropTable(
                name: "AudioNetworkConfiguration");

            migrationBuilder.DropTable(
                name: "PanelConfiguration");

            // These two come last, after every table that can reference them has been removed.
            // Running Down against a database where a listed table is absent fails at that drop,
            // since no existence check is made.
            migrationBuilder.DropTable(
                name: "OutboundStream");

            migrationBuilder.DropTable(
                name: "InboundStream");
        }
    }
}
