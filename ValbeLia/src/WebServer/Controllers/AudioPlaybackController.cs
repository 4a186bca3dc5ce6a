/*
 * Exposes HTTP endpoints that read and steer audio file playback on a core over gRPC. Each action
 * first checks its own query inputs. It then calls Connected, which confirms the instance row
 * exists, resolves the core currently active for it, and requires a live client. When the core
 * reports reflection, Connected also requires that the named RPC is advertised. Only after that
 * gate does the action send a one-session request, turn the first returned status into a result
 * DTO and log who did what, while gRPC failures are mapped to HTTP statuses by RpcProblem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Compatibility;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Filters;
using Grpc.Core;

namespace ValbeLia.WebServer.Controllers
{
    [ApiController]
    [Route("api/[controller]/[Action]")]
    [RequiresOperableCore]
    public class AudioPlaybackController : ControllerBase
    {
        private AppDbContext _context;
        private AtherInstanceManager _atherInstanceManager;
        private CoreCapabilityRegistry _coreCapabilities;
        private ActiveCoreResolver _activeCores;
        private readonly ILogger<AudioPlaybackController> _logger;

        /// <summary>
        /// Joined with each action's RPC name to form the full gRPC method path looked up in the
        /// capability report, e.g. "audio_worker.AudioFileService/SeekAudioFile".
        /// </summary>
        private const string Rpc = "audio_worker.AudioFileService/";

        private const string Unsupported = "This core can't control audio file playback yet. " +
            "Update the core to use these controls.";

        private const string NotLoaded = "The core has not loaded this audio file. Apply the configuration first.";

        public AudioPlaybackController(AppDbContext context, AtherInstanceManager atherInstanceManager,
            CoreCapabilityRegistry coreCapabilities, ActiveCoreResolver activeCores,
            ILogger<AudioPlaybackController> logger)
        {
            _context = context;
            _atherInstanceManager = atherInstanceManager;
            _coreCapabilities = coreCapabilities;
            _activeCores = activeCores;
            _logger = logger;
        }

        /// <summary>
        /// How far each loaded audio file has played.
        /// </summary>
        [Authorize(Policy = "AudioFiles_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<IEnumerable<AudioFilePositionDto>>> GetStatus(long id,
            CancellationToken cancellationToken)
        {
            // Passing true makes Connected target whichever core is currently active for the
            // instance, which need not be the id itself.
            var connection = await Connected(id, "GetAudioFilePosition", true);
            if (connection.Failure != null)
            {
                return connection.Failure;
            }

            try
            {
                // Sends an empty session list with 0 and converts whatever positions come back
                // through ToDto.
                var positions = await connection.Client!.GetAudioFilePosition(new List<uint>(), 0,
                    cancellationToken);
                return positions.ToDto();
            }
            catch (RpcException exception)
            {
                return RpcProblem(exception, "GetAudioFilePosition", id);
            }
        }

        /// <summary>
        /// Play, pause, resume or stop a loaded file.
        /// </summary>
        [Authorize(Policy = "AudioFiles_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<AudioPlaybackResultDto>> Control(long id,
            [FromQuery] string action, [FromQuery] long sessionId, CancellationToken cancellationToken)
        {
            // A null action becomes an empty string and is rejected below; lower-casing lets
            // "Play" or "STOP" through.
            var verb = (action ?? "").ToLowerInvariant();
            if (verb != "play" && verb != "pause" && verb != "resume" && verb != "stop")
            {
                return BadRequest("Use play, pause, resume or stop.");
            }

            // Inputs are checked before Connected, so bad requests never reach the database or the
            // core.
            if (!ValidSession(sessionId))
            {
                return BadRequest("Choose an audio file.");
            }

            // The RPC name chosen here feeds the capability check and the log and error mapping;
            // the default arm can only mean stop because verb was restricted above.
            var rpc = verb switch
            {
                "play" => "PlayAudioFile",
                "pause" => "PauseAudioFile",
                "resume" => "ResumeAudioFile",
                _ => "StopAudioFile",
            };

            var connection = await Connected(id, rpc, true);
            if (connection.Failure != null)
            {
                return connection.Failure;
            }

            try
            {
                // The int cast is exact because ValidSession limited sessionId to 1 through
                // int.MaxValue.
                var session = new List<int> { (int)sessionId };
                var status = verb switch
                {
                    "play" => await connection.Client!.PlayAudioFile(session, 0, cancellationToken),
                    "pause" => await connection.Client!.PauseAudioFile(session, 0, cancellationToken),
                    "resume" => await connection.Client!.ResumeAudioFile(session, 0, cancellationToken),
                    _ => await connection.Client!.StopAudioFile(session, 0, cancellationToken),
                };

                // Only the first status in the reply decides success.
                var ok = Succeeded(status);
                _logger.LogInformation("Audio file {SessionId} on instance {InstanceId}: {Action} by {User}: {Ok}",
                    sessionId, id, verb, User.Identity?.Name, ok);
                // The message names the likely state, e.g. a failed pause ends with "it is already
                // paused or stopped."
                return Result(ok, $"The core couldn't {verb} this audio file. " +
                    $"It may not be loaded yet, or it is already {Already(verb)}.");
            }
            catch (RpcException exception)
            {
                return RpcProblem(exception, rpc, id);
            }
        }

        /// <summary>
        /// Move the playhead, in milliseconds from the start.
        /// </summary>
        [Authorize(Policy = "AudioFiles_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<AudioPlaybackResultDto>> Seek(long id, [FromQuery] long sessionId,
            [FromQuery] long positionMs, CancellationToken cancellationToken)
        {
            if (!ValidSession(sessionId))
            {
                return BadRequest("Choose an audio file.");
            }
            // The upper bound keeps the uint cast below exact: 5000 passes, while -1 or 4294967296
            // is rejected.
            if (positionMs < 0 || positionMs > uint.MaxValue)
            {
                return BadRequest("Choose a position inside the file.");
            }

            var connection = await Connected(id, "SeekAudioFile", true);
            if (connection.Failure != null)
            {
                return connection.Failure;
            }

            try
            {
                var status = await connection.Client!.SeekAudioFile(new List<Protos.SeekPosition>
                {
                    new Protos.SeekPosition
                    {
                        // ValidSession's bound makes this uint cast exact as well.
                        SessionId = (uint)sessionId,
                        TimeMs = (uint)positionMs,
                    },
                }, 0, cancellationToken);

                var ok = Succeeded(status);
                _logger.LogInformation("Audio file {SessionId} on instance {InstanceId}: seek to {PositionMs} ms by {User}: {Ok}",
                    sessionId, id, positionMs, User.Identity?.Name, ok);
                return Result(ok, "The core couldn't move to that position. It may be past the end of the " +
                    "file, or the file isn't loaded.");
            }
            catch (RpcException exception)
            {
                return RpcProblem(exception, "SeekAudioFile", id);
            }
        }

        /// <summary>
        /// Loop a file (repeat = true) or let it stop at the end (repeat = false).
        /// </summary>
        [Authorize(Policy = "AudioFiles_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<AudioPlaybackResultDto>> SetRepeat(long id, [FromQuery] long sessionId,
            [FromQuery] bool repeat, CancellationToken cancellationToken)
        {
            if (!ValidSession(sessionId))
            {
                return BadRequest("Choose an audio file.");
            }

            var connection = await Connected(id, "SetAudioFileRepeat", true);
            if (connection.Failure != null)
            {
                return connection.Failure;
            }

            try
            {
                var status = await connection.Client!.SetAudioFileRepeat(new List<Protos.AudioFileRepeat>
                {
                    new Protos.AudioFileRepeat
                    {
                        SessionId = (uint)sessionId,
                        Repeat = repeat,
                    },
                }, 0, cancellationToken);

                var ok = Succeeded(status);
                _logger.LogInformation("Audio file {SessionId} on instance {InstanceId}: loop {Repeat} by {User}: {Ok}",
                    sessionId, id, repeat, User.Identity?.Name, ok);
                // A failed loop change is reported with the NotLoaded text, asking the caller to
                // apply the configuration.
                return Result(ok, NotLoaded);
            }
            catch (RpcException exception)
            {
                return RpcProblem(exception, "SetAudioFileRepeat", id);
            }
        }

        /// <summary>
        /// Accepts 1 through int.MaxValue only; 0, negatives and values such as 2147483648 fail,
        /// which keeps Control's int cast and the uint casts lossless.
        /// </summary>
        private static bool ValidSession(long sessionId)
        {
            return sessionId > 0 && sessionId <= int.MaxValue;
        }

        private static bool Succeeded(List<Protos.AudioActionStatus> status)
        {
            // An empty status list counts as failure instead of throwing on the index.
            return status.Count > 0 && status[0] == Protos.AudioActionStatus.Success;
        }

        /// <summary>
        /// Supplies the state word for Control's error text; play and resume both map to "playing".
        /// </summary>
        private static string Already(string verb)
        {
            return verb switch
            {
                "play" => "playing",
                "pause" => "paused or stopped",
                "resume" => "playing",
                _ => "stopped",
            };
        }

        private static AudioPlaybackResultDto Result(bool ok, string error)
        {
            // Error stays null on success, so clients see text only when the core refused.
            return new AudioPlaybackResultDto { Success = ok, Error = ok ? null : error };
        }

        /// <summary>
        /// Returns exactly one of a client or a failure; callers test Failure first and then use
        /// Client with the null-forgiving operator.
        /// </summary>
        private async Task<(AudioEngineGrpcClient? Client, ObjectResult? Failure)> Connected(long id, string rpc,
            bool followActive = false)
        {
            // An unknown instance id gives 404 before any core lookup.
            if (!await _context.AtherInstance.AnyAsync(i => i.Id == id))
            {
                return (null, NotFound("This instance doesn't exist."));
            }

            // With followActive, the id from the active-core resolver replaces the instance id for
            // both the client and the capability lookup. The resolver gets the request's abort
            // token, so a dropped request can stop it.
            var bridgeId = followActive ? await _activeCores.CurrentActiveAsync(id, HttpContext.RequestAborted) : id;
            var client = _atherInstanceManager.GetClient(bridgeId);
            // A missing or disconnected client gives 503.
            if (client == null || !client.IsAlive)
            {
                return (null, StatusCode(503, "The core is not connected."));
            }

            var report = _coreCapabilities.Get(bridgeId);
            // The RPC is rejected early only when a report exists with reflection available.
            // Without one, the call is tried anyway, and an Unimplemented reply becomes the same
            // 409 in RpcProblem.
            if (report is { ReflectionAvailable: true } && !report.Supports(Rpc + rpc))
            {
                return (null, Conflict(Unsupported));
            }

            return (client, null);
        }

        /// <summary>
        /// Logs the exception as a warning, then maps the gRPC status. Unimplemented gives 409 like
        /// a capability miss, and both auth codes give 403. A deadline gives 504, and anything else
        /// gives 502 with the status code and detail.
        /// </summary>
        private ObjectResult RpcProblem(RpcException ex, string rpc, long id)
        {
            _logger.LogWarning(ex, "{Rpc} failed for instance {InstanceId}", rpc, id);
            return ex.StatusCode switch
            {
                Grpc.Core.StatusCode.Unimplemented => Conflict(Unsupported),
                Grpc.Core.StatusCode.Unauthenticated => StatusCode(403, "The core refused Admin's credentials."),
                Grpc.Core.StatusCode.PermissionDenied => StatusCode(403, "Admin's key on this core can't do this."),
                Grpc.Core.StatusCode.DeadlineExceeded => StatusCode(504, "The core didn't answer in time."),
                _ => StatusCode(502, $"The core returned an error ({ex.StatusCode}: {ex.Status.Detail})."),
            };
        }
    }
}
