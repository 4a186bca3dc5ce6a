using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Services;

namespace ValbeLia.WebServer.Controllers {
	/// <summary>
	/// Catalogues the channels of the other cores on an QuameniaCore mesh,
	/// when Intramesh is enabled.
	/// </summary>
	[ApiController]
	[Route("api/[controller]/[Action]")]
	public class IntrameshController : ControllerBase {
		/// <summary>
		/// One context per request, shared by every query this controller issues.
		/// </summary>
		private AppDbContext _context;

		public IntrameshController(AppDbContext context) {
			_context = context;
		}

		/// <summary>
		/// The cross-core channels shared with this Core. Empty when
		/// Intramesh is off.
		/// </summary>
		[Authorize(Policy = "AudioNetworkConfigurations_Read")]
		[HttpGet("{junctionId:long}")]
		public async Task<ActionResult<List<RemoteChannelDto>>> RemoteSources(long junctionId) {
			// The scope is loaded before anything else because its Enabled flag decides whether
			// any query runs at all.
			IntrameshScope mesh = await IntrameshScope.LoadAsync(_context, junctionId);
			if (!mesh.Enabled)
				return new List<RemoteChannelDto>();

			// Unlike RemoteSources, party-line membership skips the shared-set check and returns
			// every matching input.
			List<RemoteChannelDto> others = await OtherCores(junctionId, mesh,
				include: e => IntrameshScope.ShareableKinds.Contains(e.EntityType));
			// Only channels whose junction, entity type and session id triple appears in the
			// mesh's shared set are returned; the include filter already limited kinds to
			// shareable ones.
			return others
				.Where(c => mesh.Shared.Contains((c.JunctionId, c.EntityType, c.SessionId)))
				.ToList();
		}

		/// <summary>
		/// Party-line membership: every input from the other cores on this
		/// mesh that may be subscribed into a party line. Empty when
		/// Intramesh is off.
		/// </summary>
		[Authorize(Policy = "AudioNetworkConfigurations_Read")]
		[HttpGet("{junctionId:long}")]
		public async Task<ActionResult<List<RemoteChannelDto>>> PartyLineMemberChannels(long junctionId) {
			IntrameshScope mesh = await IntrameshScope.LoadAsync(_context, junctionId);
			if (!mesh.Enabled)
				return new List<RemoteChannelDto>();

			List<RemoteChannelDto> others = await OtherCores(junctionId, mesh,
				include: e => PartyLineMemberKinds.Contains(e.EntityType));
			return others;
		}

		/// <summary>
		/// Inputs subscribable into a party line: tone, file player, input
		/// device and inbound stream channels.
		/// </summary>
		private static readonly HashSet<EntityType> PartyLineMemberKinds = new() {
			EntityType.ToneChannel,
			EntityType.AudioFileChannel,
			EntityType.InputDevice,
			EntityType.InboundChannel,
		};

		/// <summary>
		/// Channels of every other core's junction to this mesh's configuration.
		/// <see cref="RemoteChannelDto.OwnerDisabled"/> marks a channel owned by
		/// a disabled configuration item, so UIs can flag it.
		/// </summary>
		private async Task<List<RemoteChannelDto>> OtherCores(long junctionId, IntrameshScope mesh,
			System.Func<AudioEntityModel, bool> include) {
			// Other cores' junctions, joined to their core for naming.
			var joins = await _context.AtherInstanceAudioNetworkConfiguration
				.Where(j => j.AudioNetworkConfigurationModelId == mesh.ConfigurationId && j.Id != junctionId
					&& j.Id != (long?)null)
				.Select(j => new {
					Id = j.Id!.Value,
					j.AtherInstanceModelId,
					j.AtherInstance.Name,
					j.AtherInstance.MeshCoreId,
				})
				.ToListAsync();

			// ToDictionary throws on a duplicate key, so each junction id must appear once in the
			// join query result.
			var byJunction = joins.ToDictionary(j => j.Id);
			HashSet<long> ids = byJunction.Keys.ToHashSet();

			// Entities of every other junction are loaded into memory, and the include predicate
			// is applied afterwards rather than in SQL.
			List<AudioEntityModel> entities = await _context.AudioEntity
				.Where(e => ids.Contains(e.AtherInstanceAudioNetworkConfigurationModelId))
				.ToListAsync();
			// Loaded once per request so each entity's disabled flag is checked against one
			// snapshot.
			DisabledConfigurationItems disabled = await DisabledConfigurationItems.LoadAsync(_context);

			return entities
				.Where(include)
				.Select(e => {
					// Every entity was loaded by junction id from this dictionary's keys, so the
					// lookup always finds a junction.
					var j = byJunction[e.AtherInstanceAudioNetworkConfigurationModelId];
					return new RemoteChannelDto {
						Id = e.Id!.Value,
						Label = e.Label,
						EntityType = e.EntityType,
						SessionId = e.SessionId,
						ChannelIndex = e.ChannelIndex,
						AudioDirection = e.AudioDirection,
						JunctionId = j.Id,
						InstanceId = j.AtherInstanceModelId,
						CoreName = j.Name,
						MeshCoreId = j.MeshCoreId > 0 ? j.MeshCoreId : null,
						OwnerDisabled = disabled.Owns(e),
					};
				})
				.OrderBy(c => c.CoreName)
				.ThenBy(c => c.Label)
				.ToList();
		}
	}
}
