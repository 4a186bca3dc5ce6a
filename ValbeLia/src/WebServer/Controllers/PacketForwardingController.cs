/*
 * Exposes REST endpoints over packet-forwarding streams and their destination addresses, stored
 * through the EF Core AppDbContext. Create and update endpoints first check the SRT, security and
 * AVB JSON of each address, then return the first failure as a 400. Stream writes also check
 * packet loss concealment and video codecs and formats, and pass the enabled flag through the
 * license enforcer. Creating a stream takes two saves: the stream's save produces the Id that keys
 * its destination rows. Reads load destination addresses along with each stream.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers
{
	[ApiController]
	[Route("api/[controller]/[Action]")]
	public class PacketForwardingController : ControllerBase
	{
		private AppDbContext _context;

		public PacketForwardingController(AppDbContext context, AtherInstanceManager atherInstanceManager)
		{
			_context = context;
		}

		[Authorize(Policy = "PacketForwarding_Read")]
		[HttpGet]
		public async Task<ActionResult<IEnumerable<PacketForwardingStreamModel>>> GetItems() => await _context.PacketForwardingStream
			.Include(p => p.DestinationAddresses)
			.ToListAsync();
		/// <summary>
		/// Filters on the audio network configuration id and returns an empty list, not 404, when
		/// no stream matches.
		/// </summary>
		[Authorize(Policy = "PacketForwarding_Read")]
		[HttpGet("{configId:long}")]
		public async Task<ActionResult<IEnumerable<PacketForwardingStreamModel>>> GetItemsByConfigId(long configId) => await _context.PacketForwardingStream
			.Include(p => p.DestinationAddresses)
			.Where(p => p.AtherInstanceAudioNetworkConfigurationModelId == configId)
			.ToListAsync();

		[Authorize(Policy = "PacketForwarding_Read")]
		[HttpGet("{id:long}")]
		public async Task<ActionResult<PacketForwardingStreamModel>> GetItem(long id)
		{
			var packetForwardingStream = await _context.PacketForwardingStream
				.Include(p => p.DestinationAddresses)
				.FirstOrDefaultAsync(p => p.Id == id);
			if (packetForwardingStream is null)
			{
				return NotFound();
			}
			return packetForwardingStream;
		}
		[Authorize(Policy = "PacketForwarding_Write")]
		[HttpPost]
		public async Task<ActionResult<PacketForwardingStreamModel>> PostItem([FromBody] PacketForwardingStreamDto dto)
		{
			// Each `??` stops at the first check that returns a result, so only one error is
			// reported. The source is checked with listener true and each destination with
			// listener false.
			var bad = InvalidSrtSettings(dto.SourceAddress.SrtSettingsJson)
				?? InvalidSecurity(dto.SourceAddress.SecurityJson)
				?? InvalidAvbSettings(dto.SourceAddress.MediaTransport, dto.SourceAddress.AvbSettingsJson, listener: true);
			if (bad is not null) return bad;
			// A null destination list is treated as empty, so a stream with no destinations is
			// accepted.
			foreach (var destination in dto.DestinationAddresses ?? [])
			{
				bad = InvalidSrtSettings(destination.SrtSettingsJson)
					?? InvalidSecurity(destination.SecurityJson)
					?? InvalidAvbSettings(destination.MediaTransport, destination.AvbSettingsJson, listener: false);
				if (bad is not null) return bad;
			}

			// The packet loss concealment and video checks run on the converted model, after the
			// raw JSON has passed.
			var model = dto.ToModel();
			var plcProblem = model.PacketLossConcealmentProblem();
			if (plcProblem is not null) return BadRequest(plcProblem);
			var videoProblem = VideoProblem(model);
			if (videoProblem is not null) return BadRequest(videoProblem);
			// A new stream has no stored license state, so wasDisabledByLicense is false. The
			// enforcer returns the enabled flag and the disabled-by-license flag that are actually
			// saved.
			model.ProvisionedAt = Utilities.ProvisionedAtNow();
			(model.Enabled, model.DisabledByLicense) = ValbeLia.Services.Licensing.LicenseCapabilityEnforcer.OnSave(
				model.Enabled, wasDisabledByLicense: false);
			_context.PacketForwardingStream.Add(model);
			// This save assigns model.Id, which the destination rows below need as their foreign
			// key.
			await _context.SaveChangesAsync();
			if (dto.DestinationAddresses is not null && dto.DestinationAddresses.Count > 0 && model.Id.HasValue)
			{
				foreach (var destination in dto.DestinationAddresses)
				{
					// MediaTransport is stored as "Avb" or null. AVB JSON is kept only for AVB
					// destinations, so settings sent for other transports are dropped.
					_context.PacketForwardingDestinationAddress.Add(new PacketForwardingDestinationAddressModel
					{
						Id = null,
						PacketForwardingStreamModelId = model.Id.Value,
						IpAddress = destination.IpAddress,
						Port = destination.Port,
						DestinationInterfaceAddress = destination.DestinationInterfaceAddress,
						TransportProtocol = Utilities.TransportProtocolToString(destination.TransportProtocol),
						TcpRole = Utilities.TcpRoleToString(destination.TcpRole),
						SrtSettingsJson = destination.SrtSettingsJson,
						SecurityJson = destination.SecurityJson,
						MediaTransport = AvbSettingsJsonHelper.IsAvb(destination.MediaTransport) ? "Avb" : null,
						AvbSettingsJson = AvbSettingsJsonHelper.IsAvb(destination.MediaTransport) ? destination.AvbSettingsJson : null
					});
				}
				await _context.SaveChangesAsync();
			}
			return CreatedAtAction(nameof(GetItem), new { id = model.Id }, model);
		}
		[Authorize(Policy = "PacketForwarding_Write")]
		[HttpPut("{id}")]
		public async Task<IActionResult> PutItem(long id, [FromBody] PacketForwardingStreamModel item)
		{
			// The id in the route must equal the Id in the body, otherwise the request gets a 400.
			if (id != item.Id)
			{
				return BadRequest();
			}
			// Only the stream's own address fields are checked here. Destinations are changed
			// through the destination endpoints.
			var bad = InvalidSrtSettings(item.SrtSettingsJson)
				?? InvalidSecurity(item.SecurityJson)
				?? InvalidAvbSettings(item.MediaTransport, item.AvbSettingsJson, listener: true);
			if (bad is not null) return bad;
			var plcProblem = item.PacketLossConcealmentProblem();
			if (plcProblem is not null) return BadRequest(plcProblem);
			var videoProblem = VideoProblem(item);
			if (videoProblem is not null) return BadRequest(videoProblem);
			// Keep the stored provisioning time and license state.
			var existing = await _context.PacketForwardingStream
				.AsNoTracking()
				.Where(i => i.Id == id)
				.Select(i => new { i.ProvisionedAt, i.DisabledByLicense })
				.FirstOrDefaultAsync();
			// The query ran AsNoTracking, so marking item as Modified below does not clash with a
			// tracked copy that has the same key. If no row matches, ProvisionedAt becomes 0, the
			// save updates zero rows and throws, and the catch returns NotFound.
			item.ProvisionedAt = existing?.ProvisionedAt ?? 0;
			(item.Enabled, item.DisabledByLicense) = ValbeLia.Services.Licensing.LicenseCapabilityEnforcer.OnSave(
				item.Enabled, existing?.DisabledByLicense ?? false);
			// Marks every scalar property as modified, so the whole row is overwritten with the
			// client's values.
			_context.Entry(item).State = EntityState.Modified;
			try
			{
				await _context.SaveChangesAsync();
			}
			catch (DbUpdateConcurrencyException)
			{
				// Separates a row deleted in the meantime (404) from any other concurrency
				// conflict, which is rethrown.
				if (await _context.PacketForwardingStream.AnyAsync(e => e.Id == id) == false)
				{
					return NotFound();
				}
				else
				{
					throw;
				}
			}
			return NoContent();
		}
		[Authorize(Policy = "PacketForwarding_Write")]
		[HttpPost]
		public async Task<ActionResult<PacketForwardingDestinationAddressModel>> AddDestinationAddress([FromBody] PacketForwardingDestinationAddressModel destinationAddress)
		{
			// Validated the same way as destinations in PostItem, but stored as sent, without the
			// MediaTransport and AVB JSON rewriting that PostItem applies.
			var bad = InvalidSrtSettings(destinationAddress.SrtSettingsJson)
				?? InvalidSecurity(destinationAddress.SecurityJson)
				?? InvalidAvbSettings(destinationAddress.MediaTransport, destinationAddress.AvbSettingsJson, listener: false);
			if (bad is not null) return bad;
			_context.PacketForwardingDestinationAddress.Add(destinationAddress);
			await _context.SaveChangesAsync();
			return CreatedAtAction(nameof(GetItem), new { id = destinationAddress.Id }, destinationAddress);
		}
		[Authorize(Policy = "PacketForwarding_Write")]

		[HttpDelete]
		public async Task<IActionResult> RemoveDestinationAddress(long id)
		{
			// With no route template, id comes from the query string. FindAsync looks it up by
			// primary key.
			var destinationAddress = await _context.PacketForwardingDestinationAddress.FindAsync(id);
			if (destinationAddress == null)
			{
				return NotFound();
			}
			_context.PacketForwardingDestinationAddress.Remove(destinationAddress);
			await _context.SaveChangesAsync();
			return NoContent();
		}
		[Authorize(Policy = "PacketForwarding_Write")]

		[HttpPut("{id}")]
		public async Task<IActionResult> UpdateDestinationAddress(long id, [FromBody] PacketForwardingDestinationAddressModel destinationAddress)
		{
			if (id != destinationAddress.Id)
			{
				return BadRequest();
			}
			var bad = InvalidSrtSettings(destinationAddress.SrtSettingsJson)
				?? InvalidSecurity(destinationAddress.SecurityJson)
				?? InvalidAvbSettings(destinationAddress.MediaTransport, destinationAddress.AvbSettingsJson, listener: false);
			if (bad is not null) return bad;
			// Overwrites the whole destination row, including its PacketForwardingStreamModelId,
			// with the body's values.
			_context.Entry(destinationAddress).State = EntityState.Modified;
			try
			{
				await _context.SaveChangesAsync();
			}
			catch (DbUpdateConcurrencyException)
			{
				if (!await _context.PacketForwardingDestinationAddress.AnyAsync(e => e.Id == id))
				{
					return NotFound();
				}
				else
				{
					throw;
				}
			}
			return NoContent();
		}
		[Authorize(Policy = "PacketForwarding_Write")]

		[HttpDelete("{id:long}")]
		public async Task<IActionResult> DeleteItem(long id)
		{
			// Loads the destinations so they are removed in the same SaveChanges as the stream.
			var item = await _context.PacketForwardingStream
				.Include(p => p.DestinationAddresses)
				.FirstOrDefaultAsync(p => p.Id == id);
			if (item == null)
			{
				return NotFound();
			}
			if (item.DestinationAddresses is not null)
			{
				_context.PacketForwardingDestinationAddress.RemoveRange(item.DestinationAddresses);
			}
			_context.PacketForwardingStream.Remove(item);
			await _context.SaveChangesAsync();
			return NoContent();
		}

		private static string? VideoProblem(PacketForwardingStreamModel model)
		{
			// Non-video streams skip every codec and format check.
			if (model.Kind != PacketForwardingKind.Video) return null;
			var receivedCodec = model.ReceiveVideoCodec;
			var sentCodec = model.SendVideoCodec;
			// Checks run in a fixed order: unknown codecs first, then a send codec without a
			// receive codec. For example, sending H264 with no receive codec set gets the third
			// message.
			if (!string.IsNullOrEmpty(receivedCodec) && !ValbeLia.Services.VideoMapping.IsKnownCodec(receivedCodec))
			{
				return "Choose the codec this stream arrives in.";
			}
			if (!string.IsNullOrEmpty(sentCodec) && !ValbeLia.Services.VideoMapping.IsKnownCodec(sentCodec))
			{
				return "Choose the codec to send.";
			}
			if (!string.IsNullOrEmpty(sentCodec) && string.IsNullOrEmpty(receivedCodec))
			{
				return "Choose the codec this stream arrives in before choosing another to send.";
			}
			// Codecs match ignoring case, so "h264" in and "H264" out is not a transcode. "Raw" in
			// and "H264" out is a transcode, which makes the received-format check below pass
			// true.
			var transcode = !string.IsNullOrEmpty(receivedCodec) && !string.IsNullOrEmpty(sentCodec)
				&& !string.Equals(receivedCodec, sentCodec, StringComparison.OrdinalIgnoreCase);
			var receivedProblem = ValbeLia.Services.VideoMapping.FormatProblem(
				model.ReceiveVideoFormatJson, transcode && string.Equals(receivedCodec, "Raw", StringComparison.OrdinalIgnoreCase));
			if (receivedProblem is not null) return "Received format: " + receivedProblem;
			// The sent format is always checked with false as the second argument, whatever the
			// codecs are.
			var sentProblem = ValbeLia.Services.VideoMapping.FormatProblem(model.SendVideoFormatJson, false);
			if (sentProblem is not null) return "Sent format: " + sentProblem;
			return null;
		}

		/// <summary>
		/// Returns a 400 only when the transport is AVB and its JSON fails. For any other transport
		/// the AVB JSON is not checked.
		/// </summary>
		private BadRequestObjectResult? InvalidAvbSettings(string? mediaTransport, string? avbSettingsJson, bool listener)
		{
			if (AvbSettingsJsonHelper.IsAvb(mediaTransport)
				&& !AvbSettingsJsonHelper.IsValid(avbSettingsJson, listener, out var avbError))
			{
				return BadRequest(avbError);
			}
			return null;
		}

		private BadRequestObjectResult? InvalidSecurity(string? securityJson)
		{
			if (!StreamSecurityJsonHelper.IsValid(securityJson, out var securityError))
			{
				return BadRequest(securityError);
			}
			return null;
		}

		/// <summary>
		/// Only SRT errors get a prefix. Security and AVB errors are returned exactly as the
		/// helpers produce them.
		/// </summary>
		private BadRequestObjectResult? InvalidSrtSettings(string? srtSettingsJson)
		{
			if (!SrtSettingsJsonHelper.IsValid(srtSettingsJson, out var srtError))
			{
				return BadRequest("Invalid SRT settings: " + srtError);
			}
			return null;
		}
	}
}
