using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.WebServer;

namespace ValbeLia.Services;

/// <summary>
/// A redundant leg is a second stream of the SAME audio, sent over a
/// different network path, so the audio survives when a path fails
/// (SMPTE ST 2022-7).
///
/// Because it is the same audio, it must travel with the primary: the same
/// core, the same session id and the same format.
/// </summary>
public static class RedundantLegs
{
    /// <summary>
    /// Counts legs only, not the primary. LegLetter maps leg index 0 to "B", so three legs take the
    /// letters B, C and D.
    /// </summary>
    public const int MaxLegsPerStream = 3;

    public static bool IsLeg(InboundStreamModel stream)
        => stream.RedundantOfInboundStreamId.HasValue;

    /// <summary>
    /// The letter for a leg: B, C, D, ...
    /// </summary>
    public static string LegLetter(int legIndex)
        => ((char)('B' + legIndex)).ToString();

    /// <summary>
    /// Why <paramref name="item"/> can't be saved as it is, or null when it
    /// can. A stream that is not a leg must not share its session id with
    /// another primary stream on the same core. A leg must point at an
    /// existing primary on the same core with the same format, and on
    /// success it takes over the primary's session id and version.
    /// </summary>
    public static async Task<string> ProblemAsync(AppDbContext context, InboundStreamModel item, CancellationToken ct = default)
    {
        // Legs are left out of this search because they carry their primary's session id on
        // purpose.
        if (!item.RedundantOfInboundStreamId.HasValue)
        {
            var conflict = await context.InboundStream.AsNoTracking()
                .Where(s => s.AtherInstanceAudioNetworkConfigurationModelId == item.AtherInstanceAudioNetworkConfigurationModelId
                         && s.SessionId == item.SessionId
                         && s.RedundantOfInboundStreamId == null
                         && s.Id != item.Id)
                .Select(s => s.StreamName)
                .FirstOrDefaultAsync(ct);

            if (conflict != null)
                return $"Session id {item.SessionId} is already used by {conflict} on this core. " +
                       $"To receive it over a second network path, make this stream a redundant leg of {conflict}.";

            return null;
        }

        var primaryId = item.RedundantOfInboundStreamId.Value;

        // Checked before the lookup, which would otherwise find the stream itself as its primary.
        if (item.Id.HasValue && item.Id.Value == primaryId)
            return "A stream can't be a redundant leg of itself.";

        var primary = await context.InboundStream.AsNoTracking()
            .FirstOrDefaultAsync(s => s.Id == primaryId, ct);

        if (primary == null)
            return "The stream this redundant leg belongs to was not found.";

        if (primary.AtherInstanceAudioNetworkConfigurationModelId != item.AtherInstanceAudioNetworkConfigurationModelId)
            return "A redundant leg must be on the same core as its primary stream, and " + primary.StreamName + " is on another core.";

        // With the next check, this keeps redundancy one level deep, with no leg of a leg.
        if (primary.RedundantOfInboundStreamId.HasValue)
            return primary.StreamName + " is itself a redundant leg. Choose the primary stream instead.";

        if (item.Id.HasValue && await context.InboundStream.AnyAsync(s => s.RedundantOfInboundStreamId == item.Id, ct))
            return "This stream has redundant legs of its own, so it can't become a leg of another stream.";

        if (AvbSettingsJsonHelper.IsAvb(item.MediaTransport) || AvbSettingsJsonHelper.IsAvb(primary.MediaTransport))
            return "AVB streams can't have SMPTE 2022-7 redundant legs.";

        // The codec matches ignoring case. Sample rate and packet time must match exactly.
        if (primary.SampleRate != item.SampleRate
            || primary.PacketTimeMicroseconds != item.PacketTimeMicroseconds
            || !string.Equals(primary.Codec, item.Codec, StringComparison.OrdinalIgnoreCase))
            return $"A redundant leg must have the same format as {primary.StreamName}: {primary.Codec}, {primary.SampleRate} Hz, {primary.PacketTimeMicroseconds} us packets.";

        // The stream itself is not counted. Re-saving one of three legs gives 2 and passes, while
        // a new fourth leg gives 3 and is refused.
        var legCount = await context.InboundStream
            .CountAsync(s => s.RedundantOfInboundStreamId == primaryId && s.Id != item.Id, ct);

        if (legCount >= MaxLegsPerStream)
            return $"{primary.StreamName} already has {legCount} redundant legs, the most a stream can have.";

        // Written only after every check passes, so a refused item keeps the values it came with.
        item.SessionId = primary.SessionId;
        item.SessionVersion = primary.SessionVersion;
        item.IntrameshGlobal = false;
        return null;
    }

    /// <summary>
    /// Copies the primary's settings onto every leg, so every leg stays in
    /// step with its primary.
    /// </summary>
    public static async Task FollowPrimaryAsync(AppDbContext context, InboundStreamModel primary, CancellationToken ct = default)
    {
        // A primary that is not yet saved can have no legs pointing at it.
        if (!primary.Id.HasValue)
            return;

        // The legs are tracked, so these changes are stored by the caller's next SaveChanges, not
        // here.
        var legs = await context.InboundStream
            .Where(s => s.RedundantOfInboundStreamId == primary.Id)
            .ToListAsync(ct);

        foreach (var leg in legs)
        {
            leg.SessionId = primary.SessionId;
            leg.SessionVersion = primary.SessionVersion;
            leg.SampleRate = primary.SampleRate;
            leg.Codec = primary.Codec;
            leg.PacketTimeMicroseconds = primary.PacketTimeMicroseconds;
            leg.IntrameshGlobal = false;
        }
    }
}
