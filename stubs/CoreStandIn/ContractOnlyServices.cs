// CoreStandIn: the services of the contract that the stand-in core serves without behaviour.
// They are mapped so that reflection describes the whole contract; every call to them answers
// Unimplemented, as a core without the feature would. See Program.cs.
using ValbeLia.Protos;

namespace CoreStandIn;

public static class ContractOnlyServices
{
    public static void Map(IEndpointRouteBuilder app)
    {
        app.MapGrpcService<VideoStreamServiceContract>();
    }

    private sealed class VideoStreamServiceContract : VideoStreamService.VideoStreamServiceBase;
}
