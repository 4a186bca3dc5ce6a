/*
 * Relays audio library actions for a core instance (listing, uploading and deleting files) to that
 * core's gRPC audio engine client. Every action first calls Connected, which turns the request
 * away with 404, 503 or 409 when the instance is unknown, its client is absent or dead, or the
 * core reports that it lacks the method. The action then calls the RPC and maps the reply to a
 * DTO. Any RpcException goes through RpcProblem, which logs it and picks the HTTP status. Uploads
 * and deletions are logged with the acting user and the core's status.
 */
using System.Security.Claims;
using Grpc.Core;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Compatibility;
using ValbeLia.Protos;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Filters;

namespace ValbeLia.WebServer.Controllers;

/// <summary>Manage the audio files on a core, over the core's audio file service.</summary>
[ApiController]
[Route("api/[controller]/[Action]")]
[RequiresOperableCore]
public class AudioLibraryController(AppDbContext context, AtherInstanceManager atherInstanceManager,
    CoreCapabilityRegistry coreCapabilities,
    ILogger<AudioLibraryController> logger) : ControllerBase
{
    private readonly AppDbContext dbContext = context;
    private readonly AtherInstanceManager atherInstanceManager = atherInstanceManager;
    private readonly CoreCapabilityRegistry coreCapabilities = coreCapabilities;
    private readonly ILogger<AudioLibraryController> logger = logger;

    /// <summary>The fully-qualified name of the audio worker's gRPC service, for the reported-reflection check.</summary>
    private const string Rpc = "audio_worker.AudioFileService/";

    /// <summary>The biggest audio file a core accepts, so the request is rejected
    /// before the whole file is read instead of after.</summary>
    private const long MaxUploadBytes = 2_148_532_224;

    /// <summary>
    /// Shared by the capability pre-check in Connected and by the Unimplemented mapping in
    /// RpcProblem, so both paths give the same 409 text.
    /// </summary>
    private const string Unsupported = "This core can't receive audio files yet. Update the core to upload files to it.";

    [Authorize(Policy = "AudioFiles_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<AudioLibraryDto>> GetLibrary(long id, CancellationToken cancellationToken)
    {
        // The name passed is the gRPC method name, appended to Rpc for the capability check.
        var (client, problem) = await Connected(id, "GetAudioLibrary");
        if (problem != null)
        {
            return problem;
        }

        try
        {
            // Connected pairs a null problem with a non-null client, which is what the
            // null-forgiving operator relies on.
            var response = await client!.GetAudioLibrary(cancellationToken);
            // FreeBytes and MaxUploadBytes are the core's own figures, separate from this
            // controller's MaxUploadBytes request limit.
            return new AudioLibraryDto
            {
                Files = [.. response.Files.Select(AudioLibraryFileDto.From)],
                Folder = response.Folder,
                FreeBytes = response.FreeBytes,
                MaxUploadBytes = response.MaxUploadBytes,
            };
        }
        catch (RpcException ex)
        {
            return RpcProblem(ex, "GetAudioLibrary", id);
        }
    }

    [Authorize(Policy = "AudioFiles_Write")]
    [HttpPost("{id:long}")]
    [RequestSizeLimit(MaxUploadBytes)]
    [RequestFormLimits(MultipartBodyLengthLimit = MaxUploadBytes)]
    public async Task<ActionResult<AudioLibraryResultDto>> Upload(long id, IFormFile? file, [FromQuery] bool overwrite,
        CancellationToken cancellationToken)
    {
        // Checked before Connected, so an empty or missing file never causes a database lookup or
        // a call to the core.
        if (file == null || file.Length == 0)
        {
            return BadRequest("Choose a .wav file to upload.");
        }

        var (client, problem) = await Connected(id, "UploadAudioFile");
        if (problem != null)
        {
            return problem;
        }

        // `FileName` is whatever the browser sent — it may carry a path.
        var name = Path.GetFileName(file.FileName);
        try
        {
            // The stream is disposed by await using whether the upload completes or throws.
            await using var content = file.OpenReadStream();
            var response = await client!.UploadAudioFile(content, name, file.Length, overwrite, cancellationToken);

            logger.LogInformation("Audio file {File} ({Bytes} bytes) uploaded to instance {InstanceId} by {User}: {Status} {Error}",
                name, file.Length, id, User.Identity?.Name, response.Status, response.Error);

            // Success is true only for AudioActionStatus.Success; a blank error becomes null, and
            // File stays null when the core returns no file or one with an empty name.
            return new AudioLibraryResultDto
            {
                Success = response.Status == AudioActionStatus.Success,
                Error = string.IsNullOrWhiteSpace(response.Error) ? null : response.Error,
                File = response.File == null || string.IsNullOrEmpty(response.File.FileName)
                    ? null
                    : AudioLibraryFileDto.From(response.File),
            };
        }
        catch (RpcException ex)
        {
            return RpcProblem(ex, "UploadAudioFile", id);
        }
    }

    [Authorize(Policy = "AudioFiles_Write")]
    [HttpDelete("{id:long}")]
    public async Task<ActionResult<AudioLibraryResultDto>> Delete(long id, [FromQuery] string name,
        CancellationToken cancellationToken)
    {
        var (client, problem) = await Connected(id, "DeleteAudioLibraryFile");
        if (problem != null)
        {
            return problem;
        }

        try
        {
            // A missing name query value is sent as an empty string rather than null.
            var response = await client!.DeleteAudioLibraryFile(name ?? "", cancellationToken);

            logger.LogInformation("Audio file {File} deleted from instance {InstanceId} by {User}: {Status} {Error}",
                name, id, User.Identity?.Name, response.Status, response.Error);

            return new AudioLibraryResultDto
            {
                Success = response.Status == AudioActionStatus.Success,
                Error = string.IsNullOrWhiteSpace(response.Error) ? null : response.Error,
            };
        }
        catch (RpcException ex)
        {
            return RpcProblem(ex, "DeleteAudioLibraryFile", id);
        }
    }

    /// <summary>The instance's audio engine client, or the response to turn away with. The capabilities are read off
    /// the core, which may not report them — such a core answers Unimplemented instead.</summary>
    private async Task<(AudioEngineGrpcClient? Client, ObjectResult? Problem)> Connected(long id, string rpc)
    {
        // Instance existence is checked in the database first, so an unknown id is 404 even if a
        // client happens to be registered.
        if (!await this.dbContext.AtherInstance.AnyAsync(i => i.Id == id))
        {
            return (null, NotFound("This instance doesn't exist."));
        }

        var client = this.atherInstanceManager.GetClient(id);
        // A missing client and a disconnected one both give 503.
        if (client == null || !client.IsAlive)
        {
            return (null, StatusCode(StatusCodes.Status503ServiceUnavailable, "The core is not connected."));
        }

        var capabilities = coreCapabilities.Get(id);
        // The method is checked only when the core reports reflection, e.g.
        // "audio_worker.AudioFileService/UploadAudioFile"; with no capabilities or no reflection
        // the call goes ahead, and a core lacking the method answers Unimplemented, which
        // RpcProblem maps to the same 409.
        if (capabilities is { ReflectionAvailable: true } && !capabilities.Supports(Rpc + rpc))
        {
            return (null, Conflict(Unsupported));
        }

        return (client, null);
    }

    /// <summary>What the core makes of a failed call — its own refusals (Admin's credentials, the configuration
    /// key) and a core that has the service but not this capability (Unimplemented) stay about the core as such;
    /// the rest are about Admin's connection to it.</summary>
    private ObjectResult RpcProblem(RpcException ex, string rpc, long id)
    {
        // Logged before mapping, so the full exception is kept even though the client only sees
        // the summary text.
        logger.LogWarning(ex, "{Rpc} failed for instance {InstanceId}", rpc, id);

        // Unimplemented gives 409; Unauthenticated and PermissionDenied give 403; DeadlineExceeded
        // gives 504; any other code gives 502 with the gRPC status and detail in the message.
        return ex.StatusCode switch
        {
            Grpc.Core.StatusCode.Unimplemented => Conflict(Unsupported),
            Grpc.Core.StatusCode.Unauthenticated => StatusCode(StatusCodes.Status403Forbidden,
                "The core refused Admin's credentials."),
            Grpc.Core.StatusCode.PermissionDenied => StatusCode(StatusCodes.Status403Forbidden,
                "Admin's key on this core can't change its configuration."),
            Grpc.Core.StatusCode.DeadlineExceeded => StatusCode(StatusCodes.Status504GatewayTimeout, "The core didn't answer in time."),
            _ => StatusCode(StatusCodes.Status502BadGateway, $"The core returned an error ({ex.StatusCode}: {ex.Status.Detail})."),
        };
    }
}
