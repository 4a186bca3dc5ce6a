/*
 * Serves create, read, update and delete calls for duplex stream records, each of which belongs to
 * a parent configuration id. Create and replace first run Problem, which returns the first failed
 * check as a sentence for the user, or null; nothing is written unless it returns null. Replace
 * and delete hand owner keys to AudioEntityOwnership for both channel types, outbound then
 * inbound. They then save once, so the stream change and those ownership calls go to the database
 * together. A session id may be used by only one stream per parent, counting duplex, inbound and
 * outbound streams.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Services;
using ValbeLia.Services.Networking;
using System.Net;
namespace ValbeLia.WebServer.Controllers;
[ApiController]
[Route("api/[controller]/[Action]")]
public class DuplexStreamController : ControllerBase
{
    private AppDbContext _dbcontext;

    /// <summary>
    /// Upper bound for NumberOfChannels in Problem; the lower bound there is 1.
    /// </summary>
    public const int MaxChannels = 2;

    public DuplexStreamController(AppDbContext context)
    {
        _dbcontext = context;
    }

    [Authorize(Policy = "OutboundStreams_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<IEnumerable<DuplexStreamModel>>> GetItemsByParent(long id)
    {
        // A parent with no streams, or an unknown parent id, gives an empty list rather than
        // NotFound.
        var items = await _dbcontext.DuplexStream.Where(d => d.AtherInstanceAudioNetworkConfigurationModelId == id).ToListAsync();

        return items;
    }

    [Authorize(Policy = "OutboundStreams_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<DuplexStreamModel>> GetItem(long id)
    {
        var item = await _dbcontext.DuplexStream.FindAsync(id);

        return item != null ? item : NotFound();
    }

    [Authorize(Policy = "OutboundStreams_Write")]
    [HttpPost]
    public async Task<ActionResult<DuplexStreamModel>> PostItem([FromBody] DuplexStreamModel item)
    {
        if (await Problem(item) is { } problem)
            return BadRequest(problem);

        // Any ProvisionedAt sent by the client is overwritten here.
        item.ProvisionedAt = Utilities.ProvisionedAtNow();
        _dbcontext.DuplexStream.Add(item);
        await _dbcontext.SaveChangesAsync();
        return CreatedAtAction(nameof(PostItem), new { id = item.Id }, item);
    }

    [Authorize(Policy = "OutboundStreams_Write")]
    [HttpPut("{id:long}")]
    public async Task<IActionResult> PutItem(long id, [FromBody] DuplexStreamModel item)
    {
        if (id != item.Id)
            return BadRequest();

        // Read without tracking because item, which has the same key, is attached at the Modified
        // step below; EF Core refuses to track two instances with one key.
        var stored = await _dbcontext.DuplexStream
            .AsNoTracking()
            .FirstOrDefaultAsync(d => d.Id == id);
        if (stored == null)
            return NotFound();

        // Runs after the existence check, so an unknown id answers 404 before any validation
        // message.
        if (await Problem(item) is { } problem)
            return BadRequest(problem);

        // Keeps the original provisioning time whatever the body carried.
        item.ProvisionedAt = stored.ProvisionedAt;
        _dbcontext.Entry(item).State = EntityState.Modified;

        // The old key comes from the stored row and the new key from the body. For example, moving
        // session 5 to 7 under one parent passes (parent, OutboundChannel, 5) and (parent,
        // OutboundChannel, 7), then the same for InboundChannel.
        foreach (var type in ChannelTypes)
            await AudioEntityOwnership.FollowAsync(
                _dbcontext,
                ChannelsOf(stored, type),
                ChannelsOf(item, type));
        // One save commits the modified stream together with the ownership calls above.
        await _dbcontext.SaveChangesAsync();

        return NoContent();
    }

    [Authorize(Policy = "OutboundStreams_Write")]
    [HttpDelete("{id:long}")]
    public async Task<IActionResult> DeleteItem(long id)
    {
        var item = await _dbcontext.DuplexStream.FindAsync(id);
        if (item == null)
            return NotFound();

        _dbcontext.DuplexStream.Remove(item);

        // Ownership for both channel types is released in the same unit of work as the removal.
        foreach (var type in ChannelTypes)
            await AudioEntityOwnership.ReleaseAsync(
                _dbcontext,
                ChannelsOf(item, type));
        await _dbcontext.SaveChangesAsync();

        return NoContent();
    }

    /// <summary>
    /// The owner key is the parent id, the channel type and the session id converted to uint.
    /// </summary>
    private static AudioEntityOwnerKey ChannelsOf(DuplexStreamModel stream, EntityType type) =>
        new(stream.AtherInstanceAudioNetworkConfigurationModelId,
            type,
            (uint)stream.SessionId);

    /// <summary>
    /// Order here sets the order of the ownership calls in PutItem and DeleteItem.
    /// </summary>
    private static readonly EntityType[] ChannelTypes = [EntityType.OutboundChannel, EntityType.InboundChannel];

    /// <summary>Null when the model may be saved as is; otherwise the one sentence the user reads.</summary>
    private async Task<string?> Problem(DuplexStreamModel item)
    {
        if (string.IsNullOrWhiteSpace(item.StreamName))
            return "A duplex stream needs a name.";

        if (item.NumberOfChannels < 1 || item.NumberOfChannels > MaxChannels)
            return "A duplex stream is mono or stereo: 1 or 2 channel pairs.";

        // For AVB the IP parse checks are skipped and the AVB JSON is validated instead; the
        // boolean passed is true for the receive side and false for the send side.
        var isAvb = AvbSettingsJsonHelper.IsAvb(item.MediaTransport);

        if (!isAvb && !IPAddress.TryParse(item.ReceiveAddress, out _))
            return "The receive address must be an IP address.";
        if (!isAvb && !IPAddress.TryParse(item.SendAddress, out _))
            return "The send destination must be an IP address.";

        if (isAvb &&
            !AvbSettingsJsonHelper.IsValid(item.ReceiveAvbSettingsJson, true, out var avbReceiveProblem))
            return $"Receive side: {avbReceiveProblem}";
        if (isAvb &&
            !AvbSettingsJsonHelper.IsValid(item.SendAvbSettingsJson, false, out var avbSendProblem))
            return $"Send side: {avbSendProblem}";

        // The ?? chain returns the first non-null message, checking receive, then send, then
        // multicast sender address.
        if ((NetworkPolicy.RejectIpv6(item.ReceiveAddress)
            ?? NetworkPolicy.RejectIpv6(item.SendAddress)
            ?? NetworkPolicy.RejectIpv6(item.MulticastSenderIp)) is { } ipv6Problem)
            return ipv6Problem;

        if (item.ReceivePort is < 0 or > 65535 || item.SendPort is < 0 or > 65535)
            return "Ports run from 0 to 65535.";

        // SRT and security JSON are checked whatever the transport.
        if (!SrtSettingsJsonHelper.IsValid(item.ReceiveSrtSettingsJson, out var receiveSrtProblem))
            return $"Invalid SRT settings on the receive side: {receiveSrtProblem}";
        if (!SrtSettingsJsonHelper.IsValid(item.SendSrtSettingsJson, out var sendSrtProblem))
            return $"Invalid SRT settings on the send side: {sendSrtProblem}";

        if (!StreamSecurityJsonHelper.IsValid(item.ReceiveSecurityJson, out var receiveSecurityProblem))
            return $"Receive side: {receiveSecurityProblem}";
        if (!StreamSecurityJsonHelper.IsValid(item.SendSecurityJson, out var sendSecurityProblem))
            return $"Send side: {sendSecurityProblem}";

        var junction = item.AtherInstanceAudioNetworkConfigurationModelId;
        var session = item.SessionId;
        // The duplex query skips rows with item's own Id, so an update does not clash with itself.
        // The inbound and outbound tables have no such exclusion. || stops at the first table that
        // reports a match.
        var taken =
            await _dbcontext.DuplexStream.AnyAsync(d =>
                d.AtherInstanceAudioNetworkConfigurationModelId == junction
                && d.SessionId == session
                && d.Id != item.Id)
            || await _dbcontext.InboundStream.AnyAsync(s =>
                s.AtherInstanceAudioNetworkConfigurationModelId == junction
                && s.SessionId == session)
            || await _dbcontext.OutboundStream.AnyAsync(s =>
                s.AtherInstanceAudioNetworkConfigurationModelId == junction
                && s.SessionId == session);
        return taken ? $"Session id {session} is already used by another stream on this core." : null;
    }
}
