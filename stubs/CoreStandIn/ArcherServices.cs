// CoreStandIn: the stand-in core's Archer services - what it reports of the machine it runs on
// (board, model and system from the machine's own files, its id as serial), the GPIO lines it has
// (none: it drives no pins) and the analogue settings it was last sent, held in memory. See Program.cs.
using Grpc.Core;
using ValbeLia.Protos;

namespace CoreStandIn;

public sealed class ArcherDeviceServiceImpl(CoreState state) : ArcherDeviceService.ArcherDeviceServiceBase
{
    public override Task<GetArcherDeviceInfoResponse> GetDeviceInfo(GetArcherDeviceInfoRequest request, ServerCallContext context)
    {
        var release = Read("/etc/os-release").Split('\n').Select(l => l.Split('=', 2)).Where(p => p.Length == 2)
            .GroupBy(p => p[0]).ToDictionary(g => g.Key, g => g.First()[1].Trim('"'));
        return Task.FromResult(new GetArcherDeviceInfoResponse
        {
            UserData = request.UserData,
            Board = Read("/sys/class/dmi/id/board_name"),
            HardwareRevision = Read("/sys/class/dmi/id/product_version"),
            Model = Read("/sys/class/dmi/id/product_name"),
            OsName = release.GetValueOrDefault("NAME", Environment.OSVersion.Platform.ToString()),
            OsVersion = release.GetValueOrDefault("VERSION_ID", Environment.OSVersion.Version.ToString()),
            Serial = state.CoreId,
        });
    }

    private static string Read(string path) => File.Exists(path) ? File.ReadAllText(path).Trim() : "";
}

public sealed class ArcherGpioServiceImpl : ArcherGpioService.ArcherGpioServiceBase
{
    public override Task<ListGpioLinesResponse> ListGpioLines(ListGpioLinesRequest request, ServerCallContext context) =>
        Task.FromResult(new ListGpioLinesResponse { UserData = request.UserData });

    public override Task<SetGpioOutputResponse> SetGpioOutput(SetGpioOutputRequest request, ServerCallContext context) =>
        Task.FromResult(new SetGpioOutputResponse { UserData = request.UserData, Error = $"There is no GPIO line '{request.Line}'." });

    public override Task<PulseGpioOutputResponse> PulseGpioOutput(PulseGpioOutputRequest request, ServerCallContext context) =>
        Task.FromResult(new PulseGpioOutputResponse { UserData = request.UserData, Error = $"There is no GPIO line '{request.Line}'." });

    /// <summary>No line ever changes: the stream stays open until the caller cancels.</summary>
    public override async Task WatchGpio(WatchGpioRequest request, IServerStreamWriter<GpioEvent> responseStream, ServerCallContext context)
    {
        try { await Task.Delay(Timeout.Infinite, context.CancellationToken); }
        catch (OperationCanceledException) { }
    }
}

/// <summary>One for the life of the stand-in (registered as a singleton), as it holds the settings.</summary>
public sealed class ArcherAnalogServiceImpl : ArcherAnalogService.ArcherAnalogServiceBase
{
    private readonly SortedDictionary<uint, AnalogInputSettings> _inputs = new();
    private readonly SortedDictionary<uint, AnalogOutputSettings> _outputs = new();

    public override Task<GetAnalogSettingsResponse> GetAnalogSettings(GetAnalogSettingsRequest request, ServerCallContext context)
    {
        lock (_inputs)
            return Task.FromResult(new GetAnalogSettingsResponse
            {
                UserData = request.UserData, Inputs = { _inputs.Values.Select(i => i.Clone()) }, Outputs = { _outputs.Values.Select(o => o.Clone()) },
            });
    }

    /// <summary>Takes each input and output sent in place of the one with its number, and answers with all it holds.</summary>
    public override Task<SetAnalogSettingsResponse> SetAnalogSettings(SetAnalogSettingsRequest request, ServerCallContext context)
    {
        lock (_inputs)
        {
            foreach (var input in request.Inputs) _inputs[input.Input] = input.Clone();
            foreach (var output in request.Outputs) _outputs[output.Output] = output.Clone();
            return Task.FromResult(new SetAnalogSettingsResponse
            {
                UserData = request.UserData, Ok = true, Inputs = { _inputs.Values.Select(i => i.Clone()) }, Outputs = { _outputs.Values.Select(o => o.Clone()) },
            });
        }
    }
}
