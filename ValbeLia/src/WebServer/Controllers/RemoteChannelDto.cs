/*
 * Carries one remote audio channel to API clients as flat settable properties, with Label and
 * CoreName defaulting to empty strings rather than null, and MeshCoreId optional.
 */
using ValbeLia.Models.Enums;

namespace ValbeLia.WebServer.Controllers
{
    public class RemoteChannelDto
    {
        public long Id { get; set; }
        public EntityType EntityType { get; set; }
        public uint SessionId { get; set; }
        public uint ChannelIndex { get; set; }
        public string Label { get; set; } = "";
        public string CoreName { get; set; } = "";
        public AudioDirection AudioDirection { get; set; }
        public long JunctionId { get; set; }
        public long InstanceId { get; set; }
        public int? MeshCoreId { get; set; }
        public bool OwnerDisabled { get; set; }
    }
}
