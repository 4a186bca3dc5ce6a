// CoreStandIn: the stand-in core's panel keys - talk and listen set on the keys of the panels the
// running configuration holds, their volumes, and streams of a panel's configuration and key
// changes - and the web panel key states of a user. No panel or web panel session connects to the
// stand-in: no call comes from a panel, and a user's role panels read as not live, with no key
// pressed or latched. See Program.cs.
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using ValbeLia.Protos;

namespace CoreStandIn;

public sealed partial class CoreState
{
    /// <summary>The volume last set on a panel key, in dB, by panel id and key position.</summary>
    public Dictionary<(int PanelId, uint KeyPosition), int> PanelKeyGains { get; } = new();
}

public sealed partial class PanelServiceImpl
{
    private KeyConfiguration? KeyOf(int panelId, uint keyPosition) =>
        state.Configuration.Panels.FirstOrDefault(p => p.PanelId == panelId)?.KeyConfigurations.FirstOrDefault(k => k.KeyPosition == keyPosition);

    /// <summary>Talk and listen start and stop apart; the key's state is kept in the configuration.</summary>
    public override Task<ChangeKeyStateResponse> ChangeKeyState(ChangeKeyStateRequest request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            var key = KeyOf(request.PanelId, request.KeyPosition);
            var done = key != null && request.Activation != ActivationAction.Unknown;
            if (done)
            {
                var talking = request.Activation switch
                {
                    ActivationAction.StartTalk => true,
                    ActivationAction.StopTalk => false,
                    _ => key!.ActivationState is ActivationState.Talking or ActivationState.TalkingAndListening,
                };
                var listening = request.Activation switch
                {
                    ActivationAction.StartListen => true,
                    ActivationAction.StopListen => false,
                    _ => key!.ActivationState is ActivationState.Listening or ActivationState.TalkingAndListening,
                };
                key!.ActivationState = (talking, listening) switch
                {
                    (true, true) => ActivationState.TalkingAndListening,
                    (true, false) => ActivationState.Talking,
                    (false, true) => ActivationState.Listening,
                    _ => ActivationState.None,
                };
            }
            return Task.FromResult(new ChangeKeyStateResponse { UserData = request.UserData, Status = Held.Audio(done) });
        }
    }

    public override Task<ChangeKeyVolumeResponse> ChangeKeyVolume(ChangeKeyVolumeRequest request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            var held = KeyOf(request.PanelId, request.KeyPosition) != null;
            if (held) state.PanelKeyGains[(request.PanelId, request.KeyPosition)] = request.DbGain;
            return Task.FromResult(new ChangeKeyVolumeResponse { UserData = request.UserData, Status = Held.Audio(held) });
        }
    }

    /// <summary>The caller's own panel: no call to the stand-in comes from a panel, so there is none.</summary>
    public override Task<GetPanelConfigurationResponse> GetMyPanelConfiguration(Empty request, ServerCallContext context) =>
        throw new RpcException(new Status(StatusCode.NotFound, "This call comes from no panel of this core."));

    /// <summary>The panel as held now, then again each time it changes (a failed status while it isn't held).</summary>
    public override Task StreamPanelConfiguration(StreamPanelConfigurationRequest request, IServerStreamWriter<StreamPanelConfigurationResponse> responseStream, ServerCallContext context) =>
        Follow.Snapshots(context, () =>
        {
            lock (state.Gate)
            {
                var panel = state.Configuration.Panels.FirstOrDefault(p => p.PanelId == request.PanelId);
                return new StreamPanelConfigurationResponse { Status = Held.Audio(panel != null), Configuration = panel?.Clone() };
            }
        }, update => responseStream.WriteAsync(update));

    /// <summary>Each key of the panel whose state or volume changes, with both as they are then.</summary>
    public override Task StreamKeyChanges(StreamPanelKeyChangeRequest request, IServerStreamWriter<StreamPanelKeyChangeResponse> responseStream, ServerCallContext context) =>
        Follow.Changes(context, () =>
        {
            lock (state.Gate)
                return (state.Configuration.Panels.FirstOrDefault(p => p.PanelId == request.PanelId)?.KeyConfigurations ?? [])
                    .DistinctBy(k => k.KeyPosition)
                    .ToDictionary(k => k.KeyPosition, k => new StreamPanelKeyChangeResponse { KeyPosition = k.KeyPosition, ActivationState = k.ActivationState,
                        DbGain = state.PanelKeyGains.GetValueOrDefault((request.PanelId, k.KeyPosition)) });
        }, (change, key) => change == TypeOfChange.Destroy ? Task.CompletedTask : responseStream.WriteAsync(key));
}

public sealed partial class WebUserServiceImpl
{
    /// <summary>The panels of the user's roles (its forced role alone, when it has one), from their pages and keys, not live.</summary>
    public override Task<GetPanelKeyStatesResponse> GetPanelKeyStates(GetPanelKeyStatesRequest request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            var user = state.Configuration.PanelUsers.FirstOrDefault(u => u.UserId == request.WebUserId);
            List<uint> roles = user == null ? [] : user.ForcedRoleId != 0 ? [user.ForcedRoleId] : user.RoleIds.ToList();
            return Task.FromResult(new GetPanelKeyStatesResponse
            {
                WebUserId = request.WebUserId,
                Panels =
                {
                    state.Configuration.PanelRoles.Where(r => roles.Contains(r.RoleId)).Select(r => new PanelKeyStatesView
                    {
                        Live = false, RoleId = r.RoleId, RoleName = r.Name, RoleGlobal = r.Global,
                        Pages = { r.Pages.Select(p => p.Clone()) },
                        Keys = { r.Keys.Select(k => new PanelKeyView { KeyId = k.KeyId, Label = k.Label, PageId = k.PageId, Position = k.Position,
                            HasTalk = k.TalkTargets.Count > 0, HasListen = k.ListenTargets.Count > 0, Priority = k.Priority, Global = r.Global }) },
                    }),
                },
            });
        }
    }
}
