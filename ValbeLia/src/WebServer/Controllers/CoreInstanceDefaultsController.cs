/*
 * Stores and serves the defaults used for new core instances as a single database row. GET returns
 * the first stored row, or an unsaved model with a default Id when the table is empty. PUT
 * validates the body with Problem, checks that any referenced partition exists, and then either
 * inserts the row or overwrites the existing one, so the table keeps at most one row through this
 * path.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Services;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]/[Action]")]
public class CoreInstanceDefaultsController : ControllerBase
{
    private readonly AppDbContext _context;

    public CoreInstanceDefaultsController(AppDbContext context)
    {
        _context = context;
    }

    [Authorize]
    [HttpGet]
    public async Task<ActionResult<CoreInstanceDefaultsModel>> GetDefaults()
    {
        // The query is read-only and is not tracked by the context.
        var defaults = await _context.CoreInstanceDefaults.AsNoTracking().FirstOrDefaultAsync();
        return defaults ?? new CoreInstanceDefaultsModel { Id = default };
    }

    [Authorize(Policy = "SystemSettings_Write")]
    [HttpPut]
    public async Task<ActionResult<CoreInstanceDefaultsModel>> SaveDefaults([FromBody] CoreInstanceDefaultsModel defaults)
    {
        var problem = Problem(defaults);
        if (problem != null) return BadRequest(problem);
        // A null DefaultPartitionId skips this check.
        if (defaults.DefaultPartitionId is long partitionId && !await _context.Partition.AnyAsync(p => p.Id == partitionId))
            return BadRequest("The default partition no longer exists.");

        var stored = await _context.CoreInstanceDefaults.FirstOrDefaultAsync();
        if (stored == null)
        {
            // The Id is reset so the insert does not use an Id supplied by the client.
            defaults.Id = default;
            _context.CoreInstanceDefaults.Add(defaults);
        }
        else
        {
            // The stored key is copied onto the incoming model so SetValues copies every other
            // property but leaves the primary key unchanged.
            defaults.Id = stored.Id;
            _context.Entry(stored).CurrentValues.SetValues(defaults);
        }
        await _context.SaveChangesAsync();
        // After an update, the tracked entity that was saved is returned.
        return stored ?? defaults;
    }

    /// <summary>
    /// These are the only accepted packet times, in microseconds.
    /// </summary>
    static readonly int[] PacketTimes = { 125, 250, 1000, 4000, 10000, 20000 };

    static string? Problem(CoreInstanceDefaultsModel defaults)
    {
        bool avb = AvbSettingsJsonHelper.IsAvb(defaults.MediaTransport);
        if (!avb && !string.Equals(defaults.MediaTransport, "Aes67", StringComparison.OrdinalIgnoreCase))
            return "Media transport must be AES67 or AVB.";
        if (Array.IndexOf(PacketTimes, defaults.PacketTimeMicroseconds) < 0)
            return "Packet time must be one of 125, 250, 1000, 4000, 10000 or 20000 microseconds.";
        // The SR class is checked even when the transport is AES67.
        if (defaults.AvbSrClass is not "A" and not "B") return "AVB SR class must be A or B.";
        if (!VideoMapping.IsKnownCodec(defaults.VideoCodec))
            return "Choose VC-2, H.264, H.265 or ST 2110-20 for the default video codec.";
        string? videoProblem = ValbeLia.Services.VideoMapping.FormatProblem(defaults.VideoWidth, defaults.VideoHeight,
            defaults.VideoFpsNum, defaults.VideoFpsDen, defaults.VideoSampling, defaults.VideoBitDepth, false);
        if (videoProblem != null) return videoProblem;
        if (defaults.AvbContainerBits is not (0 or 16 or 24 or 32))
            return "AVB sample container must be automatic, 16, 24 or 32 bits.";
        if (avb && defaults.Codec is not ("L16" or "L24")) return "AVB carries L16 or L24 audio only.";
        if (avb)
        {
            int classPeriod = defaults.AvbSrClass == "A" ? 125 : 250;
            // The cast to long keeps the product from overflowing. At 48000 Hz on class A,
            // 48000×125 = 6,000,000, which is exactly 6 samples. At 44100 Hz it gives 5,512,500,
            // so that rate is rejected.
            if ((long)defaults.SampleRate * classPeriod % 1_000_000 != 0)
                return $"{defaults.SampleRate} Hz is not a whole number of samples per {classPeriod} us AVB class interval.";
            int classLimit = defaults.AvbSrClass == "A" ? 2000 : 50000;
            // Class A accepts 125, 250 and 1000 but rejects 4000 and above. Class B's limit of
            // 50000 accepts every allowed packet time.
            if (defaults.PacketTimeMicroseconds >= classLimit)
                return $"AVB class {defaults.AvbSrClass} needs a packet time under {classLimit} us.";
        }
        return null;
    }
}
