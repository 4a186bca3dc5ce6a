using ValbeLia.Services.Archer;

namespace ValbeLia
{
    /// <summary>The Archer unit's services, reached over the same channel as the core's.</summary>
    public partial class AudioEngineGrpcClient
    {
        private ArcherGrpcService? _archer;

        public ArcherGrpcService Archer => _archer ??= new ArcherGrpcService(Channel);
    }
}
