// CoreStandIn: the services of the contract that the stand-in core serves without behaviour.
// They are mapped so that reflection describes the whole contract; every call to them answers
// Unimplemented, as a core without the feature would. See Program.cs.
using ValbeLia.Protos;

namespace CoreStandIn;

public static class ContractOnlyServices
{
    public static void Map(IEndpointRouteBuilder app)
    {
        app.MapGrpcService<ArcherDeviceServiceContract>();
        app.MapGrpcService<ArcherGpioServiceContract>();
        app.MapGrpcService<ArcherAnalogServiceContract>();
        app.MapGrpcService<ArcherNetworkServiceContract>();
        app.MapGrpcService<ArcherFirmwareServiceContract>();
        app.MapGrpcService<LinkTestServiceContract>();
        app.MapGrpcService<SdpServiceContract>();
        app.MapGrpcService<UpdateServiceContract>();
        app.MapGrpcService<VideoStreamServiceContract>();
    }

    private sealed class ArcherDeviceServiceContract : ArcherDeviceService.ArcherDeviceServiceBase;
    private sealed class ArcherGpioServiceContract : ArcherGpioService.ArcherGpioServiceBase;
    private sealed class ArcherAnalogServiceContract : ArcherAnalogService.ArcherAnalogServiceBase;
    private sealed class ArcherNetworkServiceContract : ArcherNetworkService.ArcherNetworkServiceBase;
    private sealed class ArcherFirmwareServiceContract : ArcherFirmwareService.ArcherFirmwareServiceBase;
    private sealed class LinkTestServiceContract : LinkTestService.LinkTestServiceBase;
    private sealed class SdpServiceContract : SdpService.SdpServiceBase;
    private sealed class UpdateServiceContract : UpdateService.UpdateServiceBase;
    private sealed class VideoStreamServiceContract : VideoStreamService.VideoStreamServiceBase;
}
