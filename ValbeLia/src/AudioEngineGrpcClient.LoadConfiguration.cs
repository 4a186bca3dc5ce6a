using Google.Protobuf;
using Grpc.Core;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Protos;
using ValbeLia.Services;
using ValbeLia.WebServer.Services;

namespace ValbeLia
{
    /// <summary>
    /// The outcome of loading one configuration onto one core, with the problems met on the way:
    /// first what the snapshot left out, then what the core reported.
    /// </summary>
    public sealed record LoadConfigurationResult(LoadConfigurationOutcome Outcome, IReadOnlyList<string> Problems);

    public partial class AudioEngineGrpcClient
    {
        /// <summary>
        /// Loads junction <paramref name="junctionId"/>'s configuration onto its own instance and
        /// gives only the outcome.
        /// </summary>
        public static async Task<LoadConfigurationOutcome> LoadConfiguration(AppDbContext context, long junctionId,
            WebsocketsService websockets)
        {
            var instance = await context.AtherInstanceAudioNetworkConfiguration
                .Where(j => j.Id == junctionId)
                .Select(j => j.AtherInstance!)
                .FirstAsync();
            return (await LoadConfigurationDetailed(context, junctionId, websockets, instance)).Outcome;
        }

        /// <summary>
        /// Builds the configuration of junction <paramref name="junctionId"/> (one instance in one
        /// audio network configuration) and loads it onto <paramref name="target"/>, which is that
        /// instance or, after a failover, the core that runs its part now. The load goes through
        /// ApplyConfigurationChanges, with the party-line members stored for the junction in place of
        /// the core's, which reports its problems; a core too old for it takes the
        /// whole configuration through FullConfiguration and gives no reasons. The configuration
        /// version is the time of the load, so each load is told apart on the core. A successful
        /// load is recorded on the junction: its version, time and the snapshot that was sent.
        /// </summary>
        public static async Task<LoadConfigurationResult> LoadConfigurationDetailed(AppDbContext context, long junctionId,
            WebsocketsService websockets, AtherInstanceModel target)
        {
            var junction = await context.AtherInstanceAudioNetworkConfiguration
                .Include(j => j.AudioNetworkConfiguration)
                .FirstAsync(j => j.Id == junctionId);

            var version = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            var problems = new List<string>();
            var snapshot = await ConfigurationSnapshotBuilder.BuildAsync(context, junctionId,
                junction.AudioNetworkConfiguration?.Name, version, problems);
            // The panel login hashes never leave with a load.
            var request = ConfigurationSnapshotBuilder.WithoutPanelPasswords(snapshot);

            using var client = new AudioEngineGrpcClient((int)target.Id!.Value, target.GrpcUri, websockets);
            SystemActionStatus status;
            try
            {
                // The junction's stored party-line members replace the core's own.
                var changes = new ApplyConfigurationChangesRequest { Configuration = request, ReplacePartyLineMembers = true };
                changes.PartyLineMembers.AddRange(await PartyLineMembersAsync(context, junctionId, request));
                var response = await client.ApplyConfigurationChanges(changes);
                status = response.Status;
                problems.AddRange(response.Problems);
            }
            catch (RpcException ex) when (ex.StatusCode == StatusCode.Unimplemented)
            {
                status = await client.FullConfiguration(request);
            }

            var outcome = status switch
            {
                SystemActionStatus.Success => LoadConfigurationOutcome.Success,
                SystemActionStatus.Unlicensed => LoadConfigurationOutcome.Unlicensed,
                _ => LoadConfigurationOutcome.Failed
            };

            if (outcome == LoadConfigurationOutcome.Success)
            {
                await AddSipCallChannelsAsync(context, junctionId, request, client, problems);
                junction.LastAppliedConfigurationVersion = version;
                junction.LastAppliedAt = DateTimeOffset.UtcNow;
                junction.LastAppliedSnapshot = request.ToByteArray();
                await context.SaveChangesAsync();
            }

            return new LoadConfigurationResult(outcome, problems);
        }

        /// <summary>
        /// One join per stored member of the lines the configuration declares whose channels are on
        /// this junction, built as PartyLineService.JoinPartyLine builds one.
        /// </summary>
        private static async Task<List<JoinPartyLineRequest>> PartyLineMembersAsync(AppDbContext context, long junctionId,
            FullConfigurationRequest configuration)
        {
            var lineIds = configuration.PartyLines.Select(pl => (long)pl.PartyLineId).ToList();
            var rows = await context.PartyLineChannelAssociation
                .Include(a => a.TalkAudioEntity).Include(a => a.ListenAudioEntity)
                .Where(a => lineIds.Contains(a.PartyLineModelId)
                    && ((a.TalkAudioEntity != null && a.TalkAudioEntity.AtherInstanceAudioNetworkConfigurationModelId == junctionId)
                        || (a.ListenAudioEntity != null && a.ListenAudioEntity.AtherInstanceAudioNetworkConfigurationModelId == junctionId)))
                .OrderBy(a => a.Id)
                .ToListAsync();

            var members = new List<JoinPartyLineRequest>();
            foreach (var row in rows)
            {
                var member = new JoinPartyLineRequest { UserData = 0, PartyLineId = (uint)row.PartyLineModelId, ListenDbLevel = row.ListenDbLevel ?? 0 };
                if (ChannelOf(row.TalkAudioEntity) is { } talk) member.TalkChannel = talk;
                if (ChannelOf(row.ListenAudioEntity) is { } listen) member.ListenChannel = listen;
                members.Add(member);
            }
            return members;
        }

        /// <summary>
        /// The stored SIP call channels of the accounts the configuration declares, whose sources are on
        /// this junction, added to the core's SIP calls once the configuration is in place. What fails
        /// is reported as a problem of the load.
        /// </summary>
        private static async Task AddSipCallChannelsAsync(AppDbContext context, long junctionId,
            FullConfigurationRequest configuration, AudioEngineGrpcClient client, List<string> problems)
        {
            var sessionIds = configuration.SipAccounts.Select(s => s.SessionId).ToList();
            var rows = await context.SipCallChannelAssociation
                .Include(a => a.SourceEntity)
                .Where(a => sessionIds.Contains(a.SessionId) && a.SourceEntity!.AtherInstanceAudioNetworkConfigurationModelId == junctionId)
                .OrderBy(a => a.Id)
                .ToListAsync();
            var associations = rows.Where(a => ChannelOf(a.SourceEntity) is not null)
                .Select(a => new SipCallChannelAssociation
                {
                    SessionId = a.SessionId, TxChannelIndex = a.TxChannelIndex, SourceChannel = ChannelOf(a.SourceEntity), Gain = a.Gain
                }).ToList();
            if (associations.Count == 0)
                return;

            try
            {
                var refused = (await client.AddChannelsToSipCall(associations, 0)).Count(s => s != AudioActionStatus.Success);
                if (refused > 0)
                    problems.Add($"The core refused {refused} of {associations.Count} SIP call channels.");
            }
            catch (RpcException ex)
            {
                problems.Add($"SIP call channels weren't sent: the core answered {ex.StatusCode}.");
            }
        }

        private static AudioChannel? ChannelOf(AudioEntityModel? entity) =>
            entity != null && Utilities.TryEntityTypeToProtoEntityType(entity.EntityType, out var type)
                ? new AudioChannel { EntityType = type, SessionId = entity.SessionId, ChannelIndex = (int)entity.ChannelIndex }
                : null;
    }
}
