/*
 * Serves create, read, update and delete HTTP endpoints for video recording rows that belong to
 * one parent id. Create and update both run Normalise and then Problem before anything is saved,
 * so validation sees canonical values. Problem also queries the same database context to keep
 * session ids unique among rows that share a parent. Update copies the body over the stored row
 * but keeps its original ProvisionedAt.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ValbeLia.Models;
using Microsoft.AspNetCore.Authorization;
using ValbeLia.Services;


namespace ValbeLia.WebServer.Controllers
{
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class VideoRecordingController(AppDbContext context) : ControllerBase
    {
        AppDbContext _context = context;

        [Authorize(Policy = "AudioRecordings_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<IEnumerable<VideoRecordingModel>>> GetItemsByParent(long id)
        {
            // Returns the parent's recordings sorted by name, or an empty list when the parent has
            // none.
            return await _context.VideoRecording
                .Where(v => v.AtherInstanceAudioNetworkConfigurationModelId == id)
                .OrderBy(v => v.RecordingName)
                .ToListAsync();
        }

        [Authorize(Policy = "AudioRecordings_Write")]
        [HttpPost]
        public async Task<ActionResult<VideoRecordingModel>> PostItem([FromBody] VideoRecordingModel item)
        {
            // Normalise runs before Problem so the checks see trimmed names and canonical casing.
            // The id is cleared first so the uniqueness check compares against every stored row.
            item.Id = null;
            Normalise(item);
            if (await Problem(item) is string failure)
                return BadRequest(failure);

            // The server sets ProvisionedAt rather than taking it from the body.
            item.ProvisionedAt = Utilities.ProvisionedAtNow();
            _context.VideoRecording.Add(item);
            await _context.SaveChangesAsync();
            return CreatedAtAction(nameof(PostItem), new { id = item.Id }, item);
        }


        ///////////////////////////////////////////////////////////////////////////
        ///////////////////////////////////////////////////////////////////////////
        ///////////////////////////////////////////////////////////////////////////

        [Authorize(Policy = "AudioRecordings_Write")]
        [HttpPut("{id:long}")]
        public async Task<IActionResult> PutItem(long id, [FromBody] VideoRecordingModel item)
        {
            // The route id must match the body id, so a body with no id is rejected here.
            if (id != item.Id)
                return BadRequest();

            Normalise(item);
            if (await Problem(item) is string failure)
                return BadRequest(failure);

            // Validation runs before this lookup, so an invalid body for a missing id gets
            // BadRequest rather than NotFound.
            var v = await _context.VideoRecording.FirstOrDefaultAsync(v => v.Id == id);
            if (v == null)
                return NotFound();

            // SetValues copies every body property, ProvisionedAt included, so the stored value is
            // saved first and written back afterwards.
            var provisionedAt = v.ProvisionedAt;
            _context.Entry(v).CurrentValues.SetValues(item);
            v.ProvisionedAt = provisionedAt;
            await _context.SaveChangesAsync();

            return NoContent();
        }


        ///////////////////////////////////////////////////////////////////////////
        ///////////////////////////////////////////////////////////////////////////
        ///////////////////////////////////////////////////////////////////////////

        [Authorize(Policy = "AudioRecordings_Write")]
        [HttpDelete("{id:long}")]
        public async Task<IActionResult> DeleteItem(long id)
        {
            // FindAsync looks up by primary key.
            var v = await _context.VideoRecording.FindAsync(id);
            if (v == null)
                return NotFound();

            _context.VideoRecording.Remove(v);
            await _context.SaveChangesAsync();

            return NoContent();
        }


        ///////////////////////////////////////////////////////////////////////////
        ///////////////////////////////////////////////////////////////////////////
        ///////////////////////////////////////////////////////////////////////////

        static readonly string[] Containers = ["Mkv", "Mp4", "WebM"];

        /// <summary>
        /// Holds the only accepted source kinds, in canonical casing; Problem rejects any value not
        /// listed here.
        /// </summary>
        static readonly string[] SourceKinds = ["InboundStream", "File", "Webcam"];

        static void Normalise(VideoRecordingModel item)
        {
            item.RecordingName = (item.RecordingName ?? string.Empty).Trim();
            // A blank codec becomes null, which means no encoding settings; the block at the end
            // of this method depends on that.
            item.Codec = string.IsNullOrWhiteSpace(item.Codec) ? null : item.Codec;

            // Matching ignores case, so "mp4" becomes "Mp4", while an unknown or missing container
            // such as "avi" falls back to "Mkv".
            item.Container = Containers.FirstOrDefault(c =>
                string.Equals(c, item.Container, StringComparison.OrdinalIgnoreCase)) ?? "Mkv";

            // A codec found in VideoMapping.Codecs takes its canonical casing; an unknown one is
            // kept as sent so ContainerCodecProblem can report it.
            item.Codec = item.Codec == null ? null
                : VideoMapping.Codecs.FirstOrDefault(c =>
                    string.Equals(c, item.Codec, StringComparison.OrdinalIgnoreCase)) ?? item.Codec;

            // An unknown kind is kept as sent and null becomes empty, and both then fail the
            // SourceKinds check in Problem.
            item.SourceKind = SourceKinds.FirstOrDefault(k =>
                string.Equals(k, item.SourceKind, StringComparison.OrdinalIgnoreCase)) ?? item.SourceKind ?? string.Empty;

            // With no codec, the format fields are reset to fixed values so the row carries none,
            // and Problem skips FormatProblem for it.
            if (item.Codec == null)
            {
                item.Width = 0;
                item.Height = 0;
                item.FpsNum = 0;
                item.FpsDen = 1;
                item.BitrateKbps = 0;
                item.Gop = 0;
            }
        }

        async Task<string?> Problem(VideoRecordingModel item)
        {
            if (string.IsNullOrWhiteSpace(item.RecordingName))
                return "A video recording needs a name.";

            // The session id must fit an unsigned 32-bit value, and zero is not allowed.
            if (item.SessionId is <= 0 or > uint.MaxValue)
                return "Enter a session id from 1 to 4294967295.";

            if (!SourceKinds.Contains(item.SourceKind))
                return "Record a video inbound stream, a video file or a webcam.";

            if (item.SourceSessionId is <= 0 or > uint.MaxValue)
                return "Choose what to record.";

            if (VideoMapping.ContainerCodecProblem(item.Container, item.Codec) is string container)
                return container;

            // 1440 is the number of minutes in a day, and 0 is accepted.
            if (item.SplitMinutes is < 0 or > 1440)
                return "Split files every 0 to 1440 minutes.";

            if (item.SplitMegabytes < 0)
                return "The split size can't be negative.";

            if (item.BitrateKbps < 0 || item.Gop < 0)
                return "Bitrate and GOP can't be negative.";

            if (item.Codec != null &&
                VideoMapping.FormatProblem(item.Width, item.Height, item.FpsNum, item.FpsDen, null, 0, false) is string format)
                return format;

            // Session ids are unique per parent; excluding the row's own id lets an update keep
            // its current session id.
            return await _context.VideoRecording.AnyAsync(v =>
                    v.AtherInstanceAudioNetworkConfigurationModelId == item.AtherInstanceAudioNetworkConfigurationModelId &&
                    v.SessionId == item.SessionId && v.Id != item.Id)
                ? $"Session id {item.SessionId} is already used by another video recording on this core."
                : null;
        }
    }
}
