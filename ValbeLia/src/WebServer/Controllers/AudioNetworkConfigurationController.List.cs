/*
 * Lists the audio network configurations in the partitions the caller may see, and copies party
 * lines from source clusters into their mapped target clusters. The helper takes each source line
 * in Id order and saves a copy under the mapped cluster. It then passes the old and new line Ids
 * on for renumbering, ensures the clone's entities from its junctions, and rebuilds its channel
 * associations with entity Ids translated through entityIds.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Security;
using ValbeLia.Services;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Linq;
using System.Threading.Tasks;
using ValbeLia;

namespace ValbeLia.WebServer.Controllers
{
    public partial class AudioNetworkConfigurationController : ControllerBase
    {
        [HttpGet]
        public async Task<ActionResult<IEnumerable<AudioNetworkConfigurationModel>>> GetAll()
        {
            // Only configurations whose PartitionId is in the visible set are returned, so an
            // empty set gives an empty list.
            var visible = await this.Access(_context).VisiblePartitionIdsAsync();
            return await _context.AudioNetworkConfiguration
                            .Where(c => visible.Contains(c.PartitionId))
                            .ToListAsync();
        }

        /// <summary>
        /// Clones the party lines of the source clusters into their mapped clusters.
        /// Each clone keeps the line's label, page, enabled flag and transcription
        /// settings; its channel associations are repointed to the cloned entities.
        /// </summary>
        private static async Task CloneLinesIntoAsync(
            AppDbContext ctx, List<long> junctionIds,
            IReadOnlyDictionary<long, long> clusterIds,
            IReadOnlyDictionary<long, long> entityIds)
        {
            // The query keeps only lines whose cluster is a key here, so the clusterIds indexer in
            // the clone initializer always finds its key.
            var sourceClusters = clusterIds.Keys.ToList();
            foreach (var pl in await ctx.PartyLine
                                        .Where(pl => pl.IntrameshClusterModelId != null &&
                                                      sourceClusters.Contains(pl.IntrameshClusterModelId.Value))
                                        .OrderBy(pl => pl.Id)
                                        .ToListAsync())
            {
                // A null Id leaves the key for the database to assign.
                var clone = new PartyLineModel
                {
                    Id = null,
                    IntrameshClusterModelId = clusterIds[pl.IntrameshClusterModelId!.Value],
                    Label = pl.Label,
                    Page = pl.Page,
                    Enabled = pl.Enabled,
                };
                PartyLineTranscriptionMapping.Copy(pl, clone);
                ctx.PartyLine.Add(clone);
                // Saving here gives the clone the assigned Id that the calls below read.
                await ctx.SaveChangesAsync();

                await RenumberLineEntitiesAsync(ctx, junctionIds, pl.Id!.Value, clone.Id!.Value);

                await PartyLineScope.EnsureEntitiesAsync(
                    ctx, clone, await PartyLineScope.JunctionsOfAsync(ctx, clone));

                foreach (var ca in await ctx.PartyLineChannelAssociation
                                            .Where(ca => ca.PartyLineModelId == pl.Id!.Value)
                                            .ToListAsync())
                {
                    // Unmapped ends become null: talk 7 mapped to 12 with listen 9 unmapped gives
                    // talk 12, listen null.
                    var talk = ca.TalkAudioEntityModelId is { } te && entityIds.TryGetValue(te, out var nt) ? (long?)nt : null;
                    var listen = ca.ListenAudioEntityModelId is { } le && entityIds.TryGetValue(le, out var nl) ? (long?)nl : null;
                    // An association is dropped only when neither end maps.
                    if (talk != null || listen != null)
                        ctx.PartyLineChannelAssociation.Add(new PartyLineChannelAssociationModel
                        {
                            Id = null,
                            PartyLineModelId = clone.Id!.Value,
                            TalkAudioEntityModelId = talk,
                            ListenAudioEntityModelId = listen,
                            ListenDbLevel = ca.ListenDbLevel,
                        });
                }
                // Saves this line's associations before the next source line.
                await ctx.SaveChangesAsync();
            }
        }
    }
}
