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
        app.MapGrpcService<AudioFileServiceContract>();
        app.MapGrpcService<AudioRecordingServiceContract>();
        app.MapGrpcService<AutomationServiceContract>();
        app.MapGrpcService<CertificateServiceContract>();
        app.MapGrpcService<ChannelServiceContract>();
        app.MapGrpcService<DiagnosticServiceContract>();
        app.MapGrpcService<DuplexStreamServiceContract>();
        app.MapGrpcService<InboundStreamServiceContract>();
        app.MapGrpcService<InputDeviceAudioServiceContract>();
        app.MapGrpcService<IntermeshConfigurationServiceContract>();
        app.MapGrpcService<LinkTestServiceContract>();
        app.MapGrpcService<OutboundAudioServiceContract>();
        app.MapGrpcService<OutputDeviceAudioServiceContract>();
        app.MapGrpcService<PacketForwardingServiceContract>();
        app.MapGrpcService<PanelServiceContract>();
        app.MapGrpcService<PartyLineServiceContract>();
        app.MapGrpcService<PtpServiceContract>();
        app.MapGrpcService<SchedulerServiceContract>();
        app.MapGrpcService<SdpServiceContract>();
        app.MapGrpcService<SipUserAgentServiceContract>();
        app.MapGrpcService<SpeechToTextServiceContract>();
        app.MapGrpcService<StreamRoutingServiceContract>();
        app.MapGrpcService<SystemEventServiceContract>();
        app.MapGrpcService<ToneChannelServiceContract>();
        app.MapGrpcService<UpdateServiceContract>();
        app.MapGrpcService<VideoDeviceServiceContract>();
        app.MapGrpcService<VideoFileServiceContract>();
        app.MapGrpcService<VideoRecordingServiceContract>();
        app.MapGrpcService<VideoStreamServiceContract>();
        app.MapGrpcService<WebUserServiceContract>();
    }

    private sealed class ArcherDeviceServiceContract : ArcherDeviceService.ArcherDeviceServiceBase;
    private sealed class ArcherGpioServiceContract : ArcherGpioService.ArcherGpioServiceBase;
    private sealed class ArcherAnalogServiceContract : ArcherAnalogService.ArcherAnalogServiceBase;
    private sealed class ArcherNetworkServiceContract : ArcherNetworkService.ArcherNetworkServiceBase;
    private sealed class ArcherFirmwareServiceContract : ArcherFirmwareService.ArcherFirmwareServiceBase;
    private sealed class AudioFileServiceContract : AudioFileService.AudioFileServiceBase;
    private sealed class AudioRecordingServiceContract : AudioRecordingService.AudioRecordingServiceBase;
    private sealed class AutomationServiceContract : AutomationService.AutomationServiceBase;
    private sealed class CertificateServiceContract : CertificateService.CertificateServiceBase;
    private sealed class ChannelServiceContract : ChannelService.ChannelServiceBase;
    private sealed class DiagnosticServiceContract : DiagnosticService.DiagnosticServiceBase;
    private sealed class DuplexStreamServiceContract : DuplexStreamService.DuplexStreamServiceBase;
    private sealed class InboundStreamServiceContract : InboundStreamService.InboundStreamServiceBase;
    private sealed class InputDeviceAudioServiceContract : InputDeviceAudioService.InputDeviceAudioServiceBase;
    private sealed class IntermeshConfigurationServiceContract : IntermeshConfigurationService.IntermeshConfigurationServiceBase;
    private sealed class LinkTestServiceContract : LinkTestService.LinkTestServiceBase;
    private sealed class OutboundAudioServiceContract : OutboundAudioService.OutboundAudioServiceBase;
    private sealed class OutputDeviceAudioServiceContract : OutputDeviceAudioService.OutputDeviceAudioServiceBase;
    private sealed class PacketForwardingServiceContract : PacketForwardingService.PacketForwardingServiceBase;
    private sealed class PanelServiceContract : PanelService.PanelServiceBase;
    private sealed class PartyLineServiceContract : PartyLineService.PartyLineServiceBase;
    private sealed class PtpServiceContract : PtpService.PtpServiceBase;
    private sealed class SchedulerServiceContract : SchedulerService.SchedulerServiceBase;
    private sealed class SdpServiceContract : SdpService.SdpServiceBase;
    private sealed class SipUserAgentServiceContract : SipUserAgentService.SipUserAgentServiceBase;
    private sealed class SpeechToTextServiceContract : SpeechToTextService.SpeechToTextServiceBase;
    private sealed class StreamRoutingServiceContract : StreamRoutingService.StreamRoutingServiceBase;
    private sealed class SystemEventServiceContract : SystemEventService.SystemEventServiceBase;
    private sealed class ToneChannelServiceContract : ToneChannelService.ToneChannelServiceBase;
    private sealed class UpdateServiceContract : UpdateService.UpdateServiceBase;
    private sealed class VideoDeviceServiceContract : VideoDeviceService.VideoDeviceServiceBase;
    private sealed class VideoFileServiceContract : VideoFileService.VideoFileServiceBase;
    private sealed class VideoRecordingServiceContract : VideoRecordingService.VideoRecordingServiceBase;
    private sealed class VideoStreamServiceContract : VideoStreamService.VideoStreamServiceBase;
    private sealed class WebUserServiceContract : WebUserService.WebUserServiceBase;
}
