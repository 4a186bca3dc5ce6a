namespace ValbeLia.Compatibility;

/// <summary>Decides whether a Core hosts its own web panel, and so whether its panel
/// port settings are read and written here.</summary>
public static class WebPanelSupport
{
    /// <summary>The RPC that does not exist until the Core is self-hosting.</summary>
    public const string SettingsRpc = "audio_worker.SystemService/GetWebPanelSettings";

    /// <summary>
    /// Reflection off means an older core, taken as legacy; an error with no findings gives no
    /// basis for a verdict.
    /// </summary>
    public static WebPanelMode ModeOf(CoreCapabilityReport report)
    {
        if (report is null) return WebPanelMode.Unknown;
        if (!report.ReflectionAvailable) return WebPanelMode.Legacy;
        if (report.Error is not null && report.Findings.Count == 0) return WebPanelMode.Unknown;
        return report.Supports(SettingsRpc) ? WebPanelMode.SelfHosted : WebPanelMode.Legacy;
    }

    /// <summary>Combine the declared contract with observed settings: when the capability
    /// report can't tell, a Core that reports a web port is taken as self-hosted.</summary>
    public static WebPanelMode ModeOf(CoreCapabilityReport report, Protos.SystemSettings fromCore)
    {
        var declared = ModeOf(report);
        // A declared answer always wins; settings decide only when the report is Unknown.
        if (declared != WebPanelMode.Unknown || fromCore is null) return declared;
        return fromCore.HasWebPort ? WebPanelMode.SelfHosted : WebPanelMode.Legacy;
    }

    /// <summary>Copy Core-scoped port settings onto an instance, but only if this
    /// instance's Core is one that still owns them. A self-hosted instance's ports are
    /// its own process settings: they are edited there and must never be rewritten
    /// from here.</summary>
    public static void ReadLegacyPanelSettings(WebPanelMode mode, Models.AtherInstanceModel instance, Protos.SystemSettings source)
    {
        // A self-hosted core keeps its ports, so nothing is copied even if the settings carry
        // them.
        if (mode == WebPanelMode.SelfHosted) return;
        if (source.HasWsPort) instance.WsPort = (int)source.WsPort;
        if (source.HasHttpPort) instance.HttpPort = (int)source.HttpPort;
        if (source.HasWebrtcUdpPort) instance.WebRtcUdpPort = (int)source.WebrtcUdpPort;
    }

    public static void AddLegacyPanelSettings(WebPanelMode mode, Protos.SystemSettings target, int wsPort, int httpPort, int webRtcUdpPort)
    {
        if (mode == WebPanelMode.SelfHosted) return;
        target.WsPort = wsPort;
        target.HttpPort = httpPort;
        // Unknown mode still writes WS and HTTP ports but leaves the WebRTC UDP port untouched.
        if (mode == WebPanelMode.Legacy) target.WebrtcUdpPort = webRtcUdpPort;
    }
}
