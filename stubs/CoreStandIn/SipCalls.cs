// CoreStandIn: SIP calls on the stand-in core, held in memory between its own accounts. A call made
// to one of its accounts (sip:user@domain) arrives there as an incoming call (told to listeners then,
// and to those that connect while it rings), rings until answered (at once with auto answer) and
// carries DTMF to the other end; a call to anyone else fails, as the stand-in reaches no SIP network
// and registers with no registrar. No audio flows: the channels given to an account's calls are only
// kept with the account, for whatever call it makes or takes. See Program.cs.
using Google.Protobuf.Collections;
using Grpc.Core;
using ValbeLia.Protos;

namespace CoreStandIn;

/// <summary>A call between two of the stand-in's accounts; it is active once answered.</summary>
public sealed class SipCall
{
    public required string CallId { get; init; }
    public required SipAccount Caller { get; init; }
    public required SipAccount Callee { get; init; }
    public DateTimeOffset? AnsweredAt { get; set; }

    public static string Uri(SipAccount account) => "sip:" + account.Username + (account.Domain == "" ? "" : "@" + account.Domain);

    public IncomingCallNotification Incoming() =>
        new() { SessionId = Callee.SessionId, FromUri = Uri(Caller), FromDisplayName = Caller.DisplayName, CallId = CallId };
}

public sealed partial class CoreState
{
    public List<SipCall> SipCalls { get; } = [];
    public Feed<IncomingCallNotification> IncomingCalls { get; } = new();
    public Feed<DtmfEvent> Dtmf { get; } = new();
    public Dictionary<uint, RepeatedField<SipCallChannelAssociation>> SipCallChannels { get; } = [];
}

public sealed partial class SipUserAgentServiceImpl
{
    private const string DtmfKeys = "0123456789*#ABCD";

    private static MakeCallResponse Made(MakeCallRequest request, bool done) => new() { UserData = request.UserData, Status = Held.Audio(done) };

    private static (uint, uint, (EntityType, uint, int)) Key(SipCallChannelAssociation a) => (a.SessionId, a.TxChannelIndex, Channels.Key(a.SourceChannel));

    /// <summary>The account's call, after dropping the calls of accounts no longer held.</summary>
    private SipCall? CallOf(uint sessionId)
    {
        state.SipCalls.RemoveAll(c => !state.Configuration.SipAccounts.Any(a => a.SessionId == c.Caller.SessionId)
            || !state.Configuration.SipAccounts.Any(a => a.SessionId == c.Callee.SessionId));
        return state.SipCalls.FirstOrDefault(c => c.Caller.SessionId == sessionId || c.Callee.SessionId == sessionId);
    }

    /// <summary>The channels kept for a held account's calls; none for an account not held.</summary>
    private RepeatedField<SipCallChannelAssociation>? ChannelsOf(uint sessionId) =>
        state.Configuration.SipAccounts.Any(a => a.SessionId == sessionId)
            ? state.SipCallChannels.TryGetValue(sessionId, out var held) ? held : state.SipCallChannels[sessionId] = []
            : null;

    /// <summary>The destination is one of the stand-in's idle accounts, by user name and (when given) domain.</summary>
    public override Task<MakeCallResponse> MakeCall(MakeCallRequest request, ServerCallContext context)
    {
        var address = request.DestinationUri.Split(':', 2) is [var scheme, var rest] && scheme.ToLowerInvariant() is "sip" or "sips" ? rest : request.DestinationUri;
        var user = address.Split('@')[0];
        var domain = address.Contains('@') ? address.Split('@')[1].Split(';', ':')[0] : "";
        lock (state.Gate)
        {
            var caller = state.Configuration.SipAccounts.FirstOrDefault(a => a.SessionId == request.SessionId);
            var callee = state.Configuration.SipAccounts.FirstOrDefault(a => a.SessionId != request.SessionId && a.Username == user && (domain == "" || a.Domain == domain));
            if (caller == null || callee == null || CallOf(caller.SessionId) != null || CallOf(callee.SessionId) != null)
                return Task.FromResult(Made(request, false));

            var call = new SipCall { CallId = Guid.NewGuid().ToString("N"), Caller = caller.Clone(), Callee = callee.Clone(),
                AnsweredAt = callee.AutoAnswer ? DateTimeOffset.UtcNow : null };
            state.SipCalls.Add(call);
            state.IncomingCalls.Publish(call.Incoming());
            return Task.FromResult(Made(request, true));
        }
    }

    /// <summary>The account's ringing incoming call (the one named, when a call id is given) is answered.</summary>
    public override Task<AnswerCallResponse> AnswerCall(AnswerCallRequest request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            var call = CallOf(request.SessionId);
            var ringing = call != null && call.Callee.SessionId == request.SessionId && call.AnsweredAt == null && (request.CallId == "" || request.CallId == call.CallId);
            if (ringing) call!.AnsweredAt = DateTimeOffset.UtcNow;
            return Task.FromResult(new AnswerCallResponse { UserData = request.UserData, Status = Held.Audio(ringing) });
        }
    }

    /// <summary>Ends the account's call, ringing or active, for both ends.</summary>
    public override Task<EndCallResponse> EndCall(EndCallRequest request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            var call = CallOf(request.SessionId);
            if (call != null) state.SipCalls.Remove(call);
            return Task.FromResult(new EndCallResponse { UserData = request.UserData, Status = Held.Audio(call != null) });
        }
    }

    /// <summary>Each digit of an active call reaches the other end as a DTMF event.</summary>
    public override Task<SendDTMFResponse> SendDTMF(SendDTMFRequest request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            var call = CallOf(request.SessionId);
            var sent = call?.AnsweredAt != null && request.DtmfKey != "" && request.DtmfKey.All(k => DtmfKeys.Contains(char.ToUpperInvariant(k)));
            if (sent)
            {
                var other = call!.Caller.SessionId == request.SessionId ? call.Callee : call.Caller;
                foreach (var key in request.DtmfKey)
                    state.Dtmf.Publish(new DtmfEvent { SessionId = other.SessionId, Key = char.ToUpperInvariant(key).ToString(),
                        ReceivedUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() });
            }
            return Task.FromResult(new SendDTMFResponse { UserData = request.UserData, Status = Held.Audio(sent) });
        }
    }

    /// <summary>Channels are given to the calls of the held account each association names; giving one again sets its gain.</summary>
    public override Task<AddChannelsToSipCallResponse> AddChannelsToSipCall(AddChannelsToSipCallRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new AddChannelsToSipCallResponse { UserData = request.UserData,
                Status = { request.Associations.Select(a => ChannelsOf(a.SessionId) is { } held && Held.Put(held, [a.Clone()], Key).Single()).Select(Held.Audio) } });
    }

    public override Task<RemoveChannelsFromSipCallResponse> RemoveChannelsFromSipCall(RemoveChannelsFromSipCallRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new RemoveChannelsFromSipCallResponse { UserData = request.UserData,
                Status = { request.Associations.Select(a => ChannelsOf(a.SessionId) is { } held && Held.Remove(held, [Key(a)], Key).Single()).Select(Held.Audio) } });
    }

    public override Task<AdjustLevelOfChannelsToSipCallResponse> AdjustLevelOfChannelsToSipCall(AdjustLevelOfChannelsToSipCallRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new AdjustLevelOfChannelsToSipCallResponse { UserData = request.UserData,
                Status = { request.Associations.Select(a =>
                {
                    var given = ChannelsOf(a.SessionId)?.FirstOrDefault(c => Key(c) == Key(a));
                    if (given != null) given.Gain = a.Gain;
                    return Held.Audio(given != null);
                }) } });
    }

    /// <summary>Each call that arrives, after the calls still ringing when the listener connects (each call once).</summary>
    public override Task ListenForIncomingCalls(ListenForIncomingCallsRequest request, IServerStreamWriter<IncomingCallNotification> responseStream, ServerCallContext context)
    {
        var told = new HashSet<string>();
        return state.IncomingCalls.Follow(context, call => told.Add(call.CallId) ? responseStream.WriteAsync(new IncomingCallNotification(call) { UserData = request.UserData }) : Task.CompletedTask,
            () => { lock (state.Gate) return state.SipCalls.Where(c => c.AnsweredAt == null).Select(c => c.Incoming()).ToList(); });
    }

    public override Task ListenForDtmf(ListenForDtmfRequest request, IServerStreamWriter<DtmfEvent> responseStream, ServerCallContext context) =>
        state.Dtmf.Follow(context, dtmf => responseStream.WriteAsync(new DtmfEvent(dtmf) { UserData = request.UserData }));

    /// <summary>
    /// Every held account with its call: registered nowhere (active without a registrar when it skips
    /// registration), the call active from its answer on.
    /// </summary>
    public override Task ListenForSipStatus(ListenForSipStatusRequest request, IServerStreamWriter<SipStatusUpdate> responseStream, ServerCallContext context) =>
        Follow.Snapshots(context, () =>
        {
            lock (state.Gate)
                return new SipStatusUpdate
                {
                    UserData = request.UserData,
                    AccountStatuses =
                    {
                        state.Configuration.SipAccounts.Select(a => (Account: a, Call: CallOf(a.SessionId))).Select(s => new SipAccountStatus
                        {
                            SessionId = s.Account.SessionId,
                            RegistrationStatus = s.Account.SkipRegistration ? SipRegistrationStatus.ActiveNoRegistrar : SipRegistrationStatus.NotRegistered,
                            CallActive = s.Call?.AnsweredAt != null,
                            ActiveCall = s.Call is not { } call ? null : new ActiveCallInfo
                            {
                                CallId = call.CallId, FromUri = SipCall.Uri(call.Caller), FromDisplayName = call.Caller.DisplayName,
                                ToUri = SipCall.Uri(call.Callee), ToDisplayName = call.Callee.DisplayName, IsIncoming = call.Callee.SessionId == s.Account.SessionId,
                                DurationSeconds = (ulong)(DateTimeOffset.UtcNow - (call.AnsweredAt ?? DateTimeOffset.UtcNow)).TotalSeconds,
                            },
                        }),
                    },
                };
        }, update => responseStream.WriteAsync(update));
}
