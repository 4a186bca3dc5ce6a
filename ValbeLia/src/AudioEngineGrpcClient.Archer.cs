using Grpc.Core;
using ValbeLia.Services.Archer;
using ValbeLia.WebServer.Models;

namespace ValbeLia
{
    /// <summary>The Archer unit's services, reached over the same channel as the core's.</summary>
    public partial class AudioEngineGrpcClient
    {
        private ArcherGrpcService? _archer;
        private readonly object _gpioStreamLock = new();
        private CancellationTokenSource? _gpioStreamCts;

        public ArcherGrpcService Archer => _archer ??= new ArcherGrpcService(Channel);

        /// <summary>
        /// Pushes the unit's GPIO line changes, tagged with this instance, to the ArcherGpio
        /// websocket channel until StopGpioStream; the watch is reopened while the instance is alive.
        /// </summary>
        public void StartGpioStream()
        {
            lock (_gpioStreamLock)
            {
                if (_gpioStreamCts != null)
                    return;
                _gpioStreamCts = new CancellationTokenSource();
                var ct = _gpioStreamCts.Token;
                _ = Task.Run(async () =>
                {
                    while (!ct.IsCancellationRequested)
                    {
                        try
                        {
                            if (_isAlive)
                            {
                                using var call = Archer.WatchGpio(ct);
                                while (await call.ResponseStream.MoveNext(ct))
                                {
                                    var gpio = call.ResponseStream.Current;
                                    await _websockets.BroadcastMessage(WebSocketChannel.ArcherGpio, new
                                    {
                                        InstanceId = _quameniaInstanceId, gpio.Line, gpio.Value, gpio.TimestampUnixMs, gpio.Initial
                                    });
                                }
                            }
                            await Task.Delay(1000, ct);
                        }
                        catch (OperationCanceledException) { break; }
                        catch (RpcException) when (ct.IsCancellationRequested) { break; }
                        catch (RpcException)
                        {
                            // The unit dropped or refused the watch; it is asked again a second later.
                            try { await Task.Delay(1000, ct); } catch (OperationCanceledException) { break; }
                        }
                    }
                }, ct);
            }
        }

        public void StopGpioStream()
        {
            lock (_gpioStreamLock)
            {
                _gpioStreamCts?.Cancel();
                _gpioStreamCts?.Dispose();
                _gpioStreamCts = null;
            }
        }
    }
}
