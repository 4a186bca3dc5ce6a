/*
 * Relays a core's video library and video playback over HTTP to the core's gRPC service through an
 * AudioEngineGrpcClient. Each action first checks its own query input, then calls Connected.
 * Connected confirms the instance exists in the database, picks the live client, optionally
 * follows the currently active instance, and refuses an RPC that the core's capability report says
 * it lacks. The action then makes a single client call and maps the reply into a DTO. Any
 * RpcException is turned into an HTTP status by RpcProblem, and Seek and SetRepeat build their
 * results through the shared SeekResult.
 */
using Grpc.Core;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Compatibility;
using ValbeLia.Protos;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Filters;

namespace ValbeLia.WebServer.Controllers;

/// <summary>
/// The video library of a core: the .mp4/.mov/.mkv/.webm files it holds, and the ones it is playing.
/// </summary>
[ApiController]
[Route("api/[controller]/[Action]")]
[RequiresOperableCore]
public class VideoLibraryController : ControllerBase
{
    /// <summary>
    /// File bodies may be up to 32 GiB, with 1 MiB to spare. The form's own limits have to allow it or ASP.NET rejects the
    /// request before the controller body runs.
    /// </summary>
    public const long MaxUploadBytes = 32L * 1024 * 1024 * 1024 + 1024 * 1024;

    /// <summary>
    /// Prefix that Connected joins with its rpc argument to form the full method name looked up in
    /// the capability report, for example "audio_worker.VideoFileService/SeekVideoFiles".
    /// </summary>
    private const string Rpc = "audio_worker.VideoFileService/";
    private const string Unsupported = "This core can't receive video files yet. Update the core to upload video to it.";

    /// <summary>
    /// Said when the core lacks the seek or loop RPCs.
    /// </summary>
    private const string SeekUnsupported = "This core can't seek or loop video files while they play. Update the core to use these controls.";

    private readonly AppDbContext _context;
    private readonly AtherInstanceManager _atherInstanceManager;
    private readonly ILogger<VideoLibraryController> _logger;
    /// <summary>
    /// Consulted only in Connected. When it has no report, or reflection was unavailable, no RPC is
    /// refused up front.
    /// </summary>
    private readonly CoreCapabilityRegistry _coreCapabilities;
    /// <summary>
    /// Used only when Connected is called with followActive, which the Control, Seek and SetRepeat
    /// actions do.
    /// </summary>
    private readonly ActiveCoreResolver _activeCores;

    /// <inheritdoc />
    public VideoLibraryController(AppDbContext context, AtherInstanceManager atherInstanceManager, CoreCapabilityRegistry coreCapabilities, ActiveCoreResolver activeCores, ILogger<VideoLibraryController> logger)
    {
        _context = context;
        _atherInstanceManager = atherInstanceManager;
        _coreCapabilities = coreCapabilities;
        _activeCores = activeCores;
        _logger = logger;
    }

    /// <summary>
    /// Everything the core has in its video library.
    /// </summary>
    [Authorize(Policy = "AudioFiles_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<VideoLibraryDto>> GetLibrary(long id, CancellationToken cancellationToken)
    {
        // Connected returns exactly one non-null value. A null error therefore means a non-null
        // client, which is what the client! below relies on.
        var (client, error) = await Connected(id, "GetVideoLibrary");
        if (error != null) return error;

        try
        {
            // FreeBytes and MaxUploadBytes come from the core's reply, not from this controller's
            // MaxUploadBytes constant.
            var reply = await client!.GetVideoLibrary(cancellationToken);
            return new VideoLibraryDto
            {
                Folder = reply.Folder,
                FreeBytes = reply.FreeBytes,
                MaxUploadBytes = reply.MaxUploadBytes,
                Files = reply.Files.Select(VideoLibraryFileDto.From).ToList()
            };
        }
        catch (RpcException ex)
        {
            return RpcProblem(ex, "GetVideoLibrary", id);
        }
    }

    /// <summary>
    /// Uploads a file to the core's library. <c>overwrite</c> replaces one that is already there.
    /// </summary>
    [Authorize(Policy = "AudioFiles_Write")]
    [HttpPost("{id:long}")]
    [RequestSizeLimit(MaxUploadBytes)]
    [RequestFormLimits(MultipartBodyLengthLimit = MaxUploadBytes)]
    public async Task<ActionResult<VideoLibraryResultDto>> Upload(long id, IFormFile file, [FromQuery] bool overwrite, CancellationToken cancellationToken)
    {
        // A missing or zero-length file is rejected with 400 before any database lookup or call to
        // the core.
        if (file == null || file.Length == 0)
            return BadRequest("Choose an .mp4, .mov, .mkv or .webm file to upload.");

        var (client, error) = await Connected(id, "UploadVideoFile");
        if (error != null) return error;

        // Keeps only the part after the last directory separator, so a client-sent
        // "videos/clip.mp4" reaches the core as "clip.mp4".
        var name = Path.GetFileName(file.FileName);
        try
        {
            // The form stream is disposed when the try block ends, after the upload call has
            // finished reading it.
            await using var content = file.OpenReadStream();
            // The declared length is sent alongside the stream, together with the overwrite flag
            // taken from the query.
            var reply = await client!.UploadVideoFile(content, name, file.Length, overwrite, cancellationToken);
            _logger.LogInformation("Video file {File} ({Bytes} bytes) uploaded to instance {InstanceId} by {User}: {Status} {Error}",
                name, file.Length, id, User.Identity?.Name, reply.Status, reply.Error);
            // A blank error becomes null. File is null when the reply has no file or an empty file
            // name, so a failed upload returns no empty file record.
            return new VideoLibraryResultDto
            {
                Success = reply.Status == AudioActionStatus.Success,
                Error = string.IsNullOrWhiteSpace(reply.Error) ? null : reply.Error,
                File = reply.File != null && !string.IsNullOrEmpty(reply.File.FileName) ? VideoLibraryFileDto.From(reply.File) : null
            };
        }
        catch (RpcException ex)
        {
            return RpcProblem(ex, "UploadVideoFile", id);
        }
    }

    /// <summary>
    /// Removes a video file from the core's library, by its name in the library.
    /// </summary>
    [Authorize(Policy = "AudioFiles_Write")]
    [HttpDelete("{id:long}")]
    public async Task<ActionResult<VideoLibraryResultDto>> Delete(long id, [FromQuery] string name, CancellationToken cancellationToken)
    {
        var (client, error) = await Connected(id, "DeleteVideoLibraryFile");
        if (error != null) return error;

        try
        {
            // A missing name is sent as an empty string, and the core's reply decides the outcome.
            var reply = await client!.DeleteVideoLibraryFile(name ?? "", cancellationToken);
            _logger.LogInformation("Video file {File} deleted from instance {InstanceId} by {User}: {Status} {Error}",
                name, id, User.Identity?.Name, reply.Status, reply.Error);
            return new VideoLibraryResultDto { Success = reply.Status == AudioActionStatus.Success, Error = string.IsNullOrWhiteSpace(reply.Error) ? null : reply.Error };
        }
        catch (RpcException ex)
        {
            return RpcProblem(ex, "DeleteVideoLibraryFile", id);
        }
    }

    /// <summary>
    /// The video files the core is playing now.
    /// </summary>
    [Authorize(Policy = "AudioFiles_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<IEnumerable<VideoFileStatusDto>>> GetStatus(long id, CancellationToken cancellationToken)
    {
        var (client, error) = await Connected(id, "GetVideoFiles");
        if (error != null) return error;

        try
        {
            // Each playing file's status is mapped through VideoFileStatusDto.From into a list.
            return (await client!.GetVideoFilesStatus(cancellationToken)).Select(VideoFileStatusDto.From).ToList();
        }
        catch (RpcException ex)
        {
            return RpcProblem(ex, "GetVideoFilesStatus", id);
        }
    }

    /// <summary>
    /// Plays, pauses or stops one file the core is playing, by its session.
    /// </summary>
    [Authorize(Policy = "AudioFiles_Write")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<VideoLibraryResultDto>> Control(long id, [FromQuery] string action, [FromQuery] long sessionId, CancellationToken cancellationToken)
    {
        // Lowercasing accepts "Play" or "STOP". A null action becomes "" and fails the check below
        // with 400.
        action = (action ?? "").ToLowerInvariant();
        if (action is not ("play" or "pause" or "stop"))
            return BadRequest("Use play, pause or stop.");

        // Session ids are 32-bit on the core.
        if (sessionId is < 1 or > uint.MaxValue)
            return BadRequest("Choose a video file.");

        // Follow the active instance, which may differ from the requested one after a failover.
        var rpc = action switch
        {
            "play" => "PlayVideoFiles",
            "pause" => "PauseVideoFiles",
            _ => "StopVideoFiles"
        };
        // The unsupported message is left at its default, so an older core answers play, pause or
        // stop with the upload wording.
        var (client, error) = await Connected(id, rpc, followActive: true);
        if (error != null) return error;

        try
        {
            // Sends the lowercased action and a one-element session list. The range check above
            // keeps the uint cast from wrapping.
            var reply = await client!.ControlVideoFiles(action, [(uint)sessionId], cancellationToken);
            // Only the first status entry counts. An empty status list is treated as failure.
            var ok = reply.Status.Count > 0 && reply.Status[0] == AudioActionStatus.Success;
            _logger.LogInformation("Video file {SessionId} on instance {InstanceId}: {Action} by {User}: {Ok}",
                sessionId, id, action, User.Identity?.Name, ok);

            // On failure, the first non-blank error from the core is used. Otherwise a fixed hint
            // to apply the configuration is returned.
            return new VideoLibraryResultDto
            {
                Success = ok,
                Error = ok ? null : reply.Errors.FirstOrDefault(e => !string.IsNullOrWhiteSpace(e)) ?? "The core has not loaded this video file. Apply the configuration first."
            };
        }
        catch (RpcException ex)
        {
            return RpcProblem(ex, rpc, id);
        }
    }

    /// <summary>
    /// Seeks one playing file to an absolute time.
    /// </summary>
    [Authorize(Policy = "AudioFiles_Write")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<VideoLibraryResultDto>> Seek(long id, [FromQuery] long sessionId, [FromQuery] long positionMs, CancellationToken cancellationToken)
    {
        // Session ids are 32-bit on the core.
        if (sessionId is < 1 or > uint.MaxValue)
            return BadRequest("Choose a video file.");

        // Zero, the start of the file, is allowed. No upper bound is checked here.
        if (positionMs < 0)
            return BadRequest("Choose a position at or after the start of the file.");

        // Passes SeekUnsupported as the refusal text and true for followActive, so seeking targets
        // the active instance.
        var (client, error) = await Connected(id, "SeekVideoFiles", SeekUnsupported, true);
        if (error != null) return error;

        try
        {
            // The session id is cast to uint after the range check, and the position is passed in
            // milliseconds as given.
            var reply = await client!.SeekVideoFile((uint)sessionId, positionMs, cancellationToken);
            var ok = reply.Status.Count > 0 && reply.Status[0] == AudioActionStatus.Success;
            _logger.LogInformation("Video file {SessionId} on instance {InstanceId}: seek to {PositionMs} ms by {User}: {Ok}",
                sessionId, id, positionMs, User.Identity?.Name, ok);

            // Shares SeekResult with SetRepeat, so both report failure the same way Control does.
            return SeekResult(reply, ok);
        }
        catch (RpcException ex)
        {
            // Passing SeekUnsupported makes an Unimplemented reply give the seek message rather
            // than the upload one.
            return RpcProblem(ex, "SeekVideoFiles", id, SeekUnsupported);
        }
    }

    /// <summary>
    /// Turns looping of one playing file on or off.
    /// </summary>
    [Authorize(Policy = "AudioFiles_Write")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<VideoLibraryResultDto>> SetRepeat(long id, [FromQuery] long sessionId, [FromQuery] bool repeat, CancellationToken cancellationToken)
    {
        // Same 1 to uint.MaxValue session range as Control and Seek, because the id is cast to
        // uint below.
        if (sessionId is < 1 or > uint.MaxValue)
            return BadRequest("Choose a video file.");

        // Checks the capability named SetVideoFileRepeat but reuses the seek-and-loop refusal
        // message.
        var (client, error) = await Connected(id, "SetVideoFileRepeat", SeekUnsupported, true);
        if (error != null) return error;

        try
        {
            var reply = await client!.SetVideoFileRepeat((uint)sessionId, repeat, cancellationToken);
            var ok = reply.Status.Count > 0 && reply.Status[0] == AudioActionStatus.Success;
            _logger.LogInformation("Video file {SessionId} on instance {InstanceId}: loop {Repeat} by {User}: {Ok}",
                sessionId, id, repeat, User.Identity?.Name, ok);

            return SeekResult(reply, ok);
        }
        catch (RpcException ex)
        {
            return RpcProblem(ex, "SetVideoFileRepeat", id, SeekUnsupported);
        }
    }

    /// <summary>
    /// Success follows the ok flag computed by the caller. The error text falls back to the same
    /// hint Control uses.
    /// </summary>
    private static VideoLibraryResultDto SeekResult(VideoFileActionResponse response, bool ok) => new()
    {
        Success = ok,
        Error = ok ? null : response.Errors.FirstOrDefault(e => !string.IsNullOrWhiteSpace(e)) ?? "The core has not loaded this video file. Apply the configuration first."
    };

    /// <summary>
    /// The order of checks sets the status returned: 404 when the instance row is missing, 503 when
    /// there is no live client, 409 when the RPC is known to be absent. On success the client is
    /// returned with a null error.
    /// </summary>
    private async Task<(AudioEngineGrpcClient?, ObjectResult?)> Connected(long id, string rpc,
        string unsupported = "This core can't receive video files yet. Update the core to upload video to it.", bool followActive = false)
    {
        // Existence is checked on the requested id, before any active-instance resolution.
        if (!await _context.AtherInstance.AnyAsync(i => i.Id == id))
            return (null, NotFound("This instance doesn't exist."));

        // When following, use the instance that is currently active for the requested one.
        var instanceId = followActive ? await _activeCores.CurrentActiveAsync(id, HttpContext.RequestAborted) : id;
        // The client is looked up for the resolved id, so with followActive it may belong to a
        // different instance than the one in the route.
        var client = _atherInstanceManager.GetClient(instanceId);
        if (client == null || !client.IsAlive)
            return (null, StatusCode(503, "The core is not connected."));

        // Where the core's capabilities are known, refuse an RPC it does not offer.
        var report = _coreCapabilities.Get(instanceId);
        // Refuses only when reflection gave a report and the RPC is missing from it. Otherwise the
        // call goes ahead, and an Unimplemented reply is mapped by RpcProblem to the same 409.
        if (report is { ReflectionAvailable: true } && !report.Supports(Rpc + rpc))
            return (null, Conflict(unsupported));

        return (client, null);
    }

    private ObjectResult RpcProblem(RpcException ex, string rpc, long id,
        string unsupported = "This core can't receive video files yet. Update the core to upload video to it.")
    {
        // Every failure is logged with the exception, the RPC name and the requested instance id.
        _logger.LogWarning(ex, "{Rpc} failed for instance {InstanceId}", rpc, id);
        // Unimplemented gives 409 with the caller's message, and Unauthenticated and
        // PermissionDenied both give 403 with different text. DeadlineExceeded gives 504. Any
        // other code, such as Cancelled or Internal, gives 502 with the code and detail, for
        // example "(Internal: ...)".
        return ex.StatusCode switch
        {
            Grpc.Core.StatusCode.Unimplemented => Conflict(unsupported),
            Grpc.Core.StatusCode.Unauthenticated => StatusCode(403, "The core refused Admin's credentials."),
            Grpc.Core.StatusCode.PermissionDenied => StatusCode(403, "Admin's key on this core can't do this."),
            Grpc.Core.StatusCode.DeadlineExceeded => StatusCode(504, "The core didn't answer in time."),
            _ => StatusCode(502, $"The core returned an error ({ex.StatusCode}: {ex.Status.Detail}).")
        };
    }
}
