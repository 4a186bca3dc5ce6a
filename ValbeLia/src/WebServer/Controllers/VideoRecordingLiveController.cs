using Grpc.Core;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Compatibility;
using ValbeLia.Models;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Filters;

namespace ValbeLia.WebServer.Controllers
{
    /// <summary>
    /// The routes include the action name, for example POST api/VideoRecordingLive/Control/{id}, so
    /// several actions can share the same {id} template.
    /// </summary>
    [ApiController]
    [Route("api/[controller]/[Action]")]
    [RequiresOperableCore]
    public class VideoRecordingLiveController : ControllerBase
    {
        private readonly AppDbContext _context;
        private readonly AtherInstanceManager _atherInstanceManager;
        private readonly CoreCapabilityRegistry _coreCapabilities;
        private readonly ActiveCoreResolver _activeCores;
        private readonly ILogger<VideoRecordingLiveController> _logger;

        // Every rpc lives on the core's VideoRecordingService, separate from the
        // audio one, so the reflection check has to ask about the right service.
        private const string Rpc = "audio_worker.VideoRecordingService/";

        private const string Unsupported = "This core can't record video yet. " +
            "Update the core to record video on it.";

        public VideoRecordingLiveController(
            AppDbContext context,
            AtherInstanceManager atherInstanceManager,
            CoreCapabilityRegistry coreCapabilities,
            ActiveCoreResolver activeCores,
            ILogger<VideoRecordingLiveController> logger)
        {
            _context = context;
            _atherInstanceManager = atherInstanceManager;
            _coreCapabilities = coreCapabilities;
            _activeCores = activeCores;
            _logger = logger;
        }

        /// <summary>
        /// Starts or stops a video recording on an instance.
        /// Only recordings the core already has loaded can be controlled; adding one
        /// takes the normal configuration apply path.
        /// </summary>
        [Authorize(Policy = "AudioRecordings_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<VideoRecordingResultDto>> Control(
            long id,
            [FromQuery] string action,
            [FromQuery] long sessionId,
            CancellationToken cancellationToken)
        {
            // A missing action becomes empty and is rejected with the other unknown verbs.
            // Matching ignores case, so "Start" works.
            string verb = (action ?? "").ToLowerInvariant();
            if (verb != "start" && verb != "stop")
                return BadRequest("Use start or stop.");

            if (sessionId is <= 0 or > uint.MaxValue)
                return BadRequest("Choose a video recording.");

            string rpc = verb == "start" ? "StartVideoRecordings" : "StopVideoRecordings";
            var connection = await Connected(id, rpc, followActive: true);
            AudioEngineGrpcClient client = connection.Item1;
            ObjectResult failure = connection.Item2;
            if (failure is not null)
                return failure;

            try
            {
                var response = await client.ControlVideoRecordings(verb, new IdSelection<uint>((uint)sessionId), cancellationToken);

                // Only the first status counts because a single id is sent. An empty status list
                // counts as failure.
                bool success = response.Status.Count > 0 && response.Status[0] == Protos.AudioActionStatus.Success;
                _logger.LogInformation("Video recording {SessionId} on instance {InstanceId}: {Action} by {User}: {Ok}",
                    sessionId, id, verb, User.Identity?.Name, success);

                return new VideoRecordingResultDto
                {
                    Success = success,
                    Error = success ? null : response.Errors.FirstOrDefault(e => !string.IsNullOrWhiteSpace(e))
                        // The core reports a bare false when it has never loaded this
                        // recording; an empty message would invite a retry that cannot work.
                        ?? "The core has not loaded this recording. Apply the configuration first.",
                };
            }
            catch (RpcException ex)
            {
                return RpcProblem(ex, rpc, id);
            }
        }

        /// <summary>
        /// The files sitting in a core's configured video recording folder: what an admin
        /// downloads or removes. The names are core-owned and all a delete can be keyed
        /// on, and the free space is what the folder's disk has left - both on the box
        /// the recording lands on, which is not necessarily the machine running Admin.
        /// </summary>
        [Authorize(Policy = "AudioRecordings_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<RecordedVideoFilesDto>> GetFiles(long id, CancellationToken cancellationToken)
        {
            var connection = await Connected(id, "GetRecordedVideoFiles");
            AudioEngineGrpcClient client = connection.Item1;
            ObjectResult failure = connection.Item2;
            if (failure is not null)
                return failure;

            try
            {
                var response = await client.GetRecordedVideoFiles(cancellationToken);

                return new RecordedVideoFilesDto
                {
                    Files = response.Files.Select(file => RecordedVideoFileDto.From(file)).ToList(),
                    Folder = response.Folder,
                    FreeBytes = response.FreeBytes,
                };
            }
            catch (RpcException ex)
            {
                return RpcProblem(ex, "GetRecordedVideoFiles", id);
            }
        }

        /// <summary>
        /// Downloads one recording from a core, streamed straight through, so a file
        /// never sits on the Admin box. The name comes from the core's own listing.
        /// </summary>
        [Authorize(Policy = "AudioRecordings_Read")]
        [HttpGet("{id:long}")]
        [Produces("application/octet-stream")]
        [ProducesResponseType(typeof(FileStreamResult), StatusCodes.Status200OK)]
        public async Task<IActionResult> Download(long id, [FromQuery] string name, CancellationToken cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(name) || name.Contains('/') || name.Contains('\\') || name.Contains('"'))
                return BadRequest("Choose a recording.");

            var connection = await Connected(id, "DownloadRecordedVideoFile");
            AudioEngineGrpcClient client = connection.Item1;
            ObjectResult failure = connection.Item2;
            if (failure is not null)
                return failure;

            // The call is disposed on every return path, including the early error results.
            using var call = client.DownloadRecordedVideoFile(name, cancellationToken);

            Protos.RecordedVideoFileChunk chunk;
            try
            {
                // The first chunk is awaited before the response opens so that "gone" and
                // "busy" arrive as a proper status code rather than a truncated 200.
                if (!await call.ResponseStream.MoveNext(cancellationToken))
                    return StatusCode(StatusCodes.Status502BadGateway, "The core sent an empty file.");

                chunk = call.ResponseStream.Current;
            }
            catch (RpcException ex) when (ex.StatusCode is Grpc.Core.StatusCode.NotFound or Grpc.Core.StatusCode.FailedPrecondition)
            {
                // NotFound and FailedPrecondition are the core's "gone" and "busy" answers. They
                // become 409 with the core's own detail instead of the generic 502.
                return Conflict(ex.Status.Detail);
            }
            catch (RpcException ex)
            {
                return RpcProblem(ex, "DownloadRecordedVideoFile", id);
            }

            // The extension is matched case-insensitively, so ".MP4" gives video/mp4. Any other
            // extension is sent as Matroska.
            Response.ContentType = Path.GetExtension(name).ToLowerInvariant() switch
            {
                ".mp4" => "video/mp4",
                ".webm" => "video/webm",
                _ => "video/x-matroska",
            };
            Response.Headers.ContentDisposition = "attachment; filename=\"" + name + "\"";

            // A TotalSize of 0 leaves the length unset, and the body is sent without a declared
            // length. Only the first chunk's size is used.
            if (chunk.TotalSize > 0)
                Response.ContentLength = chunk.TotalSize;

            // This counts the bytes actually forwarded, for the logs, including when the core
            // breaks off midway.
            long written = 0;
            try
            {
                // The chunk awaited before the headers is written first, so that chunk is never
                // skipped. A later MoveNext that returns false ends the body normally.
                while (true)
                {
                    await Response.Body.WriteAsync(chunk.Data.Memory, cancellationToken);
                    written += chunk.Data.Length;

                    if (!await call.ResponseStream.MoveNext(cancellationToken))
                        break;

                    chunk = call.ResponseStream.Current;
                }
            }
            catch (RpcException ex)
            {
                // Headers are already out, so a broken core ends the body and nothing more can be said.
                _logger.LogWarning(ex, "Video recording {File} from instance {InstanceId} broke off after {Bytes} bytes", name, id, written);
                // The response has started, so no status code can change. Aborting the connection
                // tells the client the download failed, rather than ending a short body as if it
                // were complete.
                HttpContext.Abort();
                // Nothing more can go to the client once the body has started, so no result body
                // is produced.
                return new EmptyResult();
            }

            _logger.LogInformation("Sent video recording {File} ({Bytes} bytes) from instance {InstanceId} to {User}",
                name, written, id, User.Identity?.Name);

            return new EmptyResult();
        }

        /// <summary>
        /// Removes one recording from a core's folder, once the admin is done with it.
        /// </summary>
        [Authorize(Policy = "AudioRecordings_Write")]
        [HttpDelete("{id:long}")]
        public async Task<ActionResult<VideoRecordingResultDto>> DeleteFile(long id, [FromQuery] string name, CancellationToken cancellationToken)
        {
            var connection = await Connected(id, "DeleteRecordedVideoFile");
            AudioEngineGrpcClient client = connection.Item1;
            ObjectResult failure = connection.Item2;
            if (failure is not null)
                return failure;

            try
            {
                // A missing name is sent to the core as an empty string, not null.
                var response = await client.DeleteRecordedVideoFile(name ?? "", cancellationToken);

                _logger.LogInformation("Video recording {File} deleted from instance {InstanceId} by {User}: {Status} {Error}",
                    name, id, User.Identity?.Name, response.Status, response.Error);

                return new VideoRecordingResultDto
                {
                    Success = response.Status == Protos.AudioActionStatus.Success,
                    Error = string.IsNullOrWhiteSpace(response.Error) ? null : response.Error,
                };
            }
            catch (RpcException ex)
            {
                return RpcProblem(ex, "DeleteRecordedVideoFile", id);
            }
        }

        /// <summary>
        /// Resolves the instance's live client and, when the core reports reflection,
        /// the capability check for the rpc being called. An instance that has never
        /// reported reflection is let through.
        /// Controlling follows the core's live identity; reads stay where they are.
        /// </summary>
        private async Task<(AudioEngineGrpcClient, ObjectResult)> Connected(long id, string rpc, bool followActive = false)
        {
            // The database check comes first so that an unknown id gives 404 rather than the 503
            // of a disconnected core.
            if (!await _context.AtherInstance.AnyAsync(i => i.Id == id))
                return (null, NotFound("This instance doesn't exist."));

            // Only control follows the active core, so the client and the capability lookup below
            // use key, which may differ from the instance id that was asked for.
            long key = followActive
                ? await _activeCores.CurrentActiveAsync(id, HttpContext.RequestAborted)
                : id;

            var client = _atherInstanceManager.GetClient(key);
            if (client is null || !client.IsAlive)
                return (null, StatusCode(StatusCodes.Status503ServiceUnavailable, "The core is not connected."));

            // No capabilities or no reflection means the call goes ahead. A core without the rpc
            // then answers Unimplemented, and RpcProblem maps that to the same Unsupported
            // conflict.
            var caps = _coreCapabilities.Get(key);
            if (caps is not null && caps.ReflectionAvailable && !caps.Supports(Rpc + rpc))
                return (null, Conflict(Unsupported));

            return (client, null);
        }

        private ObjectResult RpcProblem(RpcException ex, string rpc, long id)
        {
            _logger.LogWarning(ex, "{Rpc} failed for instance {InstanceId}", rpc, id);

            // Unimplemented reuses the Unsupported text, so a core without reflection answers the
            // same way as one the capability check rejects. Any status not listed becomes 502 and
            // carries the core's detail.
            return ex.StatusCode switch
            {
                Grpc.Core.StatusCode.Unimplemented
                    => Conflict(Unsupported),

                Grpc.Core.StatusCode.Unauthenticated
                    => StatusCode(StatusCodes.Status403Forbidden, "The core refused Admin's credentials."),
                Grpc.Core.StatusCode.PermissionDenied
                    => StatusCode(StatusCodes.Status403Forbidden, "Admin's key on this core can't do this."),
                Grpc.Core.StatusCode.DeadlineExceeded
                    => StatusCode(StatusCodes.Status504GatewayTimeout, "The core didn't answer in time."),

                _ => StatusCode(StatusCodes.Status502BadGateway, $"The core returned an error ({ex.StatusCode}: {ex.Status.Detail})."),
            };
        }
    }
}
