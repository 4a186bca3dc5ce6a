/*
 * Serves list, create, replace and delete requests for video file records that belong to a parent
 * configuration, identified by AtherInstanceAudioNetworkConfigurationModelId. Create and update
 * both run Normalise and then Problem before writing anything, and the first message Problem
 * returns becomes a 400 response. Update loads the stored record with its destinations, copies the
 * posted values onto it, keeps its original ProvisionedAt, and replaces every stored destination
 * with new rows built from the request.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Services;

namespace ValbeLia.WebServer.Controllers
{
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class VideoFileController : ControllerBase
    {
        /// <summary>
        /// Compared case-insensitively against the end of FileName, so "Clip.MP4" passes and
        /// "clip.avi" fails.
        /// </summary>
        private static readonly string[] Extensions = [".mp4", ".m4v", ".mov", ".mkv", ".webm", ".mk3d"];

        private AppDbContext _context;

        public VideoFileController(AppDbContext context)
        {
            _context = context;
        }

        [Authorize(Policy = "AudioFiles_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<IEnumerable<VideoFileModel>>> GetItemsByParent(long id)
        {
            // Destinations are loaded so that each returned record carries its list. An unknown
            // parent id gives an empty list rather than 404.
            var localFilter = await _context.VideoFile
                .Include(v => v.DestinationAddresses)
                .Where(v => v.AtherInstanceAudioNetworkConfigurationModelId == id)
                .OrderBy(v => v.StreamName)
                .ToListAsync();
            return localFilter;
        }

        [Authorize(Policy = "AudioFiles_Write")]
        [HttpPost]
        public async Task<ActionResult<VideoFileModel>> PostItem([FromBody] VideoFileModel item)
        {
            // Clearing the key before Problem runs means the session-id conflict check excludes no
            // stored record.
            item.Id = null;
            Normalise(item);
            var localProblem = await Problem(item);
            if (localProblem != null)
            {
                return BadRequest(localProblem);
            }
            // Clearing the nested destinations' ids too leaves key assignment to the database
            // rather than the client.
            item.ProvisionedAt = Utilities.ProvisionedAtNow();
            foreach (var a in item.DestinationAddresses ?? [])
            {
                a.Id = null;
            }
            _context.VideoFile.Add(item);
            await _context.SaveChangesAsync();
            // The returned id is the key the database assigned during SaveChangesAsync.
            return CreatedAtAction(nameof(PostItem), new { id = item.Id }, item);
        }

        [Authorize(Policy = "AudioFiles_Write")]
        [HttpPut("{id:long}")]
        public async Task<IActionResult> PutItem(long id, [FromBody] VideoFileModel item)
        {
            // A body whose Id is null never matches the route id, so it is rejected here.
            if (id != item.Id)
            {
                return BadRequest();
            }
            Normalise(item);
            // Validation runs before the lookup, so an invalid body sent for a missing id gets
            // 400, not 404.
            var localProblem = await Problem(item);
            if (localProblem != null)
            {
                return BadRequest(localProblem);
            }
            var localExisting = await _context.VideoFile
                .Include(v => v.DestinationAddresses)
                .FirstOrDefaultAsync(v => v.Id == id);
            if (localExisting == null)
            {
                return NotFound();
            }
            // SetValues copies every matching scalar property from the body, ProvisionedAt
            // included, so the stored value is saved here and restored afterwards.
            var localProvisionedAt = localExisting.ProvisionedAt;
            _context.Entry(localExisting).CurrentValues.SetValues(item);
            localExisting.ProvisionedAt = localProvisionedAt;
            // Destinations are replaced, not merged: old rows are deleted and each posted entry
            // becomes a new row tied to the route id, with a null InterfaceAddress stored as an
            // empty string.
            _context.VideoFileDestination.RemoveRange(localExisting.DestinationAddresses ?? []);
            foreach (var a in item.DestinationAddresses ?? [])
            {
                _context.VideoFileDestination.Add(new VideoFileDestinationModel
                {
                    Id = null,
                    VideoFileModelId = id,
                    IpAddress = a.IpAddress,
                    Port = a.Port,
                    InterfaceAddress = a.InterfaceAddress ?? string.Empty,
                    TransportProtocol = a.TransportProtocol,
                    TcpRole = a.TcpRole,
                    SrtSettingsJson = a.SrtSettingsJson,
                    SecurityJson = a.SecurityJson
                });
            }
            // The scalar update, deletions and inserts are all written by this single save.
            await _context.SaveChangesAsync();
            return NoContent();
        }

        [Authorize(Policy = "AudioFiles_Write")]
        [HttpDelete("{id:long}")]
        public async Task<IActionResult> DeleteItem(long id)
        {
            // Looks the record up by primary key; an unknown id gives 404.
            var localItem = await _context.VideoFile.FindAsync(id);
            if (localItem == null)
            {
                return NotFound();
            }
            _context.VideoFile.Remove(localItem);
            await _context.SaveChangesAsync();
            return NoContent();
        }

        /// <summary>
        /// Trimming turns a whitespace-only FileName into "", which Problem's empty check then
        /// rejects. A blank SendCodec becomes null, which Problem reads as sending the file
        /// unchanged.
        /// </summary>
        private static void Normalise(VideoFileModel item)
        {
            item.FileName = (item.FileName ?? string.Empty).Trim();
            item.SendCodec = string.IsNullOrWhiteSpace(item.SendCodec) ? null : item.SendCodec;
        }

        /// <summary>
        /// Returns the first failed check's message, or null when every check passes. The database
        /// is queried only after all local checks succeed.
        /// </summary>
        private async Task<string?> Problem(VideoFileModel item)
        {
            if (string.IsNullOrWhiteSpace(item.StreamName))
            {
                return "A video file needs a name.";
            }
            // Accepts 1 to uint.MaxValue, so 0 and 4294967296 are both rejected.
            if (item.SessionId is <= 0 or > uint.MaxValue)
            {
                return "Enter a session id from 1 to 4294967295.";
            }
            if (string.IsNullOrEmpty(item.FileName))
            {
                return "Choose a file from the core's video library.";
            }
            // A name only, never a path.
            if (item.FileName.Contains('/') || item.FileName.Contains('\\')
                || !Extensions.Any(e => item.FileName.EndsWith(e, StringComparison.OrdinalIgnoreCase)))
            {
                // Rejects a name containing either slash, and any name without one of the listed
                // extensions.
                return "Choose an .mp4, .m4v, .mov, .mkv or .webm file from the core's video library.";
            }
            if (item.SendCodec != null && !VideoMapping.IsKnownCodec(item.SendCodec))
            {
                return "Choose VC-2, H.264, H.265 or ST 2110-20, or send the file as it is.";
            }
            if (item.BitrateKbps < 0 || item.Gop < 0)
            {
                return "Bitrate and GOP can't be negative.";
            }
            // Frame format is checked only when re-encoding; the last argument tells FormatProblem
            // whether the codec is "Raw", in any letter case.
            if (item.SendCodec != null)
            {
                var localFormatProblem = VideoMapping.FormatProblem(item.Width, item.Height,
                    item.FpsNum, item.FpsDen, item.Sampling, item.BitDepth,
                    string.Equals(item.SendCodec, "Raw", StringComparison.OrdinalIgnoreCase));
                if (localFormatProblem != null)
                {
                    return localFormatProblem;
                }
            }
            // Destinations are checked in order, and the first invalid one ends validation.
            foreach (var a in item.DestinationAddresses ?? [])
            {
                if (!System.Net.IPAddress.TryParse(a.IpAddress, out _))
                {
                    return "Each destination must be an IP address.";
                }
                var localIpv6Problem = ValbeLia.Services.Networking.NetworkPolicy.RejectIpv6(a.IpAddress);
                if (localIpv6Problem != null)
                {
                    return localIpv6Problem;
                }
                if (a.Port is < 0 or > 65535)
                {
                    return "Ports run from 0 to 65535.";
                }
                if (!SrtSettingsJsonHelper.IsValid(a.SrtSettingsJson, out var localSrtProblem))
                {
                    return "Invalid SRT settings: " + localSrtProblem;
                }
                if (!StreamSecurityJsonHelper.IsValid(a.SecurityJson, out var localSecurityProblem))
                {
                    return localSecurityProblem;
                }
            }

            // Look at existing video files and check for session id conflicts
            var localConflict = await _context.VideoFile.AnyAsync(v =>
                v.AtherInstanceAudioNetworkConfigurationModelId
                    == item.AtherInstanceAudioNetworkConfigurationModelId
                && v.SessionId == item.SessionId && v.Id != item.Id);
            // A clash means another record under the same parent already uses this session id. On
            // update, item.Id equals the route id, so the record does not clash with itself.
            return localConflict
                ? $"Session id {item.SessionId} is already used by another video file on this core."
                : null;
        }
    }
}
