// CoreStandIn: the host of the stand-in core; it maps every service the stand-in answers and
// gRPC server reflection. See Program.cs.

namespace CoreStandIn;

public static class StandInCore
{
    /// <summary>
    /// Builds the stand-in core listening on 127.0.0.1:<paramref name="port"/>, HTTP/2 only and
    /// without TLS, the way the server reaches an http:// core address.
    /// </summary>
    public static WebApplication Build(int port)
    {
        var builder = WebApplication.CreateSlimBuilder();
        var endpoint = new RpcEndpoint(port);
        builder.WebHost.ConfigureKestrel(kestrel => { kestrel.AllowAlternateSchemes = true; kestrel.ConfigureEndpointDefaults(listen => listen.Use(CoreCertificates.Tls(kestrel))); });
        builder.WebHost.ConfigureKestrel(kestrel =>
            kestrel.Configure(endpoint.Kestrel, reloadOnChange: true));
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.Services.AddGrpc();
        builder.Services.AddGrpcReflection();
        builder.Services.AddSingleton<CoreState>();
        builder.Services.AddSingleton<MediaState>();
        builder.Services.AddSingleton<CoreLog>();
        builder.Services.AddSingleton<CoreCertificates>();
        builder.Services.AddSingleton<ArcherAnalogServiceImpl>();
        builder.Services.AddSingleton<LinkTestReports>();
        builder.Services.AddSingleton<ArcherNetworkServiceImpl>();
        builder.Services.AddSingleton<ArcherFirmwareServiceImpl>();
        builder.Services.Configure<Grpc.AspNetCore.Server.GrpcServiceOptions>(o => o.Interceptors.Add<CallLogInterceptor>());
        builder.Services.AddSingleton<SchedulerState>();
        builder.Services.AddSingleton<SystemEventLog>();
        builder.Services.AddSingleton(new IntermeshState(port));
        builder.Services.AddSingleton(endpoint).AddSingleton<AuthState>().AddSingleton<ControlState>();
        builder.Services.Configure<Grpc.AspNetCore.Server.GrpcServiceOptions>(o => o.Interceptors.Add<AuthInterceptor>());

        var app = builder.Build();
        app.MapGrpcService<SystemServiceImpl>();
        app.MapGrpcService<AuthServiceImpl>();
        app.MapGrpcService<LicenseServiceImpl>();
        app.MapGrpcService<PartyLineServiceImpl>();
        app.MapGrpcService<PanelServiceImpl>();
        app.MapGrpcService<OutboundAudioServiceImpl>();
        app.MapGrpcService<InboundStreamServiceImpl>();
        app.MapGrpcService<InputDeviceAudioServiceImpl>();
        app.MapGrpcService<OutputDeviceAudioServiceImpl>();
        app.MapGrpcService<ToneChannelServiceImpl>();
        app.MapGrpcService<AudioFileServiceImpl>();
        app.MapGrpcService<AudioRecordingServiceImpl>();
        app.MapGrpcService<SipUserAgentServiceImpl>();
        app.MapGrpcService<StreamRoutingServiceImpl>();
        app.MapGrpcService<PacketForwardingServiceImpl>();
        app.MapGrpcService<AutomationServiceImpl>();
        app.MapGrpcService<ChannelServiceImpl>();
        app.MapGrpcService<DuplexStreamServiceImpl>();
        app.MapGrpcService<WebUserServiceImpl>();
        app.MapGrpcService<VideoDeviceServiceImpl>();
        app.MapGrpcService<VideoFileServiceImpl>();
        app.MapGrpcService<VideoRecordingServiceImpl>();
        app.MapGrpcService<SpeechToTextServiceImpl>();
        app.MapGrpcService<SchedulerServiceImpl>();
        app.MapGrpcService<SystemEventServiceImpl>();
        app.MapGrpcService<IntermeshServiceImpl>();
        app.MapGrpcService<PtpServiceImpl>();
        app.MapGrpcService<DiagnosticServiceImpl>();
        app.MapGrpcService<CertificateServiceImpl>();
        app.MapGrpcService<ArcherDeviceServiceImpl>();
        app.MapGrpcService<ArcherGpioServiceImpl>();
        app.MapGrpcService<ArcherAnalogServiceImpl>();
        app.MapGrpcService<LinkTestServiceImpl>();
        app.MapGrpcService<ArcherNetworkServiceImpl>();
        app.MapGrpcService<ArcherFirmwareServiceImpl>();
        app.MapGrpcService<UpdateServiceImpl>();
        app.MapGrpcService<SdpServiceImpl>();
        ContractOnlyServices.Map(app);
        app.MapGrpcReflectionService();
        return app;
    }
}
