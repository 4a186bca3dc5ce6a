using ValbeLia.Models;
using ValbeLia.WebServer.DataTransferObjects;
using Microsoft.EntityFrameworkCore;

namespace ValbeLia.Services.WebPanel
{
    /// <summary>
    /// The audio and video profiles the web panel shows per instance. A profile
    /// the instance does not carry is shown with its defaults.
    /// </summary>
    public static class InstancePanelMedia
    {
        public static InstancePanelMediaDto ToDto(long instanceId, string name, InstanceWebPanelModel? row)
        {
            // The Customized flags below come from these raw reads, not from the completed
            // profiles, so a stored profile equal to the defaults still counts as customized.
            var audio = PanelMediaProfiles.Read<PanelAudioProfileDto>(row?.AudioProfileJson);
            var video = PanelMediaProfiles.Read<PanelVideoProfileDto>(row?.VideoProfileJson);
            return new InstancePanelMediaDto
            {
                InstanceId = instanceId,
                InstanceName = name,
                Audio = PanelMediaProfiles.Complete(audio, PanelMediaProfiles.DefaultAudio()),
                Video = PanelMediaProfiles.Complete(video, PanelMediaProfiles.DefaultVideo()),
                AudioCustomized = audio != null,
                VideoCustomized = video != null
            };
        }

        public static async Task<InstancePanelMediaDto?> GetAsync(
            AppDbContext context,
            long instanceId,
            CancellationToken ct = default)
        {
            var name = await context.AtherInstance
                .AsNoTracking()
                .Where(i => i.Id == instanceId)
                .Select(i => i.Name)
                .FirstOrDefaultAsync(ct);
            // The name is null both when the instance does not exist and when its name is null,
            // and either way the caller gets null instead of a DTO.
            if (name == null)
            {
                return null;
            }

            // The panel row is read from the instance currently active in the
            // logical core the given instance runs in.
            var source = await SourceInstanceAsync(context, instanceId, ct);
            // The row is looked up under the source instance, yet the DTO carries the requested
            // instance's id and name, so every instance of a core shows the active instance's
            // profiles.
            var row = await context.InstanceWebPanel
                .AsNoTracking()
                .FirstOrDefaultAsync(w => w.AtherInstanceModelId == source, ct);
            return ToDto(instanceId, name, row);
        }

        public static async Task<List<InstancePanelMediaDto>> ForConfigurationAsync(
            AppDbContext context,
            long configurationId,
            CancellationToken ct = default)
        {
            // Junctions without an Id are dropped because the core and cluster lookups below need
            // one.
            var junctions = await context.AtherInstanceAudioNetworkConfiguration
                .AsNoTracking()
                .Where(j => j.AudioNetworkConfigurationModelId == configurationId && j.Id != null)
                .Select(j => new
                {
                    Id = j.Id!.Value,
                    j.AtherInstanceModelId,
                    Name = j.AtherInstance.Name
                })
                .ToListAsync(ct);

            var result = new List<InstancePanelMediaDto>();
            // Names are sorted before null names become empty strings, and this comparer places
            // null before any non-null name.
            foreach (var j in junctions.OrderBy(j => j.Name, StringComparer.CurrentCultureIgnoreCase))
            {
                var core = await LogicalCore.OfJunctionAsync(context, j.Id, ct);
                // The core is resolved from the listed junction itself, not from the instance's
                // running junction as SourceInstanceAsync does, and falls back to the junction's
                // own instance.
                var source = core?.ActiveInstanceId ?? j.AtherInstanceModelId;

                var row = await context.InstanceWebPanel
                    .AsNoTracking()
                    .FirstOrDefaultAsync(w => w.AtherInstanceModelId == source, ct);

                var dto = ToDto(j.AtherInstanceModelId, j.Name ?? "", row);
                dto.JunctionId = j.Id;
                // The cluster the junction belongs to.
                dto.ClusterId = await PartyLineScope.ClusterOfJunctionAsync(context, j.Id, ct);
                result.Add(dto);
            }

            return result;
        }

        /// <summary>
        /// The instance whose panel row a given instance reads.
        /// </summary>
        /// <remarks>
        /// Only the instance currently active in the logical core holds the rows the
        /// panel reads and writes. An instance outside any running junction, or whose
        /// logical core is unknown, reads its own row.
        /// </remarks>
        public static async Task<long> SourceInstanceAsync(
            AppDbContext context,
            long instanceId,
            CancellationToken ct = default)
        {
            var junction = await LogicalCore.RunningJunctionAsync(context, instanceId, ct);
            // This covers both an instance with no running junction and a junction whose Id is
            // null.
            if (junction?.Id == null)
            {
                return instanceId;
            }
            var core = await LogicalCore.OfJunctionAsync(context, junction.Id.Value, ct);
            // A known core with no active instance also falls back to the instance itself.
            return core?.ActiveInstanceId ?? instanceId;
        }

        /// <summary>
        /// The instances of the logical core a given instance runs in; the instance
        /// alone when it belongs to none.
        /// </summary>
        public static async Task<IReadOnlyList<long>> InstancesSharingAsync(
            AppDbContext context,
            long instanceId,
            CancellationToken ct = default)
        {
            var junction = await LogicalCore.RunningJunctionAsync(context, instanceId, ct);
            if (junction?.Id == null)
            {
                return new[] { instanceId };
            }
            var core = await LogicalCore.OfJunctionAsync(context, junction.Id.Value, ct);
            // A core whose Instances is null also yields the instance alone.
            return core?.Instances ?? new[] { instanceId };
        }

        /// <summary>
        /// Puts the stored panel audio and video profiles of the junction's instance
        /// onto the request the host is configured with. A profile that is not stored
        /// leaves the request as it is.
        /// </summary>
        public static async Task AddToAsync(
            AppDbContext context,
            long junctionId,
            Protos.FullConfigurationRequest request,
            CancellationToken ct = default)
        {
            var core = await LogicalCore.OfJunctionAsync(context, junctionId, ct);
            // The active instance of the core is used, else the junction's own instance, so the
            // host receives the profiles the panel lists for this junction.
            var instanceId = core?.ActiveInstanceId
                ?? await context.AtherInstanceAudioNetworkConfiguration
                    .AsNoTracking()
                    .Where(j => j.Id == junctionId)
                    .Select(j => j.AtherInstanceModelId)
                    .FirstOrDefaultAsync(ct);

            // The row the remote panel owns for this junction's instance -- the same
            // row the panel shows.
            var panel = await context.InstanceWebPanel
                .AsNoTracking()
                .FirstOrDefaultAsync(w => w.AtherInstanceModelId == instanceId, ct);

            // A profile is assigned only when stored, so a null result keeps whatever the request
            // already carries, and audio and video are decided independently.
            var audio = PanelMediaProfiles.AudioProto(panel?.AudioProfileJson);
            if (audio != null)
            {
                request.PanelAudioProfile = audio;
            }
            var video = PanelMediaProfiles.VideoProto(panel?.VideoProfileJson);
            if (video != null)
            {
                request.PanelVideoProfile = video;
            }
        }
    }
}
