/*
 * Serves create, read, update and delete HTTP endpoints for webcam rows under a parent id. It
 * follows the same Normalise, Problem and save sequence as the other record controllers. Problem
 * checks names, size and frame rate, session-id uniqueness per parent, and whether another enabled
 * webcam on the same parent already claims the same camera.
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
    public class WebcamController(AppDbContext context) : ControllerBase
    {
        AppDbContext _context = context;

        // GET: api/Webcam/GetItemsByParent/5
        // Finds all of the WebcamModels where 5 == WebcamModel.AtherInstanceAudioNetworkConfigurationModelId
        [Authorize(Policy = "InboundStreams_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<IEnumerable<WebcamModel>>> GetItemsByParent(long id)
        {
            // Results are sorted by Name, and the list is empty when the parent has no webcams.
            return await _context.Webcam
                .Where(v => v.AtherInstanceAudioNetworkConfigurationModelId == id)
                .OrderBy(v => v.Name)
                .ToListAsync();
        }

        // POST: api/Webcam/PostItem
        // BODY (application/json): WebcamModel
        ///////////////////////////////////////////////////////////////////////////
        ///////////////////////////////////////////////////////////////////////////
        ///////////////////////////////////////////////////////////////////////////

        [Authorize(Policy = "InboundStreams_Write")]
        [HttpPost]
        public async Task<ActionResult<WebcamModel>> PostItem([FromBody] WebcamModel item)
        {
            // Clearing the id lets the database assign it, whatever the body sent.
            item.Id = null;
            Normalise(item);
            if (await Problem(item) is string failure)
                return BadRequest(failure);

            item.ProvisionedAt = Utilities.ProvisionedAtNow();
            _context.Webcam.Add(item);
            await _context.SaveChangesAsync();
            return CreatedAtAction(nameof(PostItem), new { id = item.Id }, item);
        }


        ///////////////////////////////////////////////////////////////////////////
        ///////////////////////////////////////////////////////////////////////////
        ///////////////////////////////////////////////////////////////////////////

        // PUT: api/Webcam/PutItem/5
        // BODY (application/json): WebcamModel
        [Authorize(Policy = "InboundStreams_Write")]
        [HttpPut("{id:long}")]
        public async Task<IActionResult> PutItem(long id, [FromBody] WebcamModel item)
        {
            // A mismatched or missing body id is rejected before any validation or lookup.
            if (id != item.Id)
                return BadRequest();

            Normalise(item);
            if (await Problem(item) is string failure)
                return BadRequest(failure);

            var v = await _context.Webcam.FirstOrDefaultAsync(v => v.Id == id);
            if (v == null)
                return NotFound();

            // SetValues would overwrite ProvisionedAt with the body's value, so the stored time is
            // kept and restored.
            var provisionedAt = v.ProvisionedAt;
            _context.Entry(v).CurrentValues.SetValues(item);
            v.ProvisionedAt = provisionedAt;
            await _context.SaveChangesAsync();

            return NoContent();
        }


        ///////////////////////////////////////////////////////////////////////////
        ///////////////////////////////////////////////////////////////////////////
        ///////////////////////////////////////////////////////////////////////////

        // DELETE: api/Webcam/DeleteItem/5
        [Authorize(Policy = "InboundStreams_Write")]
        [HttpDelete("{id:long}")]
        public async Task<IActionResult> DeleteItem(long id)
        {
            var v = await _context.Webcam.FindAsync(id);
            if (v == null)
                return NotFound();

            _context.Webcam.Remove(v);
            await _context.SaveChangesAsync();

            return NoContent();
        }


        ///////////////////////////////////////////////////////////////////////////
        ///////////////////////////////////////////////////////////////////////////
        ///////////////////////////////////////////////////////////////////////////

        static void Normalise(WebcamModel item)
        {
            item.Name = (item.Name ?? string.Empty).Trim();
            // Device fields are made non-null and trimmed, so Problem can test Length without null
            // checks.
            item.DeviceId = (item.DeviceId ?? string.Empty).Trim();
            item.DeviceName = (item.DeviceName ?? string.Empty).Trim();
            // A zero or negative denominator becomes 1, which keeps the frame-rate bound in
            // Problem meaningful; for example, 60 over 0 becomes 60 over 1.
            if (item.FpsDen <= 0)
                item.FpsDen = 1;
        }

        async Task<string?> Problem(WebcamModel item)
        {
            if (string.IsNullOrWhiteSpace(item.Name))
                return "A webcam needs a name.";

            if (item.SessionId is <= 0 or > uint.MaxValue)
                return "Enter a session id from 1 to 4294967295.";

            // Either a device id or a device name is enough to identify the camera.
            if (item.DeviceId.Length == 0 && item.DeviceName.Length == 0)
                return "Choose a camera.";

            // Width and height must be both zero (unset) or both set, so 1280 by 0 is rejected.
            if ((item.Width == 0) != (item.Height == 0))
                return "Set both the width and the height, or leave both empty.";

            if (item.Width is < 0 or > 7680 || item.Height is < 0 or > 4320)
                return "The picture size is too large.";

            // The rate is FpsNum over FpsDen, compared as FpsNum against 240 times FpsDen: 30000
            // over 1001 passes because 30000 is at most 240240.
            if (item.FpsNum < 0 || item.FpsNum > 240 * item.FpsDen)
                return "Choose a frame rate up to 240 fps.";

            var junction = item.AtherInstanceAudioNetworkConfigurationModelId;
            if (await _context.Webcam.AnyAsync(v =>
                    v.AtherInstanceAudioNetworkConfigurationModelId == junction &&
                    v.SessionId == item.SessionId && v.Id != item.Id))
                return $"Session id {item.SessionId} is already used by another webcam on this core.";

            // Matches by device id when one was given, otherwise by device name, and only against
            // other enabled rows on the same parent.
            var inUse = await _context.Webcam
                .Where(v =>
                    v.AtherInstanceAudioNetworkConfigurationModelId == junction &&
                    v.Id != item.Id && v.Enabled)
                .AnyAsync(v =>
                    item.DeviceId.Length > 0 ? v.DeviceId == item.DeviceId : v.DeviceName == item.DeviceName);

            // A disabled webcam may share a camera, so the inUse result only blocks when this item
            // is enabled.
            return item.Enabled && inUse
                ? "Another webcam on this core already uses this camera."
                : null;
        }
    }
}
