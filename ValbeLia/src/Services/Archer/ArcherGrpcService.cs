/*
 * Builds five generated gRPC clients on the channel held by the base class and exposes each remote
 * call as a method. Unary calls get an absolute deadline computed when the method is called: 15
 * seconds, or 60 seconds for SetAnalogSettings. WatchGpio opens a server stream and UploadFirmware
 * a client stream; neither sets a deadline, so only the cancellation token bounds them.
 * UploadFirmware sends the file header in the first message and data in every message.
 * InstallFirmware is a separate call that takes an upload id.
 */
using Google.Protobuf;
using Grpc.Core;
using Grpc.Net.Client;
using ValbeLia.Protos;

namespace ValbeLia.Services.Archer
{
    /// <summary>
    /// Client for the Archer unit's gRPC services: device info, GPIO, analog settings,
    /// network settings and firmware.
    /// </summary>
    public class ArcherGrpcService : BaseGrpcService
    {
        /// <summary>
        /// Deadline turns this span into an absolute UTC time for each call, so every call gets the
        /// full span from the moment it is made.
        /// </summary>
        private static readonly TimeSpan ShortDeadline = TimeSpan.FromSeconds(15);

        // Applying analog settings gets a longer deadline than the other calls.
        private static readonly TimeSpan AnalogDeadline = TimeSpan.FromSeconds(60);

        /// <summary>
        /// Each upload message carries at most 262,144 bytes. A 600 KiB file goes as three messages
        /// of 256, 256 and 88 KiB.
        /// </summary>
        private const int ChunkSize = 256 * 1024;

        private readonly ArcherDeviceService.ArcherDeviceServiceClient _device;
        private readonly ArcherGpioService.ArcherGpioServiceClient _gpio;
        private readonly ArcherAnalogService.ArcherAnalogServiceClient _analog;
        private readonly ArcherNetworkService.ArcherNetworkServiceClient _network;
        private readonly ArcherFirmwareService.ArcherFirmwareServiceClient _firmware;

        /// <summary>
        /// All five clients share the same channel, so disposing or shutting down that channel
        /// affects every call made here.
        /// </summary>
        public ArcherGrpcService(GrpcChannel channel) : base(channel)
        {
            _device = new ArcherDeviceService.ArcherDeviceServiceClient(_channel);
            _gpio = new ArcherGpioService.ArcherGpioServiceClient(_channel);
            _analog = new ArcherAnalogService.ArcherAnalogServiceClient(_channel);
            _network = new ArcherNetworkService.ArcherNetworkServiceClient(_channel);
            _firmware = new ArcherFirmwareService.ArcherFirmwareServiceClient(_channel);
        }

        /// <summary>
        /// gRPC deadlines are absolute DateTime values, so the span is added to the current UTC
        /// time.
        /// </summary>
        private static DateTime Deadline(TimeSpan span) => DateTime.UtcNow.Add(span);

        public Task<GetArcherDeviceInfoResponse> GetDeviceInfo(CancellationToken cancellationToken = default) =>
            _device.GetDeviceInfoAsync(new GetArcherDeviceInfoRequest(), deadline: Deadline(ShortDeadline), cancellationToken: cancellationToken).ResponseAsync;

        public Task<ListGpioLinesResponse> ListGpioLines(CancellationToken cancellationToken = default) =>
            _gpio.ListGpioLinesAsync(new ListGpioLinesRequest(), deadline: Deadline(ShortDeadline), cancellationToken: cancellationToken).ResponseAsync;

        public Task<SetGpioOutputResponse> SetGpioOutput(string line, bool value, CancellationToken cancellationToken = default) =>
            _gpio.SetGpioOutputAsync(new SetGpioOutputRequest { Line = line, Value = value }, deadline: Deadline(ShortDeadline), cancellationToken: cancellationToken).ResponseAsync;

        public Task<PulseGpioOutputResponse> PulseGpioOutput(string line, uint durationMs, CancellationToken cancellationToken = default) =>
            _gpio.PulseGpioOutputAsync(new PulseGpioOutputRequest { Line = line, DurationMs = durationMs }, deadline: Deadline(ShortDeadline), cancellationToken: cancellationToken).ResponseAsync;

        /// <summary>
        /// The stream stays open, so no deadline is set; the caller receives the call, reads its
        /// ResponseStream and is responsible for disposing it.
        /// </summary>
        public AsyncServerStreamingCall<GpioEvent> WatchGpio(CancellationToken cancellationToken = default) =>
            _gpio.WatchGpio(new WatchGpioRequest(), cancellationToken: cancellationToken);

        public Task<GetAnalogSettingsResponse> GetAnalogSettings(CancellationToken cancellationToken = default) =>
            _analog.GetAnalogSettingsAsync(new GetAnalogSettingsRequest(), deadline: Deadline(ShortDeadline), cancellationToken: cancellationToken).ResponseAsync;

        /// <summary>
        /// The only call with AnalogDeadline, which allows 60 seconds instead of 15.
        /// </summary>
        public Task<SetAnalogSettingsResponse> SetAnalogSettings(SetAnalogSettingsRequest request, CancellationToken cancellationToken = default) =>
            _analog.SetAnalogSettingsAsync(request, deadline: Deadline(AnalogDeadline), cancellationToken: cancellationToken).ResponseAsync;

        public Task<GetArcherNetworkResponse> GetNetwork(CancellationToken cancellationToken = default) =>
            _network.GetArcherNetworkAsync(new GetArcherNetworkRequest(), deadline: Deadline(ShortDeadline), cancellationToken: cancellationToken).ResponseAsync;

        /// <summary>
        /// revertAfterS is passed through as is; ArcherNetwork.DefaultRevertSeconds gives 120. The
        /// change is later settled by ConfirmNetwork or RevertNetwork for the same iface.
        /// </summary>
        public Task<SetArcherNetworkResponse> SetNetwork(string iface, ArcherNetworkConfig? config, int revertAfterS, CancellationToken cancellationToken = default) =>
            _network.SetArcherNetworkAsync(new SetArcherNetworkRequest { Interface = iface, Config = config, RevertAfterS = revertAfterS }, deadline: Deadline(ShortDeadline), cancellationToken: cancellationToken).ResponseAsync;

        public Task<ConfirmArcherNetworkResponse> ConfirmNetwork(string iface, CancellationToken cancellationToken = default) =>
            _network.ConfirmArcherNetworkAsync(new ConfirmArcherNetworkRequest { Interface = iface }, deadline: Deadline(ShortDeadline), cancellationToken: cancellationToken).ResponseAsync;

        public Task<RevertArcherNetworkResponse> RevertNetwork(string iface, CancellationToken cancellationToken = default) =>
            _network.RevertArcherNetworkAsync(new RevertArcherNetworkRequest { Interface = iface }, deadline: Deadline(ShortDeadline), cancellationToken: cancellationToken).ResponseAsync;

        public Task<GetFirmwareStatusResponse> GetFirmwareStatus(CancellationToken cancellationToken = default) =>
            _firmware.GetFirmwareStatusAsync(new GetFirmwareStatusRequest(), deadline: Deadline(ShortDeadline), cancellationToken: cancellationToken).ResponseAsync;

        public Task<InstallFirmwareResponse> InstallFirmware(string uploadId, CancellationToken cancellationToken = default) =>
            _firmware.InstallFirmwareAsync(new InstallFirmwareRequest { UploadId = uploadId }, deadline: Deadline(ShortDeadline), cancellationToken: cancellationToken).ResponseAsync;

        /// <summary>Streams the firmware to the unit in chunks, calling <paramref name="progress"/> with the bytes sent. The first message carries the declared size, sha256 and file name.</summary>
        public async Task<UploadFirmwareResponse> UploadFirmware(Stream firmware, long size, string sha256, string fileName, IProgress<long> progress, CancellationToken cancellationToken)
        {
            // The using declaration disposes the call when the method exits, including when a
            // write or the response throws.
            using var call = _firmware.UploadFirmware(cancellationToken: cancellationToken);
            // A single buffer is reused for every read; ByteString.CopyFrom copies the bytes out
            // before the next read overwrites them.
            var buffer = new byte[ChunkSize];
            bool first = true;
            long sent = 0;
            while (true)
            {
                int read = await firmware.ReadAsync(buffer, cancellationToken);
                // End of stream stops the loop before sending, except on the first pass, so an
                // empty file still sends one message that carries the header.
                if (read <= 0 && !first)
                    break;
                var request = new UploadFirmwareRequest { Data = ByteString.CopyFrom(buffer, 0, read) };
                // Size, sha256 and file name are sent only in the first message; later messages
                // carry data alone.
                if (first)
                {
                    request.Size = size;
                    request.Sha256 = sha256;
                    request.FileName = fileName;
                    first = false;
                }
                await call.RequestStream.WriteAsync(request, cancellationToken);
                // Progress reports running totals, for example 262144, 524288 and then 614400 for
                // a 600 KiB file.
                sent += read;
                progress?.Report(sent);
                // Reached only by an empty first read, after the message that carries only the
                // header.
                if (read == 0)
                    break;
            }
            // The request side is closed before the response is awaited, which tells the server
            // that no more chunks follow.
            await call.RequestStream.CompleteAsync();
            return await call.ResponseAsync;
        }
    }
}
