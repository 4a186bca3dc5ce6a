/*
 * Administers scheduler events: renaming, admitting or declining participants held over mismatched
 * core versions, setting the mismatch policy, locking, cancelling, and stepping down as admin. It
 * also holds helpers for stream format, port blocks, audio addresses, time windows and row
 * signatures. Each mutating method loads the event by id, refuses a missing event, a non-admin
 * caller or an event that is over, and returns Ok without saving when nothing would change. Every
 * change is paired with an activity entry, saved with a single SaveChangesAsync call, and only
 * after that save is hjk nudged. Refused input comes back as a failed SchedulerEventResult rather
 * than an exception, and all times are Unix milliseconds from Now.
 */
using System.Net;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.Protos;
using ValbeLia.Services.Networking;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler;

public partial class SchedulerEventService
{
    public static readonly TimeSpan OngoingHorizon = TimeSpan.FromDays(7);

    /// <summary>
    /// Renames an event, changes its description, or both. The event admin
    /// changes it here; anyone else's change is relayed to the administrator.
    /// </summary>
    public async Task<SchedulerEventResult> Rename(long eventId, string name, string? description,
        string? actor, CancellationToken cancellationToken)
    {
        var schedulerEvent = await _context.SchedulerEvent
            .FirstOrDefaultAsync(e => e.Id == eventId, cancellationToken);
        if (schedulerEvent is null) return SchedulerEventResult.Fail("no such event");

        // An event counts as over once it is cancelled or completed, or once its end time has
        // passed even if its status still says otherwise.
        if (schedulerEvent.Status is SchedulerEventStatus.Cancelled or SchedulerEventStatus.Completed
            || Now() >= schedulerEvent.EndUtcMs)
        {
            return SchedulerEventResult.Fail("this event is over");
        }

        // A null name becomes empty, so it fails the length check instead of throwing; trimming
        // comes before both checks, so "  Jam  " is stored as "Jam", length 3.
        var trimmed = (name ?? string.Empty).Trim();
        if (trimmed.Length == 0) return SchedulerEventResult.Fail("the event needs a name");
        if (trimmed.Length > 200) return SchedulerEventResult.Fail("the event's name can be at most 200 characters");

        // Null and whitespace-only descriptions both become null, so clearing a description stores
        // null rather than blanks.
        var describedAs = string.IsNullOrWhiteSpace(description) ? null : description!.Trim();
        if (describedAs is not null && describedAs.Length > 1000)
            return SchedulerEventResult.Fail("the event's description can be at most 1000 characters");

        // The name is compared exactly and case-sensitively, so changing only its case counts as a
        // rename.
        var renamed = trimmed != schedulerEvent.Name;
        // The stored description is normalized the same way before comparing, so a stored " notes
        // " against a new "notes" is not a change.
        var redescribed = describedAs != (string.IsNullOrWhiteSpace(schedulerEvent.Description) ? null : schedulerEvent.Description!.Trim());
        // Nothing changed, so nothing is logged or saved.
        if (!renamed && !redescribed) return SchedulerEventResult.Ok(eventId);

        // A non-admin's edit is not applied here: EditProblem may refuse it with a message;
        // otherwise the change goes out as a Rename request through RelayToAdministrator and
        // nothing is saved locally.
        if (!SchedulerAdministration.IsAdministrator(schedulerEvent))
        {
            var forbidden = await EditProblem(schedulerEvent, "rename it", cancellationToken);
            if (forbidden is not null) return SchedulerEventResult.Fail(forbidden);

            // The local participant may be null; it is passed on as found.
            var local = await _context.SchedulerParticipant
                .FirstOrDefaultAsync(participant => participant.IsLocal, cancellationToken);
            return await RelayToAdministrator(schedulerEvent, local, new SchedulerFederationRequestChangeDto
            {
                EventGuid = schedulerEvent.EventGuid,
                RequestingParticipant = SchedulerFederationClient.Describe(local),
                Kind = SchedulerFederationChangeKind.Rename,
                Name = trimmed,
                Description = describedAs
            }, cancellationToken);
        }

        // The old name is kept only for the activity message, since the field is overwritten next.
        var previous = schedulerEvent.Name;
        schedulerEvent.Name = trimmed;
        schedulerEvent.Description = describedAs;

        // A relayed rename is said for the one who asked.
        var musician = actor ?? await LocalName(cancellationToken);
        // When the name and description both change, the message mentions only the rename; counted
        // is true only when no actor was supplied.
        SchedulerActivity.Share(_context, schedulerEvent, SchedulerEventChangeType.Edited, musician,
            renamed
                ? $"{musician} renamed the event from \"{previous}\" to \"{trimmed}\""
                : $"{musician} changed the event's description",
            counted: actor is null, sharedByGuid: null);

        await _context.SaveChangesAsync(cancellationToken);
        hjk?.Nudge();
        return SchedulerEventResult.Ok(eventId);
    }

    public Task<SchedulerEventResult> CreatePartyLine(long eventId, string label, string page,
        CancellationToken cancellationToken = default) =>
        CreatePartyLine(eventId, label, page, actor: null, cancellationToken);

    /// <summary>
    /// Lets the event admin answer what they were asked when a participant
    /// turned up holding different Quamenia Core versions.
    /// </summary>
    public Task<SchedulerEventResult> AdmitParticipant(long eventId, long participantId,
        CancellationToken cancellationToken = default) =>
        DecideOnParticipant(eventId, participantId, admit: true, cancellationToken);

    /// <summary>
    /// Declines a participant who was waiting to be admitted, with the same
    /// effect as answering the question themselves by declining.
    /// </summary>
    public Task<SchedulerEventResult> DeclineParticipant(long eventId, long participantId,
        CancellationToken cancellationToken = default) =>
        DecideOnParticipant(eventId, participantId, admit: false, cancellationToken);

    /// <summary>
    /// Stores the event admin's answer about a participant held for its core versions.
    /// </summary>
    private async Task<SchedulerEventResult> DecideOnParticipant(
        long eventId, long participantId, bool admit, CancellationToken cancellationToken)
    {
        // Same shape as Rename, except that the admin check comes before the over check, so a
        // non-admin is told they are not the admin even on a finished event.
        var schedulerEvent = await _context.SchedulerEvent
            .FirstOrDefaultAsync(e => e.Id == eventId, cancellationToken);
        if (schedulerEvent is null) return SchedulerEventResult.Fail("no such event");
        if (!SchedulerAdministration.IsAdministrator(schedulerEvent))
            return SchedulerEventResult.Fail("only the event admin can admit or decline a participant");

        if (schedulerEvent.Status is SchedulerEventStatus.Cancelled or SchedulerEventStatus.Completed
            || Now() >= schedulerEvent.EndUtcMs)
        {
            return SchedulerEventResult.Fail("this event is over");
        }

        // The participant is loaded with the link so its name can go into the activity message.
        var eventParticipant = await _context.SchedulerEventParticipant
            .Include(s => s.Participant)
            .FirstOrDefaultAsync(
                s => s.SchedulerEventModelId == eventId && s.SchedulerParticipantModelId == participantId,
                cancellationToken);
        if (eventParticipant is null) return SchedulerEventResult.Fail("that participant is not in this event");
        // Admitting leaves the status at Held and sets the flag, so the flag check is what stops a
        // second admit or a later decline of the same participant.
        if (eventParticipant.InviteStatus != SchedulerParticipantInviteStatus.Held
            || eventParticipant.AdmittedDespiteMismatch)
        {
            return SchedulerEventResult.Fail("that participant is not waiting to be admitted");
        }

        // Not once it has started: a participant admitted now would be in a mesh
        // that had already been built without them.
        if (schedulerEvent.MeshFrozenAtUtcMs is not null || Now() >= schedulerEvent.StartUtcMs)
            return SchedulerEventResult.Fail(
                "the event has started, so it no longer admits a participant held out for its core versions");

        var name = await LocalName(cancellationToken);
        var who = eventParticipant.Participant?.Name ?? "a participant";
        // Versions are stored comma-separated; "a,b" reads as "a, b", and a null list reads as
        // empty.
        var versions = (eventParticipant.MismatchedCoreVersions ?? "").Replace(",", ", ");

        // Admitting only sets the flag; declining moves the invite to Rejected and stamps the
        // response time, as the participant's own decline would.
        if (admit)
        {
            eventParticipant.AdmittedDespiteMismatch = true;
        }
        else
        {
            eventParticipant.InviteStatus = SchedulerParticipantInviteStatus.Rejected;
            eventParticipant.RespondedAtUtcMs = Now();
        }
        SchedulerActivity.Note(_context, schedulerEvent, SchedulerEventChangeType.Mismatch, name,
            admit
                ? $"{name} admitted {who} despite its cores running Quamenia Core {versions}"
                : $"{name} declined {who}, whose cores run Quamenia Core {versions}");

        await _context.SaveChangesAsync(cancellationToken);
        hjk?.Nudge();
        return SchedulerEventResult.Ok(eventId);
    }

    /// <summary>
    /// Sets how the event handles participants whose Quamenia Core versions
    /// differ; only the event admin can change it.
    /// </summary>
    public async Task<SchedulerEventResult> SetMismatchedCorePolicy(
        long eventId, SchedulerMismatchedCorePolicy policy, CancellationToken cancellationToken = default)
    {
        // Values cast from an out-of-range integer are refused before any database read.
        if (!Enum.IsDefined(policy)) return SchedulerEventResult.Fail("unknown policy");

        var schedulerEvent = await _context.SchedulerEvent
            .FirstOrDefaultAsync(e => e.Id == eventId, cancellationToken);
        if (schedulerEvent is null) return SchedulerEventResult.Fail("no such event");
        if (!SchedulerAdministration.IsAdministrator(schedulerEvent))
            return SchedulerEventResult.Fail("only the event admin can change how mismatched core versions are handled");
        // Unlike Rename, there is no end-time check, so an event past its end but not yet marked
        // completed can still have its policy changed.
        if (schedulerEvent.Status is SchedulerEventStatus.Cancelled or SchedulerEventStatus.Completed)
            return SchedulerEventResult.Fail("this event is over");
        if (schedulerEvent.MismatchedCorePolicy == policy) return SchedulerEventResult.Ok(eventId);

        schedulerEvent.MismatchedCorePolicy = policy;
        SchedulerFederationIngestService.RosterChanged(schedulerEvent);
        var name = await LocalName(cancellationToken);
        // Admit and Decline have their own wording; any other defined value is described as "ask".
        SchedulerActivity.Note(_context, schedulerEvent, SchedulerEventChangeType.MismatchPolicyChanged, name,
            name + " set participants with other core versions to: " + policy switch
            {
                SchedulerMismatchedCorePolicy.Admit => "admit automatically",
                SchedulerMismatchedCorePolicy.Decline => "decline automatically",
                _ => "ask"
            });
        await _context.SaveChangesAsync(cancellationToken);
        hjk?.Nudge();
        return SchedulerEventResult.Ok(eventId);
    }

    /// <summary>
    /// Locks or unlocks the event; only the event admin can, and not once
    /// the event is over.
    /// </summary>
    public async Task<SchedulerEventResult> SetLock(long eventId, bool locked,
        CancellationToken cancellationToken = default)
    {
        var schedulerEvent = await _context.SchedulerEvent
            .FirstOrDefaultAsync(e => e.Id == eventId, cancellationToken);
        if (schedulerEvent is null) return SchedulerEventResult.Fail("no such event");
        if (!SchedulerAdministration.IsAdministrator(schedulerEvent))
            return SchedulerEventResult.Fail("only the event admin can lock or unlock the event");
        // As with the policy, only the status is checked, not the end time.
        if (schedulerEvent.Status is SchedulerEventStatus.Cancelled or SchedulerEventStatus.Completed)
            return SchedulerEventResult.Fail("this event is over");

        // Setting the lock it already has returns Ok with no activity entry.
        if (schedulerEvent.IsLocked == locked) return SchedulerEventResult.Ok(eventId);

        schedulerEvent.IsLocked = locked;
        var name = await LocalName(cancellationToken);
        // Counted is true because a lock change here is always the local admin's own.
        SchedulerActivity.Share(_context, schedulerEvent, SchedulerEventChangeType.LockChanged, name,
            locked
                ? name + " locked the event: only the event admin can edit it"
                : name + " unlocked the event: every participant can edit it",
            counted: true, sharedByGuid: null);
        await _context.SaveChangesAsync(cancellationToken);
        hjk?.Nudge();
        return SchedulerEventResult.Ok(eventId);
    }

    /// <summary>
    /// Cancels the event for everyone; only the event admin can.
    /// </summary>
    public Task<SchedulerEventResult> CancelEvent(long eventId, string? reason,
        CancellationToken cancellationToken = default) =>
        CancelEvent(eventId, reason, forEveryone: true, cancellationToken);

    /// <summary>
    /// The forEveryone flag is stored as given. Only an already cancelled event is a no-op, so a
    /// completed event can still be cancelled here.
    /// </summary>
    private async Task<SchedulerEventResult> CancelEvent(long eventId, string? reason, bool forEveryone,
        CancellationToken cancellationToken)
    {
        var schedulerEvent = await _context.SchedulerEvent
            .FirstOrDefaultAsync(e => e.Id == eventId, cancellationToken);
        if (schedulerEvent is null) return SchedulerEventResult.Fail("no such event");
        if (!SchedulerAdministration.IsAdministrator(schedulerEvent))
            return SchedulerEventResult.Fail("only the event admin can cancel the event; leave it instead");

        // A repeat cancel keeps the first CancelledForEveryone value rather than overwriting it.
        if (schedulerEvent.Status == SchedulerEventStatus.Cancelled) return SchedulerEventResult.Ok(eventId);

        schedulerEvent.Status = SchedulerEventStatus.Cancelled;
        schedulerEvent.CancelledForEveryone = forEveryone;
        // The reason may be null and is passed to the note as it is.
        SchedulerActivity.Note(_context, schedulerEvent, SchedulerEventChangeType.Cancelled,
            await LocalName(cancellationToken), reason);
        await _context.SaveChangesAsync(cancellationToken);
        hjk?.Nudge();
        return SchedulerEventResult.Ok(eventId);
    }

    /// <summary>
    /// Steps down as the event admin: an open event is handed to someone
    /// else where possible; a locked one, or one nobody takes over, is
    /// cancelled instead.
    /// </summary>
    private async Task<SchedulerEventResult> LeaveAsAdministrator(
        SchedulerEventModel schedulerEvent, CancellationToken cancellationToken)
    {
        // Already cancelled counts as success, so stepping down twice is harmless.
        if (schedulerEvent.Status == SchedulerEventStatus.Cancelled) return SchedulerEventResult.Ok(schedulerEvent.Id);
        if (schedulerEvent.Status == SchedulerEventStatus.Completed
            || Now() >= schedulerEvent.EndUtcMs)
        {
            return SchedulerEventResult.Fail("this event is over");
        }

        // Whether the event has started picks the reason text and, in the last fallback, whether
        // the cancellation is for everyone.
        var started = Now() >= schedulerEvent.StartUtcMs;
        var reason = started ? "the event admin left" : "the event admin left before the event started";

        // A locked event is never handed over; it is cancelled for everyone straight away.
        if (schedulerEvent.IsLocked)
            return await CancelEvent(schedulerEvent.Id!.Value, reason, true, cancellationToken);

        // A non-null result means HandOver settled the matter; null means nobody took over.
        var handedOver = await HandOver(schedulerEvent, cancellationToken);
        if (handedOver is not null) return handedOver;

        // Cancelled for everyone only before the start. With start at 1000 and now at 1500,
        // started is true and forEveryone is false.
        return await CancelEvent(schedulerEvent.Id!.Value, reason, !started, cancellationToken);
    }

    /// <summary>
    /// The name of this instance's own participant, for the activity trail.
    /// </summary>
    private async Task<string> LocalName(CancellationToken cancellationToken)
    {
        var local = await _context.SchedulerParticipant
            .FirstOrDefaultAsync(p => p.IsLocal, cancellationToken);
        // With no local participant, activity entries name "this participant".
        return local?.Name ?? "this participant";
    }

    /// <summary>
    /// Refuses an event Quamenia Core could not run.
    /// </summary>
    internal static string? ValidateStreamFormat(SchedulerEventModel schedulerEvent)
    {
        // Returns the first problem found, checking codec, then sample rate, then packet time;
        // null means every check passed.
        var codec = Utilities.StringToCodec(schedulerEvent.StreamCodec);
        if (codec is not (Codec.L16 or Codec.L24)) return "event streams must be L16 or L24";

        // Only these three rates pass; 88200 or 192000 is refused.
        switch (schedulerEvent.StreamSampleRate)
        {
            case 44100 or 48000 or 96000:
                break;
            default:
                return "event streams must be 44.1, 48 or 96 kHz";
        }

        // Packet times are in microseconds, so 1000 is 1 ms and 20000 is 20 ms.
        switch (schedulerEvent.StreamPacketTimeMicroseconds)
        {
            case 125 or 250 or 1000 or 4000 or 10000 or 20000:
                break;
            default:
                return "event streams need a standard packet time";
        }

        return null;
    }

    /// <summary>
    /// Whether a port base is still within this instance's port range and
    /// clear of every block held on it.
    /// </summary>
    private async Task<bool> PortBaseStillFree(AtherInstanceModel instance, int portBase,
        int blockSize, SchedulerEventModel forEvent, CancellationToken cancellationToken)
    {
        // The range test runs first, so a base outside the range is refused without querying held
        // blocks.
        if (!SchedulerPortMath.FitsInRange(portBase, blockSize, instance.SchedulerPortRangeStart,
                instance.SchedulerPortRangeEnd)) return false;
        // Each held entry's first item carries a base and size; the base is free only if it
        // overlaps none of them, and with nothing held it is free.
        var held = await HeldPortBlocks(instance.Id!.Value, forEvent, cancellationToken);
        return held.All(held => !SchedulerPortMath.BlocksOverlap(portBase, blockSize,
            held.Item1.PortBase, held.Item1.Size));
    }

    /// <summary>
    /// A free block of the given size within the instance's port range,
    /// clear of every held block, or null when there isn't one.
    /// </summary>
    private async Task<int?> AllocatePortBase(AtherInstanceModel instance, int blockSize,
        SchedulerEventModel forEvent, CancellationToken cancellationToken)
    {
        // Only the block parts of the held entries go to the allocator, which returns null when no
        // gap of blockSize fits.
        var held = await HeldPortBlocks(instance.Id!.Value, forEvent, cancellationToken);
        return SchedulerPortAllocator.Allocate(
            instance.SchedulerPortRangeStart, instance.SchedulerPortRangeEnd,
            blockSize, held.Select(held => held.Item1).ToList());
    }

    /// <summary>
    /// The audio address an instance offers the event on: the host of its
    /// gRPC address when peers can reach it, otherwise its declared audio
    /// interface address, otherwise nothing.
    /// </summary>
    internal static string ResolveAudioAddress(AtherInstanceModel instance)
    {
        // The gRPC host is preferred, but only from an absolute URI and only if peers could reach
        // it.
        if (Uri.TryCreate(instance.GrpcUri, UriKind.Absolute, out var grpcUri))
        {
            var host = HostAddress.BareHost(grpcUri);
            if (IsRoutableToPeers(host)) return host;
        }
        // The declared audio interface address is used only when the gRPC host is missing or
        // unreachable by peers.
        if (!string.IsNullOrWhiteSpace(instance.AudioInterfaceAddress)
            && IsRoutableToPeers(instance.AudioInterfaceAddress)) return instance.AudioInterfaceAddress!;

        // Callers get an empty string, not null, when neither address qualifies.
        return string.Empty;
    }

    /// <summary>
    /// <c>true</c> when a peer address can possibly be reached from
    /// another instance: not loopback, not a wildcard address, and not
    /// localhost.
    /// </summary>
    private static bool IsRoutableToPeers(string host)
    {
        if (string.IsNullOrWhiteSpace(host)) return false;
        if (IPAddress.TryParse(host, out var address))
        {
            return !IPAddress.IsLoopback(address)
                   && !address.Equals(IPAddress.Any)
                   && !address.Equals(IPAddress.IPv6Any);
        }
        // Any other hostname is accepted without resolving it; "LocalHost" is refused because the
        // comparison ignores case.
        return !host.Equals("localhost", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Clamps the start to now for immediate events, and rejects a window
    /// that has nothing left in it.
    /// </summary>
    private static string? WindowProblem(ref long startUtcMs, long endUtcMs)
    {
        // With now at 1000: start 500 and end 2000 clamp the start to 1000 and pass; end 900 fails
        // first; start 3000 with end 2000 fails the second check.
        var now = Now();
        if (endUtcMs <= now) return "the event's end has already passed";
        if (startUtcMs < now) startUtcMs = now;
        if (endUtcMs <= startUtcMs) return "the event must end after it starts";

        return null;
    }

    /// <summary>
    /// Milliseconds since the Unix epoch, the unit every stored time here uses.
    /// </summary>
    private static long Now() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

    /// <summary>
    /// The "N" format gives 32 hex digits with no hyphens.
    /// </summary>
    private static string NewEventGuid() => Guid.NewGuid().ToString("N");

    private static string NormalizeBaseUrl(string baseUrl)
    {
        var trimmed = baseUrl.Trim().TrimEnd('/');
        if (!trimmed.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
            && !trimmed.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
        {
            trimmed = "http://" + trimmed;
        }
        return trimmed;
    }

    /// <summary>
    /// Order-independent: pairs become "participant:guestId", are sorted ordinally and joined with
    /// commas, so [("b",2),("a",1)] gives "a:1,b:2". Duplicates stay, and no rows give an empty
    /// string.
    /// </summary>
    internal static string RowsSignature(IEnumerable<(string Participant, long GuestId)> rows) =>
        string.Join(",", rows.Select(r => $"{r.Participant}:{r.GuestId}")
            .OrderBy(r => r, StringComparer.Ordinal));
}
