/*
 * Connects the web server to one remote audio-engine instance over a single gRPC channel, exposes
 * that instance's services as forwarding methods, and runs background loops that relay its
 * server-streaming telemetry to WebSocket subscribers. The constructor opens the channel and
 * builds every service wrapper over it; most public methods pass their arguments unchanged to one
 * wrapper and return its task or streaming call. Each push stream has a Start/Stop pair with its
 * own lock, cancellation source and task, and a running loop retries after a one-second pause on
 * errors; all but the log loop idle until SetAlive(true) or UpdateHeartbeat marks the instance
 * alive. The two crosspoint-activator loops share two dictionaries under one lock and broadcast
 * them together as one combined snapshot. Dispose stops the loops before it disposes the channel,
 * and each payload the loops here broadcast carries the instance ID passed to the constructor.
 */
using Google.Protobuf;
using Grpc.Core;
using Grpc.Net.Client;
using ValbeLia.Protos;
using ValbeLia.Services.Scheduler;
using ValbeLia.WebServer.Models;
using ValbeLia.WebServer.Services;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia
{
    // Inside the namespace, so the service wrappers win over the generated services of the same name.
    using ValbeLia.Services;

    /// <summary>
    /// gRPC client for calling remote AudioEngine services
    /// </summary>
    public partial class AudioEngineGrpcClient : IDisposable
    {
        /// <summary>
        /// Endpoint string given to the constructor; it is read twice there, once by
        /// CoreTrust.Describe for the TLS flags and once by Utilities.CreateGrpcChannel, and is
        /// then only exposed through ServiceEndpoint.
        /// </summary>
        private readonly string _serviceEndpoint;
        /// <summary>
        /// Broadcast sink that every push loop awaits for each message. Dispose does not dispose
        /// it, so its lifetime belongs to whoever passed it in.
        /// </summary>
        private readonly WebsocketsService _websockets;
        /// <summary>
        /// One channel shared by all service wrappers built in the constructor. It is disposed only
        /// at the end of Dispose, after the shown loops have been asked to stop, so wrapper calls
        /// made after that fail instead of opening a new connection.
        /// </summary>
        private readonly GrpcChannel _channel;
        /// <summary>
        /// Set on the first Dispose call so a second call returns at once instead of stopping loops
        /// and disposing the channel twice.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Liveness flag written by SetAlive and read by the loop threads without a lock. While it
        /// is false those loops sleep in one-second steps and open no stream; it is only checked
        /// before each connection attempt, so turning it false does not end a stream that is
        /// already open.
        /// </summary>
        private bool _isAlive;
        /// <summary>
        /// Instance ID stamped into each WebSocket payload so browsers viewing several instances
        /// can tell the messages apart. Only the constructor assigns it.
        /// </summary>
        private int _quameniaInstanceId;
        /// <summary>
        /// UTC time of the last alive report; DateTime.MinValue until SetAlive(true) or
        /// UpdateHeartbeat runs for the first time.
        /// </summary>
        private DateTime _lastHeartbeat;

        // Per-instance push streams for live telemetry.
        private CancellationTokenSource? _dbLevelsStreamCts;
        /// <summary>
        /// Loop task for the dB-level stream; non-null and not completed means a loop is running,
        /// which is the test both StartDbLevelsStream and IsDbLevelsStreamActive use.
        /// </summary>
        private Task? _dbLevelsStreamTask;
        /// <summary>
        /// Guards the dB-level source and task pair so a concurrent Start and Stop cannot both see
        /// or replace a half-set pair.
        /// </summary>
        private readonly object _dbLevelsStreamLock = new();

        /// <summary>
        /// Cancellation source for the PTP loop; Stop cancels it, clears the field and disposes it
        /// after waiting for the loop.
        /// </summary>
        private CancellationTokenSource? _ptpStreamCts;
        /// <summary>
        /// PTP loop task; cleared by StopPtpStream so a later Start can create a fresh loop even if
        /// the old one has not yet finished.
        /// </summary>
        private Task? _ptpStreamTask;
        /// <summary>
        /// Guards the PTP source and task fields in StartPtpStream and StopPtpStream.
        /// </summary>
        private readonly object _ptpStreamLock = new();

        // Crosspoint activator streams (read-only; a snapshot is fetched on
        // connect and incremental updates follow).
        private CancellationTokenSource? _outboundStreamActivatorStreamCts;
        /// <summary>
        /// Loop task for the outbound-stream activator stream; same running test as the other
        /// loops.
        /// </summary>
        private Task? _outboundStreamActivatorStreamTask;
        /// <summary>
        /// Guards only the outbound activator loop's source and task; the activator dictionary
        /// itself is protected by _crosspointActivatorsLock.
        /// </summary>
        private readonly object _outboundStreamActivatorStreamLock = new();

        /// <summary>
        /// Cancellation source for the output-device activator loop, replaced on each successful
        /// Start.
        /// </summary>
        private CancellationTokenSource? _outputDeviceActivatorStreamCts;
        /// <summary>
        /// Output-device activator loop task, cleared by StopOutputDeviceActivatorsStream.
        /// </summary>
        private Task? _outputDeviceActivatorStreamTask;
        /// <summary>
        /// Guards the output-device activator loop's source and task fields.
        /// </summary>
        private readonly object _outputDeviceActivatorStreamLock = new();

        // Live state map keyed by OutboundStreamActivator.Address.
        // Protected by _crosspointActivatorsLock.
        private readonly Dictionary<RemoteAddress, OutboundStreamActivator> _outboundStreamActivators = new();
        // Live state map keyed by OutputDeviceAudioActivator.DeviceId.
        // Protected by _crosspointActivatorsLock.
        private readonly Dictionary<int, OutputDeviceAudioActivator> _outputDeviceActivators = new();
        /// <summary>
        /// Single lock for both activator dictionaries, so BroadcastCrosspointActivators copies
        /// both maps in one consistent step even while the two loops update them from different
        /// threads. The maps are not cleared when a loop stops or fails, so the last known state
        /// stays until the next snapshot replaces it.
        /// </summary>
        private readonly object _crosspointActivatorsLock = new();

        // Log stream
        private CancellationTokenSource? _logStreamCts;
        /// <summary>
        /// Log loop task; unlike the other loops, this one does not wait for the alive flag before
        /// connecting.
        /// </summary>
        private Task? _logStreamTask;
        /// <summary>
        /// Guards the log loop's source, task and minimum severity during Start and Stop.
        /// </summary>
        private readonly object _logStreamLock = new();
        /// <summary>
        /// Minimum severity sent in each StreamLogsRequest. It is set only when StartLogStream
        /// actually starts a loop, so changing the level of a running stream needs StopLogStream
        /// followed by StartLogStream; each reconnect reuses the stored value.
        /// </summary>
        private LogSeverity _logStreamMinSeverity = LogSeverity.Info;

        // gRPC service instances
        private readonly OutputDeviceAudioService _outputDeviceAudioService;
        /// <summary>
        /// Every wrapper below is created once in the constructor over the shared channel and kept
        /// for the client's lifetime; none of them is disposed separately.
        /// </summary>
        private readonly InputDeviceAudioService _inputDeviceAudioService;
        private readonly InboundStreamService _inboundStreamService;
        private readonly DuplexStreamService _duplexStreamService;
        private readonly OutboundStreamService _outboundStreamService;
        private readonly PanelService _panelService;
        private readonly PartyLineService _partyLineService;
        private readonly SchedulerGrpcService _schedulerService;
        private readonly SystemService _systemService;
        private readonly IntermeshGrpcService _intermeshService;
        private readonly LinkTestGrpcService _linkTestService;
        private readonly PtpService _ptpService;
        private readonly DiagnosticToolsService _diagnosticToolsService;
        private readonly ChannelService _channelService;
        private readonly AudioFileService _audioFileService;
        private readonly ToneChannelService _toneChannelService;
        private readonly AudioRecordingService _audioRecordingService;
        private readonly SpeechToTextGrpcService _speechToTextService;
        private readonly SipUserAgentService _sipUserAgentService;
        /// <summary>
        /// Fully qualified because this update wrapper lives in its own namespace.
        /// </summary>
        private readonly ValbeLia.Services.Updates.UpdateGrpcService _updateService;
        private readonly StreamRoutingService _streamRoutingService;
        private readonly PacketForwardingService _packetForwardingService;
        private readonly WebUserService _webUserService;
        private readonly AutomationRulesGrpcService _automationRulesGrpcService;
        private readonly SdpGrpcService _sdpGrpcService;
        private readonly CoreLicenseService _coreLicenseService;

        /// <summary>
        /// System-event wrapper, used by StreamSystemEvents and GetRecentSystemEvents.
        /// </summary>
        private readonly SystemEventGrpcService _systemEventService;
        /// <summary>
        /// Certificate wrapper, used by the certificate status, install, generate and
        /// signing-request methods.
        /// </summary>
        private readonly CertificateGrpcService _certificateService;
        /// <summary>
        /// Auth wrapper, used by GetAuthStatus and the API-key, controller, revocation,
        /// stream-partner and restart methods.
        /// </summary>
        private readonly AuthGrpcService _authService;

        // Automation events stream — pushes rule-fire events to WebSocket subscribers
        private CancellationTokenSource? _automationEventsStreamCts;
        /// <summary>
        /// Automation-event loop task; same running test as the other loops.
        /// </summary>
        private Task? _automationEventsStreamTask;
        /// <summary>
        /// Guards the automation-event loop's source and task fields.
        /// </summary>
        private readonly object _automationEventsStreamLock = new();

        // SDP records stream — pushes discovered SDP records to WebSocket subscribers
        private CancellationTokenSource? _sdpRecordsStreamCts;
        /// <summary>
        /// SDP record loop task; same running test as the other loops.
        /// </summary>
        private Task? _sdpRecordsStreamTask;
        /// <summary>
        /// Guards the SDP record loop's source and task fields.
        /// </summary>
        private readonly object _sdpRecordsStreamLock = new();

        /// <summary>
        /// Builds the client without starting any push loop: callers must call the Start methods,
        /// and loops that check the alive flag idle until SetAlive(true) or UpdateHeartbeat runs.
        /// </summary>
        public AudioEngineGrpcClient(int quameniaInstanceId, string serviceEndpoint, WebsocketsService websockets)
        {
            _websockets = websockets;
            _quameniaInstanceId = quameniaInstanceId;
            _serviceEndpoint = serviceEndpoint;

            // The TLS flags are computed once from the endpoint string and stored in get-only
            // properties, so they describe this endpoint for the client's whole lifetime.
            var (usesTls, tlsVerified) = ValbeLia.Security.CoreTrust.Describe(_serviceEndpoint, false);
            UsesTls = usesTls;
            TlsVerified = tlsVerified;

            // The channel must exist before the wrappers below, since each wrapper is constructed
            // from it.
            _channel = Utilities.CreateGrpcChannel(_serviceEndpoint);
            // A new client starts as not alive with a heartbeat of DateTime.MinValue, so IsAlive
            // is false and LastHeartbeat reads as never seen until the first alive report.
            _isAlive = false;
            _lastHeartbeat = DateTime.MinValue;

            // All wrappers share the one channel, so disposing it in Dispose affects every one of
            // them at once.
            _outputDeviceAudioService = new OutputDeviceAudioService(_channel);
            _inputDeviceAudioService = new InputDeviceAudioService(_channel);
            _inboundStreamService = new InboundStreamService(_channel);
            _duplexStreamService = new DuplexStreamService(_channel);
            _outboundStreamService = new OutboundStreamService(_channel);
            _panelService = new PanelService(_channel);
            _partyLineService = new PartyLineService(_channel);
            _schedulerService = new SchedulerGrpcService(_channel);
            _systemService = new SystemService(_channel);
            _intermeshService = new IntermeshGrpcService(_channel);
            _linkTestService = new LinkTestGrpcService(_channel);
            _ptpService = new PtpService(_channel);
            _diagnosticToolsService = new DiagnosticToolsService(_channel);
            _channelService = new ChannelService(_channel);
            _audioFileService = new AudioFileService(_channel);
            _toneChannelService = new ToneChannelService(_channel);
            _audioRecordingService = new AudioRecordingService(_channel);
            _speechToTextService = new SpeechToTextGrpcService(_channel);
            _sipUserAgentService = new SipUserAgentService(_channel);
            _updateService = new ValbeLia.Services.Updates.UpdateGrpcService(_channel);
            _streamRoutingService = new StreamRoutingService(_channel);
            _packetForwardingService = new PacketForwardingService(_channel);
            _webUserService = new WebUserService(_channel);
            _automationRulesGrpcService = new AutomationRulesGrpcService(_channel);
            _sdpGrpcService = new SdpGrpcService(_channel);
            _coreLicenseService = new CoreLicenseService(_channel);
            _systemEventService = new SystemEventGrpcService(_channel);
            _certificateService = new CertificateGrpcService(_channel);
            _authService = new AuthGrpcService(_channel);
        }

        /// <summary>
        /// Stops every push loop and then disposes the channel. The Stop methods shown here wait up
        /// to 1 s for the dB-level loop and 2 s each for the PTP, two activator, log, automation
        /// and SDP loops, so Dispose can block for about 13 s plus the GPIO stop.
        /// </summary>
        public void Dispose()
        {
            // A repeated Dispose returns here, so the Stop calls and the channel disposal run at
            // most once.
            if (_disposed)
                return;
            _disposed = true;

            // Loops are stopped before the channel is disposed so they are cancelled and briefly
            // waited on while the channel they read from still exists.
            StopDbLevelsStream();
            StopPtpStream();
            StopOutboundStreamActivatorsStream();
            StopOutputDeviceActivatorsStream();
            StopLogStream();
            StopAutomationEventsStream();
            StopSdpRecordsStream();
            StopGpioStream();

            // After this, calls through any wrapper, accessor or forwarding method on this client
            // fail with ObjectDisposedException from the channel.
            _channel.Dispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The instance that owns this gRPC connection. Used when broadcasting
        /// WebSocket telemetry so the browser can tell the per-instance payloads apart.
        /// </summary>
        public int QuameniaInstanceId => _quameniaInstanceId;
        /// <summary>
        /// Endpoint string exactly as given to the constructor.
        /// </summary>
        public string ServiceEndpoint => _serviceEndpoint;

        /// <summary>
        /// Exposes the underlying gRPC channel.
        /// </summary>
        public GrpcChannel Channel => _channel;

        /// <summary>
        /// Reads the flag without a lock; the value reflects the most recent SetAlive or
        /// UpdateHeartbeat call.
        /// </summary>
        public bool IsAlive => _isAlive;
        /// <summary>
        /// Private setter, so only SetAlive and UpdateHeartbeat change the timestamp.
        /// </summary>
        public DateTime LastHeartbeat
        {
            get => _lastHeartbeat;
            private set => _lastHeartbeat = value;
        }

        /// <summary>
        /// True if the endpoint uses a TLS channel.
        /// </summary>
        public bool UsesTls { get; }

        /// <summary>
        /// True if the endpoint uses TLS and its certificate is trusted.
        /// </summary>
        public bool TlsVerified { get; }

        /// <summary>
        /// The gRPC auth mode reported by the instance. Null until the first
        /// GetAuthStatus() call populates it.
        /// </summary>
        public GrpcAuthMode? AuthMode { get; set; }

        /// <summary>
        /// Records liveness; only true stamps LastHeartbeat, so after SetAlive(false) the property
        /// still holds the last time the instance was reported alive. Example: alive at 10:00:00
        /// UTC, then false at 10:00:30 UTC, and LastHeartbeat stays 10:00:00.
        /// </summary>
        public void SetAlive(bool isAlive)
        {
            _isAlive = isAlive;
            if (isAlive)
                LastHeartbeat = DateTime.UtcNow;
        }

        /// <summary>
        /// True from a successful StartDbLevelsStream until the loop task completes, which happens
        /// after cancellation; read under the same lock Start and Stop use, so it never sees a task
        /// and source pair in mid-replacement.
        /// </summary>
        public bool IsDbLevelsStreamActive
        {
            get
            {
                lock (_dbLevelsStreamLock)
                {
                    return _dbLevelsStreamTask != null && !_dbLevelsStreamTask.IsCompleted;
                }
            }
        }

        /// <summary>
        /// Same test for the log loop; note that a running log loop may be retrying every second
        /// against an unreachable instance and still reports true.
        /// </summary>
        public bool IsLogStreamActive
        {
            get
            {
                lock (_logStreamLock)
                {
                    return _logStreamTask != null && !_logStreamTask.IsCompleted;
                }
            }
        }

        /// <summary>
        /// Same running test for the automation-event loop, under its own lock.
        /// </summary>
        public bool IsAutomationEventsStreamActive
        {
            get
            {
                lock (_automationEventsStreamLock)
                {
                    return _automationEventsStreamTask != null && !_automationEventsStreamTask.IsCompleted;
                }
            }
        }

        /// <summary>
        /// Same running test for the SDP record loop, under its own lock.
        /// </summary>
        public bool IsSdpRecordsStreamActive
        {
            get
            {
                lock (_sdpRecordsStreamLock)
                {
                    return _sdpRecordsStreamTask != null && !_sdpRecordsStreamTask.IsCompleted;
                }
            }
        }

        /// <summary>
        /// Starts the per-instance DbLevels push stream. Idempotent — calling more
        /// than once while a stream is already running is a no-op.
        /// Reconnects automatically after a brief delay on errors.
        /// </summary>
        public void StartDbLevelsStream()
        {
            // Holding the lock through the check and assignment prevents two concurrent callers
            // from both seeing no task and launching two loops.
            lock (_dbLevelsStreamLock)
            {
                // A running loop makes Start a no-op; a task that exists but has completed is
                // replaced by a new loop.
                if (_dbLevelsStreamTask != null && !_dbLevelsStreamTask.IsCompleted)
                    return;

                // A fresh source per start; the token is copied into a local so the loop keeps
                // following this source even after Stop clears the field.
                _dbLevelsStreamCts = new CancellationTokenSource();
                var ct = _dbLevelsStreamCts.Token;

                // Passing the token to Task.Run means a cancellation that arrives before the loop
                // is scheduled prevents it from running at all.
                _dbLevelsStreamTask = Task.Run(async () =>
                {
                    // Outer retry loop: each pass opens one server stream, reads it until it ends
                    // or fails, then reconnects; only cancellation leaves the loop.
                    while (!ct.IsCancellationRequested)
                    {
                        try
                        {
                            // While the instance is not marked alive, the loop checks again every
                            // second without opening a stream; a cancellation during the delay
                            // throws and ends the loop.
                            if (!_isAlive)
                            {
                                await Task.Delay(1000, ct);
                                continue;
                            }

                            // The using disposes the call when this pass of the try block ends, so
                            // a failed or finished stream is torn down before the next attempt
                            // opens a new one.
                            using var call = _diagnosticToolsService.StreamAudioDbLevels();

                            // MoveNext returning false means the server ended the stream normally;
                            // the outer loop then reconnects at once, with no one-second delay.
                            while (await call.ResponseStream.MoveNext(ct))
                            {
                                var response = call.ResponseStream.Current;
                                // Tags the converted levels with this instance's ID before
                                // broadcasting.
                                var dto = StreamAudioDbLevelsResponseDto.FromProto(response, _quameniaInstanceId);
                                // Responses whose converted DTO has no channel list are dropped
                                // instead of broadcast.
                                if (dto.Channels == null) continue;

                                // The broadcast is awaited before the next message is read, so a
                                // slow WebSocket fan-out slows how fast this stream is consumed.
                                await _websockets.BroadcastMessage(WebSocketChannel.AudioDbLevels, dto);
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            // Cancellation from Stop or Dispose ends the loop, whether it surfaces
                            // from MoveNext or from the offline delay.
                            break;
                        }
                        catch (Exception)
                        {
                            // Any other error, such as a lost connection, is discarded and retried
                            // after one second. If cancellation surfaced as a different exception
                            // type, the delay with the cancelled token throws
                            // OperationCanceledException here and the loop still ends.
                            try { await Task.Delay(1000, ct); } catch (OperationCanceledException) { break; }
                        }
                    }
                }, ct);
            }
        }

        /// <summary>
        /// Stops the per-instance DbLevels push stream (if running).
        /// </summary>
        public void StopDbLevelsStream()
        {
            // The source and task are taken out under the lock but waited on outside it, so the
            // lock is not held during the wait and a new Start can run as soon as the fields are
            // cleared.
            CancellationTokenSource? cts = null;
            Task? task = null;

            lock (_dbLevelsStreamLock)
            {
                if (_dbLevelsStreamCts != null)
                {
                    // Cancelling inside the lock means a loop that the next Start might check is
                    // already told to stop before its task is detached.
                    _dbLevelsStreamCts.Cancel();
                    cts = _dbLevelsStreamCts;
                    _dbLevelsStreamCts = null;
                }
                // The task is detached even when no source existed; if nothing was started both
                // locals stay null and Stop returns without waiting.
                task = _dbLevelsStreamTask;
                _dbLevelsStreamTask = null;
            }

            if (task != null)
            {
                // Waits at most 1 s; Wait returns false on timeout and the loop is left to finish
                // by itself. A task cancelled before it ran makes Wait throw AggregateException,
                // which is swallowed here.
                try { task.Wait(1000); } catch (AggregateException) { }
            }
            // Disposed only after the wait, so in the normal case the loop has finished with the
            // token before its source is released.
            cts?.Dispose();
        }

        /// <summary>
        /// Starts the per-instance PTP status push stream. Idempotent — calling
        /// more than once while a stream is already running is a no-op.
        /// Each message is tagged with this instance's ID so the browser can
        /// demultiplex when an admin opens the dashboard for multiple instances.
        /// </summary>
        public void StartPtpStream()
        {
            // Same single-loop guard as StartDbLevelsStream: check and create under the lock.
            lock (_ptpStreamLock)
            {
                // Running loop means no-op; a completed task is replaced.
                if (_ptpStreamTask != null && !_ptpStreamTask.IsCompleted)
                    return;

                // Fresh source per start, with its token captured for the loop.
                _ptpStreamCts = new CancellationTokenSource();
                var ct = _ptpStreamCts.Token;

                // The loop is scheduled with the same token, so a cancellation before scheduling
                // skips it.
                _ptpStreamTask = Task.Run(async () =>
                {
                    // Each pass fetches one status, then follows the stream until it ends or
                    // fails; only cancellation exits.
                    while (!ct.IsCancellationRequested)
                    {
                        try
                        {
                            // Not alive means a one-second idle check with no RPC; cancellation
                            // during the wait ends the loop.
                            if (!_isAlive)
                            {
                                await Task.Delay(1000, ct);
                                continue;
                            }

                            // Fetch a starting snapshot, then follow the
                            // server-streaming RPC.
                            var initial = await _ptpService.GetPtpStatus(ct);
                            // Broadcasting the fetched status first means each connect or
                            // reconnect republishes current PTP state even before the stream
                            // delivers anything. Both RPCs here take the loop's token, so Stop can
                            // interrupt either one.
                            await _websockets.BroadcastMessage(WebSocketChannel.InstancePtpStatus, initial.ToWebSocketDto(_quameniaInstanceId));

                            // The using disposes the stream at the end of each pass so the next
                            // attempt opens a fresh call.
                            using var stream = _ptpService.GetPtpStatusStream(ct);
                            // A normal server end leaves this loop and the outer loop reconnects
                            // immediately, fetching a new status first.
                            while (await stream.ResponseStream.MoveNext(ct))
                            {
                                // Each update is converted to the same tagged DTO type as the
                                // initial status, so subscribers handle both alike.
                                var resp = stream.ResponseStream.Current;
                                var dto = resp.ToWebSocketDto(_quameniaInstanceId);
                                await _websockets.BroadcastMessage(WebSocketChannel.InstancePtpStatus, dto);
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            // Cancellation from Stop or Dispose ends the loop.
                            break;
                        }
                        catch (Exception)
                        {
                            // Other errors are dropped and retried after one second; cancellation
                            // during that wait ends the loop.
                            try { await Task.Delay(1000, ct); } catch (OperationCanceledException) { break; }
                        }
                    }
                }, ct);
            }
        }

        /// <summary>
        /// Stops the PTP loop by the same steps as StopDbLevelsStream, but waits up to 2 s instead
        /// of 1 s.
        /// </summary>
        public void StopPtpStream()
        {
            // Locals let the wait and disposal happen after the lock is released.
            CancellationTokenSource? cts = null;
            Task? task = null;

            lock (_ptpStreamLock)
            {
                if (_ptpStreamCts != null)
                {
                    // Cancelled under the lock so the loop is signalled before its task is
                    // detached.
                    _ptpStreamCts.Cancel();
                    cts = _ptpStreamCts;
                    _ptpStreamCts = null;
                }
                // Detaching the task lets a later Start launch a new loop even if this one
                // outlives the wait.
                task = _ptpStreamTask;
                _ptpStreamTask = null;
            }

            if (task != null)
            {
                // Timeout returns quietly; AggregateException from a task cancelled before it ran
                // is swallowed.
                try { task.Wait(2000); } catch (AggregateException) { }
            }
            // The source is released after the wait; null when nothing was running.
            cts?.Dispose();
        }

        /// <summary>
        /// Starts the read-only OutboundStreamActivator push stream. A snapshot
        /// is fetched on connect; subsequent messages carry CREATE / UPDATE /
        /// DESTROY events.
        /// </summary>
        public void StartOutboundStreamActivatorsStream()
        {
            // Same single-loop guard: check and create under the loop's own lock, separate from
            // the dictionary lock.
            lock (_outboundStreamActivatorStreamLock)
            {
                // Running loop means no-op; a completed task is replaced.
                if (_outboundStreamActivatorStreamTask != null && !_outboundStreamActivatorStreamTask.IsCompleted)
                    return;

                // Fresh source for this run, token captured for the loop.
                _outboundStreamActivatorStreamCts = new CancellationTokenSource();
                var ct = _outboundStreamActivatorStreamCts.Token;

                // Scheduled with the token so an early cancellation skips it.
                _outboundStreamActivatorStreamTask = Task.Run(async () =>
                {
                    // Each pass rebuilds the outbound activator map from a snapshot and then
                    // applies stream events until the stream ends or fails.
                    while (!ct.IsCancellationRequested)
                    {
                        try
                        {
                            // Idles in one-second steps while the instance is not alive;
                            // cancellation during the wait ends the loop.
                            if (!_isAlive)
                            {
                                await Task.Delay(1000, ct);
                                continue;
                            }

                            // The event stream is opened before the snapshot is fetched, which is
                            // the reverse of the PTP loop's order.
                            using var call = _outboundStreamService.StreamOutboundStreamAudioActivators();

                            // Take a one-shot snapshot first so clients connecting
                            // between StreamOutboundStreamAudioActivators establishment and
                            // the server's first push see current state immediately.
                            var snapshot = await _outboundStreamService.GetOutboundStreamAudioActivators();
                            // The snapshot replaces the whole map: entries that vanished while
                            // disconnected are dropped. Example: map holds A and B, snapshot
                            // returns B and C, so the map becomes B and C. A duplicate address in
                            // the snapshot keeps the later activator.
                            lock (_crosspointActivatorsLock)
                            {
                                _outboundStreamActivators.Clear();
                                foreach (var activator in snapshot)
                                    _outboundStreamActivators[activator.Address] = activator;
                            }
                            // Broadcast after the lock is released; BroadcastCrosspointActivators
                            // takes the lock again to copy both maps.
                            await BroadcastCrosspointActivators();

                            // Each event is applied to the map in arrival order, then the whole
                            // combined map is broadcast again.
                            while (await call.ResponseStream.MoveNext(ct))
                            {
                                var resp = call.ResponseStream.Current;
                                // Events without an activator or without an address cannot be
                                // keyed and are skipped without a broadcast.
                                if (resp.Activator?.Address != null)
                                {
                                    lock (_crosspointActivatorsLock)
                                    {
                                        // Destroy removes the entry by address, and removing an
                                        // absent address is a no-op; every other change type
                                        // inserts or overwrites, so a duplicate create acts as an
                                        // update.
                                        if (resp.ChangeType == TypeOfChange.Destroy)
                                            _outboundStreamActivators.Remove(resp.Activator.Address);
                                        else
                                            _outboundStreamActivators[resp.Activator.Address] = resp.Activator;
                                    }
                                    // Sends the full combined map, including output-device
                                    // activators, not only the changed entry.
                                    await BroadcastCrosspointActivators();
                                }
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            // Cancellation from Stop or Dispose ends the loop; the map keeps its
                            // contents.
                            break;
                        }
                        catch (Exception)
                        {
                            // Other errors wait one second and then reconnect, which fetches a new
                            // snapshot that replaces the map.
                            try { await Task.Delay(1000, ct); } catch (OperationCanceledException) { break; }
                        }
                    }
                }, ct);
            }
        }

        /// <summary>
        /// Stops the outbound activator loop; the activator dictionary is left as it was, so
        /// BroadcastCrosspointActivators keeps reporting its last contents.
        /// </summary>
        public void StopOutboundStreamActivatorsStream()
        {
            // Locals let the wait and disposal happen after the lock is released.
            CancellationTokenSource? cts = null;
            Task? task = null;

            lock (_outboundStreamActivatorStreamLock)
            {
                if (_outboundStreamActivatorStreamCts != null)
                {
                    // Cancelled under the lock so the loop is signalled before its task is
                    // detached.
                    _outboundStreamActivatorStreamCts.Cancel();
                    cts = _outboundStreamActivatorStreamCts;
                    _outboundStreamActivatorStreamCts = null;
                }
                // Detaching the task lets a later Start launch a new loop even if this one
                // outlives the wait.
                task = _outboundStreamActivatorStreamTask;
                _outboundStreamActivatorStreamTask = null;
            }

            if (task != null)
            {
                // Waits up to 2 s; a timeout returns quietly and AggregateException is swallowed.
                try { task.Wait(2000); } catch (AggregateException) { }
            }
            // Released after the wait; null when nothing was running.
            cts?.Dispose();
        }

        /// <summary>
        /// Starts the output-device activator loop, which works like the outbound one but keys its
        /// map by device ID; a running loop makes this a no-op.
        /// </summary>
        public void StartOutputDeviceActivatorsStream()
        {
            // Check and create under this loop's own lock.
            lock (_outputDeviceActivatorStreamLock)
            {
                // Running loop means no-op; a completed task is replaced.
                if (_outputDeviceActivatorStreamTask != null && !_outputDeviceActivatorStreamTask.IsCompleted)
                    return;

                // Fresh source for this run, token captured for the loop.
                _outputDeviceActivatorStreamCts = new CancellationTokenSource();
                var ct = _outputDeviceActivatorStreamCts.Token;

                // Scheduled with the token so an early cancellation skips it.
                _outputDeviceActivatorStreamTask = Task.Run(async () =>
                {
                    // Each pass rebuilds the output-device map from a snapshot, then applies
                    // stream events until the stream ends or fails.
                    while (!ct.IsCancellationRequested)
                    {
                        try
                        {
                            // Idles in one-second steps while the instance is not alive.
                            if (!_isAlive)
                            {
                                await Task.Delay(1000, ct);
                                continue;
                            }

                            // The event stream is opened before the snapshot, matching the
                            // outbound activator loop.
                            using var call = _outputDeviceAudioService.StreamOutputDeviceAudioActivators();

                            // The snapshot's activators replace the whole output-device map; a
                            // repeated device ID keeps the later entry.
                            var snapshot = await _outputDeviceAudioService.GetOutputDeviceAudioActivators();
                            // Both maps share one lock, so this rebuild cannot interleave with a
                            // broadcast copy or the other loop's updates.
                            lock (_crosspointActivatorsLock)
                            {
                                _outputDeviceActivators.Clear();
                                foreach (var activator in snapshot)
                                    _outputDeviceActivators[activator.DeviceId] = activator;
                            }
                            // Broadcast runs outside the lock and sends both activator lists.
                            await BroadcastCrosspointActivators();

                            // Events are applied in arrival order, each followed by a full
                            // broadcast.
                            while (await call.ResponseStream.MoveNext(ct))
                            {
                                var resp = call.ResponseStream.Current;
                                // Only a missing activator is skipped; the device ID is a plain
                                // int and needs no null check.
                                if (resp.Activator != null)
                                {
                                    lock (_crosspointActivatorsLock)
                                    {
                                        // Destroy removes by device ID, a no-op when absent; any
                                        // other change type inserts or overwrites.
                                        if (resp.ChangeType == TypeOfChange.Destroy)
                                            _outputDeviceActivators.Remove(resp.Activator.DeviceId);
                                        else
                                            _outputDeviceActivators[resp.Activator.DeviceId] = resp.Activator;
                                    }
                                    // Sends the full combined map again after each applied event.
                                    await BroadcastCrosspointActivators();
                                }
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            // Cancellation ends the loop and leaves the map as it was.
                            break;
                        }
                        catch (Exception)
                        {
                            // Other errors wait one second, then reconnect and rebuild the map
                            // from a fresh snapshot.
                            try { await Task.Delay(1000, ct); } catch (OperationCanceledException) { break; }
                        }
                    }
                }, ct);
            }
        }

        /// <summary>
        /// Stops the output-device activator loop; the output-device map is not cleared.
        /// </summary>
        public void StopOutputDeviceActivatorsStream()
        {
            // Locals let the wait and disposal happen after the lock is released.
            CancellationTokenSource? cts = null;
            Task? task = null;

            lock (_outputDeviceActivatorStreamLock)
            {
                if (_outputDeviceActivatorStreamCts != null)
                {
                    // Cancelled under the lock before the task is detached.
                    _outputDeviceActivatorStreamCts.Cancel();
                    cts = _outputDeviceActivatorStreamCts;
                    _outputDeviceActivatorStreamCts = null;
                }
                // Detaching the task lets a later Start run even if this loop outlives the wait.
                task = _outputDeviceActivatorStreamTask;
                _outputDeviceActivatorStreamTask = null;
            }

            if (task != null)
            {
                // Waits up to 2 s; a timeout returns quietly and AggregateException is swallowed.
                try { task.Wait(2000); } catch (AggregateException) { }
            }
            // Released after the wait; null when nothing was running.
            cts?.Dispose();
        }

        /// <summary>
        /// Snapshots the current combined activator map and broadcasts. Called
        /// after the dict is mutated by either of the input streams.
        /// </summary>
        private Task BroadcastCrosspointActivators()
        {
            // The payload is built under the lock and sent outside it, so the lock is not held
            // while the WebSocket broadcast runs and a slow send does not block the other loop's
            // map updates.
            InstanceCrosspointActivatorsWebSocketDto payload;
            // Both lists are copied to new lists inside the lock, so later map changes do not
            // affect a payload that is still being sent.
            lock (_crosspointActivatorsLock)
            {
                // Each payload carries both lists in full, so a change to one map resends the
                // other unchanged; order follows the dictionaries' enumeration, which Dictionary
                // does not define.
                payload = new InstanceCrosspointActivatorsWebSocketDto
                {
                    InstanceId = _quameniaInstanceId,
                    OutboundStreamActivators = _outboundStreamActivators.Values.Select(a => a.ToDto()).ToList(),
                    OutputDeviceActivators = _outputDeviceActivators.Values.Select(a => a.ToDto()).ToList(),
                };
            }
            // Returns the broadcast task instead of awaiting it; callers in the loops await it, so
            // their next event waits until this send completes.
            return _websockets.BroadcastMessage(WebSocketChannel.InstanceCrosspointActivators, payload);
        }

        /// <summary>
        /// Starts the per-instance log push stream. Idempotent — calling more
        /// than once while a stream is already running is a no-op.
        /// Pushes log entries to connected WebSocket clients tagged with this
        /// instance's ID. Reconnects automatically after a brief delay on errors.
        /// </summary>
        public void StartLogStream(LogSeverity minSeverity)
        {
            // Check and create under the log loop's lock; a second call while running keeps the
            // first call's severity.
            lock (_logStreamLock)
            {
                // Running loop means no-op, including when minSeverity differs from the running
                // one.
                if (_logStreamTask != null && !_logStreamTask.IsCompleted)
                    return;

                // Stored before the loop starts so every connection attempt of this run uses the
                // same level.
                _logStreamMinSeverity = minSeverity;
                // Fresh source per start, token captured for the loop.
                _logStreamCts = new CancellationTokenSource();
                var ct = _logStreamCts.Token;

                // Scheduled with the token so an early cancellation skips it.
                _logStreamTask = Task.Run(async () =>
                {
                    // There is no alive check in this loop: it connects at once and, while the
                    // instance is unreachable, fails and retries every second.
                    while (!ct.IsCancellationRequested)
                    {
                        try
                        {
                            // A new request is built on each attempt from the stored level.
                            var request = new StreamLogsRequest { MinSeverity = _logStreamMinSeverity };
                            // The using disposes the call at the end of each pass, before any
                            // reconnect.
                            using var call = _diagnosticToolsService.StreamLogs(request);

                            // A normal server end leaves this loop and the outer loop reconnects
                            // at once with no delay.
                            while (await call.ResponseStream.MoveNext(ct))
                            {
                                var response = call.ResponseStream.Current;
                                // Converts the entry and tags it with this instance's ID.
                                var broadcast = ValbeLia.WebServer.DataTransferObjects.InstanceLogEntryDto.FromProto(response, _quameniaInstanceId);

                                // Awaited per entry, so a slow broadcast slows consumption of the
                                // log stream.
                                await _websockets.BroadcastMessage(WebSocketChannel.InstanceLogs, broadcast);
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            // Cancellation from Stop or Dispose ends the loop.
                            break;
                        }
                        catch (Exception)
                        {
                            // Other errors wait one second before reconnecting; cancellation
                            // during the wait ends the loop.
                            try { await Task.Delay(1000, ct); } catch (OperationCanceledException) { break; }
                        }
                    }
                }, ct);
            }
        }

        /// <summary>
        /// Stops the per-instance log push stream (if running).
        /// </summary>
        public void StopLogStream()
        {
            // Locals let the wait and disposal happen after the lock is released.
            CancellationTokenSource? cts = null;
            Task? task = null;

            lock (_logStreamLock)
            {
                if (_logStreamCts != null)
                {
                    // Cancelled under the lock before the task is detached.
                    _logStreamCts.Cancel();
                    cts = _logStreamCts;
                    _logStreamCts = null;
                }
                // Detaching the task lets a later StartLogStream, perhaps with a new severity, run
                // even if this loop outlives the wait.
                task = _logStreamTask;
                _logStreamTask = null;
            }

            if (task != null)
            {
                // Waits up to 2 s; a timeout returns quietly and AggregateException is swallowed.
                try { task.Wait(2000); } catch (AggregateException) { }
            }
            // Released after the wait; null when nothing was running.
            cts?.Dispose();
        }

        /// <summary>
        /// Starts the per-instance automation events push stream. Idempotent.
        /// Pushes automation rule execution events to connected WebSocket subscribers.
        /// </summary>
        public void StartAutomationEventsStream()
        {
            // Same single-loop guard under the automation loop's lock.
            lock (_automationEventsStreamLock)
            {
                // Running loop means no-op; a completed task is replaced.
                if (_automationEventsStreamTask != null && !_automationEventsStreamTask.IsCompleted)
                    return;

                // Fresh source per start, token captured for the loop.
                _automationEventsStreamCts = new CancellationTokenSource();
                var ct = _automationEventsStreamCts.Token;

                // Scheduled with the token so an early cancellation skips it.
                _automationEventsStreamTask = Task.Run(async () =>
                {
                    // Each pass follows one automation event stream until it ends or fails; only
                    // cancellation exits.
                    while (!ct.IsCancellationRequested)
                    {
                        try
                        {
                            // Idles in one-second steps while the instance is not alive.
                            if (!_isAlive) { await Task.Delay(1000, ct); continue; }

                            // The using disposes the call at the end of each pass before
                            // reconnecting.
                            using var call = _automationRulesGrpcService.StreamAutomationEvents();

                            // A normal server end leads straight to a reconnect with no delay.
                            while (await call.ResponseStream.MoveNext(ct))
                            {
                                var response = call.ResponseStream.Current;
                                // Responses without an event are skipped and nothing is broadcast
                                // for them.
                                if (response.Event != null)
                                {
                                    // The event fields are copied into a WebSocket DTO tagged with
                                    // this instance's ID.
                                    var evt = response.Event;
                                    // Rule name and condition details are coalesced to empty
                                    // strings, so subscribers never receive null for them.
                                    var broadcast = new AutomationEventWebSocketDto
                                    {
                                        AtherInstanceId = _quameniaInstanceId,
                                        RuleId = evt.RuleId,
                                        RuleName = evt.RuleName ?? string.Empty,
                                        Timestamp = evt.Timestamp,
                                        Success = evt.Success,
                                        ConditionDetails = evt.ConditionDetails ?? string.Empty
                                    };
                                    // The action results are appended after the object initializer
                                    // because the DTO exposes them as a collection to add to.
                                    broadcast.ActionResults.AddRange(evt.ActionResults);
                                    // Awaited per event, so a slow broadcast slows consumption of
                                    // the stream.
                                    await _websockets.BroadcastMessage(WebSocketChannel.AutomationEvents, broadcast);
                                }
                            }
                        }
                        catch (OperationCanceledException) { break; }
                        catch (Exception)
                        {
                            // Other errors wait one second before reconnecting; cancellation
                            // during the wait ends the loop.
                            try { await Task.Delay(1000, ct); } catch (OperationCanceledException) { break; }
                        }
                    }
                }, ct);
            }
        }

        /// <summary>
        /// Stops the automation event loop by the same steps as the other Stop methods, waiting up
        /// to 2 s.
        /// </summary>
        public void StopAutomationEventsStream()
        {
            // Locals let the wait and disposal happen after the lock is released.
            CancellationTokenSource? cts = null;
            Task? task = null;

            lock (_automationEventsStreamLock)
            {
                if (_automationEventsStreamCts != null)
                {
                    // Cancelled under the lock before the task is detached.
                    _automationEventsStreamCts.Cancel();
                    cts = _automationEventsStreamCts;
                    _automationEventsStreamCts = null;
                }
                // Detaching the task lets a later Start run even if this loop outlives the wait.
                task = _automationEventsStreamTask;
                _automationEventsStreamTask = null;
            }

            if (task != null)
            {
                // A timeout returns quietly; AggregateException is swallowed.
                try { task.Wait(2000); } catch (AggregateException) { }
            }
            // Released after the wait; null when nothing was running.
            cts?.Dispose();
        }

        /// <summary>
        /// Starts the per-instance SDP records push stream. Idempotent.
        /// Pushes discovered SDP records to connected WebSocket subscribers.
        /// </summary>
        public void StartSdpRecordsStream()
        {
            // Same single-loop guard under the SDP loop's lock.
            lock (_sdpRecordsStreamLock)
            {
                // Running loop means no-op; a completed task is replaced.
                if (_sdpRecordsStreamTask != null && !_sdpRecordsStreamTask.IsCompleted)
                    return;

                // Fresh source per start, token captured for the loop.
                _sdpRecordsStreamCts = new CancellationTokenSource();
                var ct = _sdpRecordsStreamCts.Token;

                // Scheduled with the token so an early cancellation skips it.
                _sdpRecordsStreamTask = Task.Run(async () =>
                {
                    // Each pass follows one SDP record stream until it ends or fails; only
                    // cancellation exits.
                    while (!ct.IsCancellationRequested)
                    {
                        try
                        {
                            // Idles in one-second steps while the instance is not alive.
                            if (!_isAlive) { await Task.Delay(1000, ct); continue; }

                            // The using disposes the call at the end of each pass before
                            // reconnecting.
                            using var call = _sdpGrpcService.StreamSdpRecords();

                            // A normal server end leads straight to a reconnect with no delay.
                            while (await call.ResponseStream.MoveNext(ct))
                            {
                                var response = call.ResponseStream.Current;
                                // The record message is serialized to protobuf bytes and
                                // Base64-encoded so it fits in a JSON WebSocket payload;
                                // subscribers must decode Base64 and then parse protobuf.
                                var broadcast = new SdpRecordWebSocketDto
                                {
                                    AtherInstanceId = _quameniaInstanceId,
                                    SdpRecordBase64 = Convert.ToBase64String(response.SdpRecord.ToByteArray())
                                };
                                // Awaited per record, so a slow broadcast slows consumption of the
                                // stream.
                                await _websockets.BroadcastMessage(WebSocketChannel.SdpRecords, broadcast);
                            }
                        }
                        catch (OperationCanceledException) { break; }
                        catch (Exception)
                        {
                            // Other errors, including a failure while serializing a record, wait
                            // one second and reconnect; cancellation during the wait ends the
                            // loop.
                            try { await Task.Delay(1000, ct); } catch (OperationCanceledException) { break; }
                        }
                    }
                }, ct);
            }
        }

        /// <summary>
        /// Stops the SDP record loop by the same steps as the other Stop methods, waiting up to 2
        /// s.
        /// </summary>
        public void StopSdpRecordsStream()
        {
            // Locals let the wait and disposal happen after the lock is released.
            CancellationTokenSource? cts = null;
            Task? task = null;

            lock (_sdpRecordsStreamLock)
            {
                if (_sdpRecordsStreamCts != null)
                {
                    // Cancelled under the lock before the task is detached.
                    _sdpRecordsStreamCts.Cancel();
                    cts = _sdpRecordsStreamCts;
                    _sdpRecordsStreamCts = null;
                }
                // Detaching the task lets a later Start run even if this loop outlives the wait.
                task = _sdpRecordsStreamTask;
                _sdpRecordsStreamTask = null;
            }

            if (task != null)
            {
                // A timeout returns quietly; AggregateException is swallowed.
                try { task.Wait(2000); } catch (AggregateException) { }
            }
            // Released after the wait; null when nothing was running.
            cts?.Dispose();
        }

        /// <summary>
        /// Marks the instance alive and stamps the current UTC time, which lets loops waiting on
        /// the alive flag connect on their next one-second check.
        /// </summary>
        public void UpdateHeartbeat()
        {
            LastHeartbeat = DateTime.UtcNow;
            SetAlive(true);
        }

        // delegate OUTPUTDEVICE methods
        public Task<List<OutputDeviceActionStatus>> AddOutputDeviceAudioStreams() => _outputDeviceAudioService.AddOutputDeviceAudioStreams();
        /// <summary>
        /// Each member in this group forwards its arguments unchanged to the output-device wrapper
        /// and returns that task; none touches this client's state.
        /// </summary>
        public Task<List<OutputDeviceActionStatus>> RemoveOutputDeviceAudioStreams(List<RemoveOutputDeviceAudio> devices) => _outputDeviceAudioService.RemoveOutputDeviceAudioStreams(devices);
        public Task<List<OutputDeviceActionStatus>> AddRemoteChannelsToOutputDeviceAudioStreams(List<RemoteChannelToOutputDeviceAudio> channelAssociations) => _outputDeviceAudioService.AddRemoteChannelsToOutputDeviceAudioStreams(channelAssociations);
        public Task<List<OutputDeviceActionStatus>> RemoveRemoteChannelFromOutputDeviceAudioStreams(List<RemoveRemoteChannelFromOutputDeviceAudio> channelAssociations) => _outputDeviceAudioService.RemoveRemoteChannelFromOutputDeviceAudioStreams(channelAssociations);
        public Task<List<OutputDeviceActionStatus>> AdjustLevelOfRemoteChannelToOutputDeviceAudioStreams(List<RemoteChannelToOutputDeviceAudio> levelAdjust) => _outputDeviceAudioService.AdjustLevelOfRemoteChannelToOutputDeviceAudioStreams(levelAdjust);
        public Task<List<OutputDeviceAudio>> GetOutputDeviceAudioStreams() => _outputDeviceAudioService.GetOutputDeviceAudioStreams();
        public Task<List<OutputDeviceAudioStreams>> GetRemoteChannelsToOutputDeviceAudioStreams() => _outputDeviceAudioService.GetRemoteChannelsToOutputDeviceAudioStreams();
        public Task<OutputDeviceAudioStreams> GetRemoteChannelsToOutputDeviceAudioStream(int deviceId) => _outputDeviceAudioService.GetRemoteChannelsToOutputDeviceAudioStream(deviceId);
        public Task<List<OutputAudioDevice>> GetOutputAudioDevices() => _outputDeviceAudioService.GetOutputAudioDevices();
        public Task<int> AdjustOutputMasterVolume(int dbLevel) => _outputDeviceAudioService.AdjustOutputMasterVolume(dbLevel);
        /// <summary>
        /// These are the same two RPCs the output-device activator loop uses; a caller that takes
        /// the streaming call owns it and must dispose it.
        /// </summary>
        public Task<List<OutputDeviceAudioActivator>> GetOutputDeviceAudioActivators() => _outputDeviceAudioService.GetOutputDeviceAudioActivators();
        public AsyncServerStreamingCall<StreamOutputDeviceAudioActivatorsResponse> StreamOutputDeviceAudioActivators() => _outputDeviceAudioService.StreamOutputDeviceAudioActivators();

        // delegate INPUTDEVICE methods
        public Task<List<AudioActionStatus>> AddInputDeviceAudioStreams(List<InputDeviceAudioStream> inputStreams) => _inputDeviceAudioService.AddInputDeviceAudioStreams(inputStreams);
        /// <summary>
        /// Input-device group: pass-through to the input-device wrapper.
        /// </summary>
        public Task<List<AudioActionStatus>> RemoveInputDeviceAudioStreams(List<int> sessionIds) => _inputDeviceAudioService.RemoveInputDeviceAudioStreams(sessionIds);
        public Task<List<InputDeviceAudioStream>> GetInputDeviceAudioStreams() => _inputDeviceAudioService.GetInputDeviceAudioStreams();
        public Task<List<InputAudioDevice>> GetInputAudioDevices() => _inputDeviceAudioService.GetInputAudioDevices();
        public Task<int> AdjustInputMasterVolume(int dbLevel) => _inputDeviceAudioService.AdjustInputMasterVolume(dbLevel);

        // delegate INBOUNDSTREAM methods
        public Task<List<AudioActionStatus>> AddInboundAudioStreams(List<InboundAudioStream> inboundStreams) => _inboundStreamService.AddInboundAudioStreams(inboundStreams);
        /// <summary>
        /// Inbound-stream group; the activity call is returned unread and its caller owns and
        /// disposes it.
        /// </summary>
        public Task<List<AudioActionStatus>> RemoveInboundAudioStream(List<RemoteAddress> remoteAddresses) => _inboundStreamService.RemoveInboundAudioStream(remoteAddresses);
        public Task<List<InboundAudioStream>> GetInboundAudioStreams() => _inboundStreamService.GetInboundAudioStreams();
        public AsyncServerStreamingCall<GetInboundAudioStreamsActivityResponse> GetInboundAudioStreamsActivity() => _inboundStreamService.GetInboundAudioStreamsActivity();

        // delegate DUPLEXSTREAM methods
        public Task<List<DuplexStream>> GetDuplexStreams() => _duplexStreamService.GetDuplexStreams();

        // delegate OUTBOUNDSTREAM methods
        public Task<List<AudioActionStatus>> AddOutboundAudioStreams(List<OutboundAudioStream> streams) => _outboundStreamService.AddOutboundAudioStreams(streams);
        /// <summary>
        /// Outbound-stream group: pass-through to the outbound wrapper. The activator get and
        /// stream members call the same RPCs the outbound activator loop uses but share nothing
        /// with its map.
        /// </summary>
        public Task<List<AudioActionStatus>> RemoveOutboundAudioStreams(List<uint> sessionIds) => _outboundStreamService.RemoveOutboundAudioStreams(sessionIds);
        public Task<List<AudioActionStatus>> AddSourceChannelsToOutboundAudioStream(List<AudioStreamChannelAssociation> associations) => _outboundStreamService.AddSourceChannelsToOutboundAudioStream(associations);
        public Task<List<AudioActionStatus>> RemoveSourceChannelsFromOutboundAudioStream(List<AudioStreamChannelAssociation> associations) => _outboundStreamService.RemoveSourceChannelsFromOutboundAudioStream(associations);
        public Task<List<AudioActionStatus>> AdjustLevelOfSourceChannelsToOutboundAudioStream(List<AudioStreamChannelAssociation> associations) => _outboundStreamService.AdjustLevelOfSourceChannelsToOutboundAudioStream(associations);
        public Task<List<OutboundAudioStream>> GetOutboundAudioStreams() => _outboundStreamService.GetOutboundAudioStreams();
        public AsyncServerStreamingCall<GetOutboundAudioStreamsActivityResponse> GetOutboundAudioStreamsActivity(GetOutboundAudioStreamActivityRequest request) => _outboundStreamService.GetOutboundAudioStreamsActivity(request);
        public Task<List<AudioStreamChannelAssociation>> GetOutboundStreamChannelAssociations(int sessionId) => _outboundStreamService.GetOutboundStreamChannelAssociations(sessionId);
        public Task<List<OutboundStreamActivator>> GetOutboundStreamAudioActivators() => _outboundStreamService.GetOutboundStreamAudioActivators();
        public AsyncServerStreamingCall<StreamOutboundStreamAudioActivatorsResponse> StreamOutboundStreamAudioActivators() => _outboundStreamService.StreamOutboundStreamAudioActivators();

        // delegate PANEL methods
        public Task<AudioActionStatus> SetPanelConfiguration(PanelConfiguration panelConfiguration) => _panelService.SetPanelConfiguration(panelConfiguration);
        /// <summary>
        /// Panel group: pass-through to the panel wrapper; the two streaming members return calls
        /// the caller must read and dispose.
        /// </summary>
        public Task<List<AudioActionStatus>> SetPanelConfigurations(List<PanelConfiguration> panelConfigurations) => _panelService.SetPanelConfigurations(panelConfigurations);
        public Task<List<AudioActionStatus>> RemovePanelConfigurations(List<int> panelIds) => _panelService.RemovePanelConfigurations(panelIds);
        public Task<PanelConfiguration> GetPanelConfiguration(int panelId) => _panelService.GetPanelConfiguration(panelId);
        public Task<PanelConfiguration> GetPanelConfigurationByName(string panelName) => _panelService.GetPanelConfigurationByName(panelName);
        public Task<List<PanelConfiguration>> GetPanelConfigurations() => _panelService.GetPanelConfigurations();
        public Task<AudioActionStatus> ChangeKeyState(int panelId, uint keyPosition, ActivationAction activation) => _panelService.ChangeKeyState(panelId, keyPosition, activation);
        public Task<AudioActionStatus> ChangeKeyVolume(int panelId, uint keyPosition, int dbGain) => _panelService.ChangeKeyVolume(panelId, keyPosition, dbGain);
        public Task<PanelConfiguration> GetMyPanelConfiguration() => _panelService.GetMyPanelConfiguration();
        public AsyncServerStreamingCall<StreamPanelConfigurationResponse> StreamPanelConfiguration(int panelId) => _panelService.StreamPanelConfiguration(panelId);
        public AsyncServerStreamingCall<StreamPanelKeyChangeResponse> StreamKeyChanges(int panelId) => _panelService.StreamKeyChanges(panelId);

        // delegate PARTYLINE methods
        public Task<List<AudioActionStatus>> AddPartyLines(List<PartyLine> partyLines) => _partyLineService.AddPartyLines(partyLines);
        /// <summary>
        /// Party-line group: pass-through to the party-line wrapper; the scheduler members placed
        /// among them go to the scheduler wrapper instead.
        /// </summary>
        public Task<List<AudioActionStatus>> RemovePartyLines(List<uint> partyLineIds) => _partyLineService.RemovePartyLines(partyLineIds);
        public Task<List<AudioActionStatus>> UpdatePartyLines(List<PartyLine> partyLines) => _partyLineService.UpdatePartyLines(partyLines);
        public Task<PartyLine> GetPartyLine(uint partyLineId) => _partyLineService.GetPartyLine(partyLineId);
        public Task<List<PartyLine>> GetPartyLines() => _partyLineService.GetPartyLines();
        public Task<AudioActionStatus> JoinPartyLine(uint partyLineId, AudioChannel talkChannel, AudioChannel listenChannel, int listenDbLevel = 0, int coreId = 0) => _partyLineService.JoinPartyLine(partyLineId, talkChannel, listenChannel, listenDbLevel);
        public Task<AudioActionStatus> LeavePartyLine(uint partyLineId, AudioChannel talkChannel, AudioChannel listenChannel) => _partyLineService.LeavePartyLine(partyLineId, talkChannel, listenChannel);
        /// <summary>
        /// Scheduler calls accept an optional token and forward it, so callers can cancel them,
        /// unlike most party-line calls here.
        /// </summary>
        public Task<SchedulerCoreCallResult> PrepareEvent(ValbeLia.Protos.PrepareEventRequest request, CancellationToken cancellationToken = default)
            => _schedulerService.PrepareEvent(request, cancellationToken);
        public Task<SchedulerCoreCallResult> ExtendEvent(string eventGuid, long startUtcMs, long totalDurationSeconds, CancellationToken cancellationToken = default)
            => _schedulerService.ExtendEvent(eventGuid, startUtcMs, totalDurationSeconds, cancellationToken);
        public Task<SchedulerCoreCallResult> CancelEvent(string eventGuid, CancellationToken cancellationToken = default)
            => _schedulerService.CancelEvent(eventGuid, cancellationToken);
        public Task<SchedulerCoreCallResult> SetEventResources(string eventGuid, IEnumerable<string> partyLineKeys, IEnumerable<SchedulerResourceBindingDefinition> resources, CancellationToken cancellationToken = default)
            => _schedulerService.SetEventResources(eventGuid, partyLineKeys, resources, cancellationToken);
        public Task<SchedulerCoreEventsResult> QueryEvents(IEnumerable<string>? eventGuids = null, CancellationToken cancellationToken = default)
            => _schedulerService.QueryEvents(eventGuids, cancellationToken);
        /// <summary>
        /// Returns the inbound and outbound member channel lists as a tuple from the wrapper.
        /// </summary>
        public Task<(List<AudioChannel> inbound, List<AudioChannel> outbound)> GetPartyLineMembers(uint partyLineId) => _partyLineService.GetPartyLineMembers(partyLineId);
        /// <summary>
        /// Returned unread; the caller owns and disposes the streaming call.
        /// </summary>
        public AsyncServerStreamingCall<StreamAllPartyLineMembersResponse> StreamAllPartyLineMembers() => _partyLineService.StreamAllPartyLineMembers();

        // delegate SYSTEM methods
        public Task<SystemActionStatus> ReinitializeSystem() => _systemService.ReinitializeSystem();
        /// <summary>
        /// System group: pass-through to the system wrapper, except the license lookup, which goes
        /// to the core license wrapper.
        /// </summary>
        public Task<GetFullConfigurationResponse> GetFullConfiguration(CancellationToken cancellationToken) => _systemService.GetFullConfiguration(cancellationToken);
        public Task<SystemActionStatus> FullConfiguration(FullConfigurationRequest request) => _systemService.FullConfiguration(request);
        public Task<ApplyConfigurationChangesResponse> ApplyConfigurationChanges(ApplyConfigurationChangesRequest request) => _systemService.ApplyConfigurationChanges(request);
        public Task<LicenseInfo> GetCoreLicenseInfo(string licenseId, CancellationToken cancellationToken) => _coreLicenseService.GetLicenseInfo(licenseId, cancellationToken);
        /// <summary>
        /// Returned without being read here; the caller owns the stream and must dispose it.
        /// </summary>
        public AsyncServerStreamingCall<GetHeartbeatStreamResponse> GetHeartbeatStream(CancellationToken cancellationToken) => _systemService.GetHeartbeatStream(cancellationToken);
        public Task<GetNetworkInterfacesResponse> GetNetworkInterfaces() => _systemService.GetNetworkInterfaces();
        public Task<GetSystemVersionResponse> GetSystemVersion() => _systemService.GetSystemVersion();
        public Task<ServerInfo> GetServerInfo(CancellationToken cancellationToken) => _systemService.GetServerInfo(cancellationToken);
        public AsyncServerStreamingCall<GetSystemInfoStreamResponse> GetSystemInfoStream(CancellationToken cancellationToken) => _systemService.GetSystemInfoStream(cancellationToken);
        /// <summary>
        /// The reset is a two-call sequence: the confirm call takes a token string, which is
        /// forwarded as is.
        /// </summary>
        public Task<RequestResetToDefaultResponse> RequestResetToDefault(string reason, bool includeLicense, CancellationToken cancellationToken = default) => _systemService.RequestResetToDefault(reason, includeLicense, cancellationToken);
        public Task<ConfirmResetToDefaultResponse> ConfirmResetToDefault(string token, CancellationToken cancellationToken = default) => _systemService.ConfirmResetToDefault(token, cancellationToken);
        public Task<GetMyPublicIpResponse> GetMyPublicIp(CancellationToken cancellationToken = default) => _systemService.GetMyPublicIp(cancellationToken);
        public Task<ListSourceRoutesResponse> ListSourceRoutes(CancellationToken cancellationToken = default) => _systemService.ListSourceRoutes(cancellationToken);
        public Task<SourceRouteResponse> PlanSourceRoute(string sourceAddress, string gateway, string peerAddress, CancellationToken cancellationToken = default) => _systemService.PlanSourceRoute(sourceAddress, gateway, peerAddress, cancellationToken);
        public Task<SourceRouteResponse> ApplySourceRoute(string sourceAddress, string gateway, string peerAddress, string requestedBy, CancellationToken cancellationToken = default) => _systemService.ApplySourceRoute(sourceAddress, gateway, peerAddress, requestedBy, cancellationToken);
        public Task<RemoveSourceRouteResponse> RemoveSourceRoute(string sourceAddress, string requestedBy, CancellationToken cancellationToken = default) => _systemService.RemoveSourceRoute(sourceAddress, requestedBy, cancellationToken);
        /// <summary>
        /// Returns a server stream of data-folder chunks for the caller to read and dispose.
        /// </summary>
        public AsyncServerStreamingCall<DataFolderChunk> DownloadDataFolder(CancellationToken cancellationToken = default) => _systemService.DownloadDataFolder(cancellationToken);
        /// <summary>
        /// The archive stream and its SHA-256 string are forwarded as given; this method neither
        /// reads nor disposes the stream.
        /// </summary>
        public Task<UploadDataFolderResponse> UploadDataFolder(Stream archive, string sha256, bool removeSpeechModels = false, CancellationToken cancellationToken = default) => _systemService.UploadDataFolder(archive, sha256, removeSpeechModels, cancellationToken);

        /// <summary>
        /// Returns the mesh snapshot of this instance.
        /// </summary>
        public Task<GetMeshStateResponse> GetMeshState(CancellationToken cancellationToken = default) =>
            _intermeshService.GetMeshState(cancellationToken);
        /// <summary>
        /// Accessor for the intermesh gRPC helpers.
        /// </summary>
        public IntermeshGrpcService Intermesh => _intermeshService;

        /// <summary>
        /// Accessor for the link-test gRPC helpers.
        /// </summary>
        public LinkTestGrpcService LinkTest => _linkTestService;
        /// <summary>
        /// Accessor for the speech-to-text gRPC helpers.
        /// </summary>
        public SpeechToTextGrpcService SpeechToText => _speechToTextService;
        /// <summary>
        /// Accessor for the update gRPC helpers.
        /// </summary>
        public ValbeLia.Services.Updates.UpdateGrpcService Updates => _updateService;

        /// <summary>
        /// Party-line command helpers.
        /// </summary>
        public PartyLineService PartyLines => _partyLineService;

        /// <summary>
        /// Forwards the new RPC port and token to the system wrapper.
        /// </summary>
        public Task<SetRpcPortResponse> SetRpcPort(int rpcPort, System.Threading.CancellationToken cancellationToken = default) => _systemService.SetRpcPort(rpcPort, cancellationToken);

        /// <summary>
        /// Web panel group: each member forwards to the system wrapper with an optional token.
        /// </summary>
        public Task<GetWebPanelSettingsResponse> GetWebPanelSettings(System.Threading.CancellationToken cancellationToken = default) => _systemService.GetWebPanelSettings(cancellationToken);
        public Task<WebPanelStatus> GetWebPanelStatus(System.Threading.CancellationToken cancellationToken = default) => _systemService.GetWebPanelStatus(cancellationToken);
        public Task<WebPanelActionResponse> SetWebPanelSettings(WebPanelSettings settings, System.Threading.CancellationToken cancellationToken = default) => _systemService.SetWebPanelSettings(settings, cancellationToken);
        public Task<WebPanelActionResponse> SetWebPanelEnabled(bool enabled, System.Threading.CancellationToken cancellationToken = default) => _systemService.SetWebPanelEnabled(enabled, cancellationToken);
        /// <summary>
        /// Certificate PEM strings are forwarded unchanged to the system wrapper.
        /// </summary>
        public Task<WebPanelActionResponse> InstallWebPanelCertificates(string certificateChainPem, string privateKeyPem, string caCertificatesPem, System.Threading.CancellationToken cancellationToken = default) => _systemService.InstallWebPanelCertificates(certificateChainPem, privateKeyPem, caCertificatesPem, cancellationToken);
        public Task<WebPanelActionResponse> GenerateWebPanelCertificates(Protos.GenerateCertificatesRequest request, System.Threading.CancellationToken cancellationToken = default) => _systemService.GenerateWebPanelCertificates(request, cancellationToken);
        public Task<WebPanelActionResponse> ClearWebPanelCertificates(System.Threading.CancellationToken cancellationToken = default) => _systemService.ClearWebPanelCertificates(cancellationToken);

        // PTP service methods
        public Task<PtpStatusResponse> GetPtpStatus() => _ptpService.GetPtpStatus();
        /// <summary>
        /// PTP group: the overloads without a token forward without one; the token overloads are
        /// the ones the PTP loop uses.
        /// </summary>
        public Task<PtpStatusResponse> GetPtpStatus(CancellationToken cancellationToken) => _ptpService.GetPtpStatus(cancellationToken);
        public AsyncServerStreamingCall<PtpStatusResponse> GetPtpStatusStream() => _ptpService.GetPtpStatusStream();
        public AsyncServerStreamingCall<PtpStatusResponse> GetPtpStatusStream(CancellationToken cancellationToken) => _ptpService.GetPtpStatusStream(cancellationToken);

        // delegate DIAGNOSTIC TOOLS methods
        public Task<ResetStreamStatisticsResponse> ResetStreamStatistics(StreamKind kind, uint sessionId) => _diagnosticToolsService.ResetStreamStatistics(kind, sessionId);
        /// <summary>
        /// Diagnostic group: pass-through to the diagnostic-tools wrapper, which also serves the
        /// dB-level and log streams.
        /// </summary>
        public Task<List<MediaClock>> GetCurrentMediaClocks() => _diagnosticToolsService.GetCurrentMediaClocks();
        public Task<byte[]> GetAudioChannelBuffer(AudioChannel audioChannel) => _diagnosticToolsService.GetAudioChannelBuffer(audioChannel);
        public Task<List<AudioChannelParameters>> GetAudioChannels() => _diagnosticToolsService.GetAudioChannels();

        // delegate CHANNEL methods
        public Task<List<ChannelActionStatus>> SetChannelLabels(List<LabeledAudioChannel> channels) => _channelService.SetChannelLabels(channels);
        /// <summary>
        /// Channel label group: pass-through to the channel wrapper.
        /// </summary>
        public Task<List<LabeledAudioChannel>> GetChannelLabels() => _channelService.GetChannelLabels();

        // delegate AUDIO-FILE methods
        public Task<List<AudioActionStatus>> AddAudioFiles(List<AudioFile> files, int userData) => _audioFileService.AddAudioFiles(files, userData);
        /// <summary>
        /// Audio-file group: userData is forwarded unchanged with each call.
        /// </summary>
        public Task<List<AudioActionStatus>> RemoveAudioFiles(List<uint> sessionIds, int userData) => _audioFileService.RemoveAudioFiles(sessionIds, userData);
        public Task<List<AudioActionStatus>> AdjustLevelOfAudioFiles(List<AdjustLevelOfAudioFiles> levels, int userData) => _audioFileService.AdjustLevelOfAudioFiles(levels, userData);
        /// <summary>
        /// Forwards the upload stream, name, size and overwrite flag; the stream is not read or
        /// disposed here.
        /// </summary>
        public Task<ValbeLia.Protos.UploadAudioFileResponse> UploadAudioFile(
            Stream content,
            string fileName,
            long totalSize,
            bool overwrite,
            System.Threading.CancellationToken cancellationToken = default)
            => _audioFileService.UploadAudioFile(content, fileName, totalSize, overwrite, cancellationToken);

        public Task<ValbeLia.Protos.GetAudioLibraryResponse> GetAudioLibrary(System.Threading.CancellationToken cancellationToken = default)
            => _audioFileService.GetAudioLibrary(cancellationToken);

        public Task<ValbeLia.Protos.DeleteAudioLibraryFileResponse> DeleteAudioLibraryFile(string fileName, System.Threading.CancellationToken cancellationToken = default)
            => _audioFileService.DeleteAudioLibraryFile(fileName, cancellationToken);
        /// <summary>
        /// Playback controls accept optional tokens, which are forwarded.
        /// </summary>
        public Task<List<AudioFile>> GetAudioFiles() => _audioFileService.GetAudioFiles();
        public Task<List<AudioActionStatus>> PlayAudioFile(List<int> sessionIds, int userData, CancellationToken cancellationToken = default) => _audioFileService.PlayAudioFile(sessionIds, userData, cancellationToken);
        public Task<List<AudioActionStatus>> PauseAudioFile(List<int> sessionIds, int userData, CancellationToken cancellationToken = default) => _audioFileService.PauseAudioFile(sessionIds, userData, cancellationToken);
        public Task<List<AudioActionStatus>> ResumeAudioFile(List<int> sessionIds, int userData, CancellationToken cancellationToken = default) => _audioFileService.ResumeAudioFile(sessionIds, userData, cancellationToken);
        public Task<List<AudioActionStatus>> StopAudioFile(List<int> sessionIds, int userData, CancellationToken cancellationToken = default) => _audioFileService.StopAudioFile(sessionIds, userData, cancellationToken);
        public Task<List<AudioActionStatus>> SeekAudioFile(List<SeekPosition> positions, int userData, CancellationToken cancellationToken = default) => _audioFileService.SeekAudioFile(positions, userData, cancellationToken);
        public Task<List<AudioActionStatus>> SetAudioFileRepeat(List<AudioFileRepeat> files, int userData, CancellationToken cancellationToken = default) => _audioFileService.SetAudioFileRepeat(files, userData, cancellationToken);
        public Task<List<AudioFilePosition>> GetAudioFilePosition(List<uint> sessionIds, int userData, CancellationToken cancellationToken = default) => _audioFileService.GetAudioFilePosition(sessionIds, userData, cancellationToken);

        // delegate TONE-CHANNEL methods
        public Task<List<AudioActionStatus>> AddToneChannels(List<ToneChannel> channels, int userData) => _toneChannelService.AddToneChannels(channels, userData);
        /// <summary>
        /// Tone-channel group: pass-through to the tone wrapper with userData.
        /// </summary>
        public Task<List<AudioActionStatus>> RemoveToneChannels(List<uint> sessionIds, int userData) => _toneChannelService.RemoveToneChannels(sessionIds, userData);
        public Task<List<AudioActionStatus>> AdjustLevelOfToneChannels(List<AdjustLevelOfToneChannels> levels, int userData) => _toneChannelService.AdjustLevelOfToneChannels(levels, userData);
        public Task<List<ToneChannel>> GetToneChannels() => _toneChannelService.GetToneChannels();

        // delegate AUDIO-RECORDING methods
        public Task<List<AudioActionStatus>> AddAudioRecording(List<AudioRecording> recordings, int userData) => _audioRecordingService.AddAudioRecording(recordings, userData);
        /// <summary>
        /// Recording group: pass-through to the recording wrapper, identifying recordings by long
        /// IDs.
        /// </summary>
        public Task<List<AudioActionStatus>> RemoveAudioRecording(List<long> recordingIds, int userData) => _audioRecordingService.RemoveAudioRecording(recordingIds, userData);
        public Task<List<AudioActionStatus>> StartAudioRecording(List<long> recordingIds, int userData) => _audioRecordingService.StartAudioRecording(recordingIds, userData);
        public Task<List<AudioActionStatus>> StopAudioRecording(List<long> recordingIds, int userData) => _audioRecordingService.StopAudioRecording(recordingIds, userData);
        public Task<List<AudioActionStatus>> PauseAudioRecording(List<long> recordingIds, int userData) => _audioRecordingService.PauseAudioRecording(recordingIds, userData);
        public Task<List<AudioActionStatus>> ResumeAudioRecording(List<long> recordingIds, int userData) => _audioRecordingService.ResumeAudioRecording(recordingIds, userData);
        public Task<List<AudioActionStatus>> AddInboundChannelsToAudioRecording(long recordingId, List<AudioRecordingChannelAssociation> channelAssociations, int userData) => _audioRecordingService.AddInboundChannelsToAudioRecording(recordingId, channelAssociations, userData);
        public Task<List<AudioActionStatus>> RemoveInboundChannelsFromAudioRecording(long recordingId, List<AudioRecordingChannelAssociation> channelAssociations, int userData) => _audioRecordingService.RemoveInboundChannelsFromAudioRecording(recordingId, channelAssociations, userData);
        public Task<List<AudioRecording>> GetActiveAudioRecordings() => _audioRecordingService.GetActiveAudioRecordings();
        public Task<List<AudioRecordingStatus>> GetAudioRecordingStatus(List<long> recordingIds, int userData) => _audioRecordingService.GetAudioRecordingStatus(recordingIds, userData);
        public Task<List<AudioActionStatus>> StopAllAudioRecordings(int userData) => _audioRecordingService.StopAllAudioRecordings(userData);
        public Task<List<AudioRecordingChannelAssociation>> GetAudioRecordingChannelAssociations(long recordingId, int userData) => _audioRecordingService.GetAudioRecordingChannelAssociations(recordingId, userData);

        // delegate SIP-USER-AGENT methods
        public Task<List<AudioActionStatus>> AddSipAccounts(List<SipAccount> accounts, int userData) => _sipUserAgentService.AddSipAccounts(accounts, userData);
        /// <summary>
        /// SIP group: pass-through to the SIP wrapper; the Listen members take optional CallOptions
        /// and return calls the caller owns.
        /// </summary>
        public Task<List<AudioActionStatus>> RemoveSipAccounts(List<uint> sessionIds, int userData) => _sipUserAgentService.RemoveSipAccounts(sessionIds, userData);
        public Task<List<SipAccount>> GetSipAccounts(int userData) => _sipUserAgentService.GetSipAccounts(userData);
        public Task<AudioActionStatus> MakeCall(uint sessionId, string destinationUri, int userData) => _sipUserAgentService.MakeCall(sessionId, destinationUri, userData);
        public Task<AudioActionStatus> EndCall(uint sessionId, int userData) => _sipUserAgentService.EndCall(sessionId, userData);
        public Task<AudioActionStatus> SendDTMF(uint sessionId, string dtmfKey, int userData) => _sipUserAgentService.SendDTMF(sessionId, dtmfKey, userData);
        public Task<List<AudioActionStatus>> AddChannelsToSipCall(List<SipCallChannelAssociation> associations, int userData) => _sipUserAgentService.AddChannelsToSipCall(associations, userData);
        public Task<List<AudioActionStatus>> RemoveChannelsFromSipCall(List<SipCallChannelAssociation> associations, int userData) => _sipUserAgentService.RemoveChannelsFromSipCall(associations, userData);
        public Task<List<AudioActionStatus>> AdjustLevelOfChannelsToSipCall(List<SipCallChannelAssociation> associations, int userData) => _sipUserAgentService.AdjustLevelOfChannelsToSipCall(associations, userData);
        public Task<AudioActionStatus> AnswerCall(uint sessionId, string callId, int userData) => _sipUserAgentService.AnswerCall(sessionId, callId, userData);
        public AsyncServerStreamingCall<IncomingCallNotification> ListenForIncomingCalls(int userData, CallOptions? options = null) => _sipUserAgentService.ListenForIncomingCalls(userData, options);
        public AsyncServerStreamingCall<SipStatusUpdate> ListenForSipStatus(int userData, CallOptions? options = null) => _sipUserAgentService.ListenForSipStatus(userData, options);
        public AsyncServerStreamingCall<DtmfEvent> ListenForDtmf(int userData, CallOptions? options = null) => _sipUserAgentService.ListenForDtmf(userData, options);

        // delegate STREAM-ROUTING methods
        public Task<List<AudioActionStatus>> AddStreamRoutingIncomingStreams(List<IncomingStream> streams, int userData) => _streamRoutingService.AddIncomingStreams(streams, userData);
        /// <summary>
        /// The StreamRouting-prefixed members map to the routing wrapper's unprefixed methods; the
        /// packet-forwarding members at the end go to their own wrapper.
        /// </summary>
        public Task<List<AudioActionStatus>> RemoveStreamRoutingIncomingStreams(List<uint> streamIds, int userData) => _streamRoutingService.RemoveIncomingStreams(streamIds, userData);
        public Task<List<IncomingStream>> GetStreamRoutingIncomingStreams() => _streamRoutingService.GetIncomingStreams();
        public Task<List<AudioActionStatus>> AddStreamRoutingOutgoingStreams(List<OutgoingStream> streams, int userData) => _streamRoutingService.AddOutgoingStreams(streams, userData);
        public Task<List<AudioActionStatus>> RemoveStreamRoutingOutgoingStreams(List<uint> streamIds, int userData) => _streamRoutingService.RemoveOutgoingStreams(streamIds, userData);
        public Task<List<OutgoingStream>> GetStreamRoutingOutgoingStreams() => _streamRoutingService.GetOutgoingStreams();
        public Task<List<AudioActionStatus>> ConfigureStreamRouting(List<StreamChannelMapping> mappings, int userData) => _streamRoutingService.ConfigureStreamRouting(mappings, userData);
        public Task<List<StreamChannelMapping>> GetStreamRouting(uint outgoingStreamId, int userData) => _streamRoutingService.GetStreamRouting(outgoingStreamId, userData);
        public Task<List<AudioActionStatus>> AddPacketForwardingStreams(List<PacketForwardingStream> streams, int userData) => _packetForwardingService.AddPacketForwardingStreams(streams, userData);
        public Task<List<AudioActionStatus>> RemovePacketForwardingStreams(List<uint> sessionIds, int userData) => _packetForwardingService.RemovePacketForwardingStreams(sessionIds, userData);
        public Task<List<PacketForwardingStream>> GetPacketForwardingStreams() => _packetForwardingService.GetPacketForwardingStreams();

        /// <summary>
        /// Web user command helpers.
        /// </summary>
        public WebUserService WebUsers => _webUserService;

        /// <summary>
        /// Forwards the requester name and token to the web user wrapper.
        /// </summary>
        public Task<Protos.CreateMonitorTokenResponse> CreateMonitorToken(string requestedBy, System.Threading.CancellationToken cancellationToken = default)
            => _webUserService.CreateMonitorToken(requestedBy, cancellationToken);

        /// <summary>
        /// The replay sequence and boot ID are forwarded unchanged; the caller owns the returned
        /// stream.
        /// </summary>
        public AsyncServerStreamingCall<Protos.SystemEvent> StreamSystemEvents(ulong replayAfterSequence, string bootId, System.Threading.CancellationToken cancellationToken)
            => _systemEventService.StreamSystemEvents(replayAfterSequence, bootId, cancellationToken);

        public Task<GetRecentEventsResponse> GetRecentSystemEvents(System.Threading.CancellationToken cancellationToken)
            => _systemEventService.GetRecentEvents(cancellationToken);

        /// <summary>
        /// Certificate group: forwarded to the certificate wrapper with optional tokens.
        /// </summary>
        public Task<CertificateStatus> GetCertificateStatus(System.Threading.CancellationToken cancellationToken = default)
            => _certificateService.GetCertificateStatus(cancellationToken);

        /// <summary>
        /// restartIfNeeded defaults to false and comes after the token, so callers must name it or
        /// pass a token to set it.
        /// </summary>
        public Task<CertificateActionResponse> InstallCertificates(
            string certificateChainPem, string privateKeyPem, string caCertificatesPem,
            System.Threading.CancellationToken cancellationToken = default,
            bool restartIfNeeded = false)
            => _certificateService.InstallCertificates(certificateChainPem, privateKeyPem, caCertificatesPem, cancellationToken, restartIfNeeded);

        public Task<CertificateActionResponse> GenerateCertificates(
            string commonName, IEnumerable<string> dnsNames, IEnumerable<string> ipAddresses,
            uint validityDays, bool newCa,
            System.Threading.CancellationToken cancellationToken = default,
            bool restartIfNeeded = false)
            => _certificateService.GenerateCertificates(commonName, dnsNames, ipAddresses, validityDays, newCa, cancellationToken, restartIfNeeded);

        /// <summary>
        /// Fetches the auth status and caches its mode in AuthMode. The cache is written only after
        /// the await succeeds, so a failed call leaves the previous value.
        /// </summary>
        public async Task<AuthStatus> GetAuthStatus(System.Threading.CancellationToken cancellationToken = default)
        {
            var status = await _authService.GetAuthStatus(cancellationToken);
            AuthMode = status.Mode;
            return status;
        }

        /// <summary>
        /// Does not update AuthMode; the cached mode changes only on the next GetAuthStatus call.
        /// </summary>
        public Task<SetAuthModeResponse> SetAuthMode(GrpcAuthMode mode, System.Threading.CancellationToken cancellationToken = default)
            => _authService.SetAuthMode(mode, cancellationToken);

        public Task<SetControllerResponse> SetController(ControllerInfo controller, System.Threading.CancellationToken cancellationToken = default)
            => _authService.SetController(controller, cancellationToken);

        public Task<ClearControllerResponse> ClearController(System.Threading.CancellationToken cancellationToken = default)
            => _authService.ClearController(cancellationToken);

        /// <summary>
        /// Forwards the key name, role and lifetime in seconds to the auth wrapper.
        /// </summary>
        public Task<CreateApiKeyResponse> CreateApiKey(string name, AuthRole role, long lifetimeSeconds, System.Threading.CancellationToken cancellationToken = default)
            => _authService.CreateApiKey(name, role, lifetimeSeconds, cancellationToken);

        public Task<List<ApiKeyInfo>> ListApiKeys(System.Threading.CancellationToken cancellationToken = default)
            => _authService.ListApiKeys(cancellationToken);

        public Task<RevokeApiKeyResponse> RevokeApiKey(string id, System.Threading.CancellationToken cancellationToken = default)
            => _authService.RevokeApiKey(id, cancellationToken);

        public Task<RevokeCertificateResponse> RevokeCertificate(string serial, string note, System.Threading.CancellationToken cancellationToken = default)
            => _authService.RevokeCertificate(serial, note, cancellationToken);

        public Task<List<RevokedCertificate>> ListRevokedCertificates(System.Threading.CancellationToken cancellationToken = default)
            => _authService.ListRevokedCertificates(cancellationToken);

        public Task<SetStreamPartnersResponse> SetStreamPartners(IEnumerable<string> certificatePems, System.Threading.CancellationToken cancellationToken = default)
            => _authService.SetStreamPartners(certificatePems, cancellationToken);

        public Task<List<StreamPartnerCertificate>> ListStreamPartners(System.Threading.CancellationToken cancellationToken = default)
            => _authService.ListStreamPartners(cancellationToken);

        public Task<ListActiveRpcStreamsResponse> ListActiveRpcStreams(System.Threading.CancellationToken cancellationToken = default)
            => _authService.ListActiveRpcStreams(cancellationToken);
        /// <summary>
        /// Restart is a two-call sequence through the auth wrapper; the confirm call takes a token
        /// string, forwarded as is.
        /// </summary>
        public Task<RequestRestartResponse> RequestRestart(string reason, System.Threading.CancellationToken cancellationToken = default)
            => _authService.RequestRestart(reason, cancellationToken);
        public Task<ConfirmRestartResponse> ConfirmRestart(string token, System.Threading.CancellationToken cancellationToken = default)
            => _authService.ConfirmRestart(token, cancellationToken);

        /// <summary>
        /// Builds a signing request through the certificate wrapper from the given names and
        /// addresses.
        /// </summary>
        public Task<CreateSigningRequestResponse> CreateSigningRequest(
            string commonName, IEnumerable<string> dnsNames, IEnumerable<string> ipAddresses,
            System.Threading.CancellationToken cancellationToken = default)
            => _certificateService.CreateSigningRequest(commonName, dnsNames, ipAddresses, cancellationToken);

        // --- Automation rule methods ---

        public Task<(List<AutomationActionStatus>, List<uint>)> AddAutomationRulesToWorker(List<AutomationRule> rules, int userData = 0)
            => _automationRulesGrpcService.AddAutomationRules(rules, userData);

        /// <summary>
        /// Automation group: pass-through to the automation wrapper; the add call returns statuses
        /// together with a list of rule IDs.
        /// </summary>
        public Task<List<AutomationActionStatus>> RemoveAutomationRulesFromWorker(List<uint> ruleIds, int userData = 0)
            => _automationRulesGrpcService.RemoveAutomationRules(ruleIds, userData);

        public Task<List<AutomationActionStatus>> UpdateAutomationRulesOnWorker(List<AutomationRule> rules, int userData = 0)
            => _automationRulesGrpcService.UpdateAutomationRules(rules, userData);

        public Task<List<AutomationRule>> GetAutomationRulesFromWorker()
            => _automationRulesGrpcService.GetAutomationRules();

        public Task<AutomationRule> GetAutomationRuleFromWorker(uint ruleId)
            => _automationRulesGrpcService.GetAutomationRule(ruleId);

        public Task<AutomationActionStatus> SetAutomationRuleEnabledOnWorker(uint ruleId, bool enabled)
            => _automationRulesGrpcService.SetAutomationRuleEnabled(ruleId, enabled);

        public Task<AutomationActionStatus> TriggerAutomationRuleOnWorker(uint ruleId)
            => _automationRulesGrpcService.TriggerAutomationRule(ruleId);

        /// <summary>
        /// Forwards the describe request to the automation wrapper unchanged.
        /// </summary>
        public Task<DescribeGrpcServerResponse> DescribeGrpcServerFromWorker(DescribeGrpcServerRequest request)
            => _automationRulesGrpcService.DescribeGrpcServer(request);

        // --- SDP record methods ---

        public Task StartSdpScanOnWorker()
            => _sdpGrpcService.StartSdpScan();

        /// <summary>
        /// SDP scan control: forwards to the SDP wrapper and returns its task.
        /// </summary>
        public Task StopSdpScanOnWorker()
            => _sdpGrpcService.StopSdpScan();

        /// <summary>
        /// Serializes each record message to protobuf bytes; the list is pre-sized to the record
        /// count, and an empty result from the wrapper gives an empty list.
        /// </summary>
        public async Task<List<byte[]>> GetSdpRecordsFromWorker()
        {
            var records = await _sdpGrpcService.GetSdpRecords();
            var result = new List<byte[]>(records.Count);
            foreach (var r in records) result.Add(r.ToByteArray());
            return result;
        }

        /// <summary>
        /// Same conversion for this instance's own SDP records.
        /// </summary>
        public async Task<List<byte[]>> GetMySdpRecordsFromWorker()
        {
            var records = await _sdpGrpcService.GetMySdpRecords();
            var result = new List<byte[]>(records.Count);
            foreach (var r in records) result.Add(r.ToByteArray());
            return result;
        }

    }

}
