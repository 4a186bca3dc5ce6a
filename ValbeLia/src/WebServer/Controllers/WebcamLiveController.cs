using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Compatibility;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Filters;

namespace ValbeLia.WebServer.Controllers;

/// <summary>
///     Webcams, streamed inbound off the core like the voice engines.
/// </summary>
[ApiController]
[Route("api/[controller]/[Action]")]
[RequiresOperableCore]
public class WebcamLiveController : ControllerBase
{
    private readonly AppDbContext context;
    private readonly AtherInstanceManager instances;
    private readonly CoreCapabilityRegistry capabilities;
    private readonly ActiveCoreResolver activeCores;
    private readonly ILogger<WebcamLiveController> logger;

    /// <summary>
    ///     Every gRPC method; one check settles whether a core can use webcams at
    ///     all, since they all landed together.
    /// </summary>
    private const string Rpc = "audio_worker.VideoDeviceService/";

    /// <summary>
    /// Shared by the capability pre-check in Connected and the Unimplemented mapping in RpcProblem,
    /// so both ways of finding the method absent give the same 409 text.
    /// </summary>
    private const string Unsupported = "This core can't use webcams yet. Update the core to use cameras on it.";

    /// <summary>
    ///     All constructor parameters should be injected with Dependency Injection (DI) from the client.
    /// </summary>
    public WebcamLiveController(AppDbContext context, AtherInstanceManager atherInstanceManager,
        CoreCapabilityRegistry coreCapabilities, ActiveCoreResolver activeCores,
        ILogger<WebcamLiveController> logger)
    {
        this.context = context;
        instances = atherInstanceManager;
        capabilities = coreCapabilities;
        this.activeCores = activeCores;
        this.logger = logger;
    }

    /// <summary>
    ///     The cameras a core can open.
    /// </summary>
    [Authorize(Policy = "InboundStreams_Read")]
    [HttpGet("{id:long}")] // GET api/WebcamLive/GetDevices/{id}
    public async Task<ActionResult<VideoDevicesDto>> GetDevices(long id, CancellationToken cancellationToken)
    {
        var (client, problem) = await Connected(id, "GetVideoDevices");
        if (problem != null)
            return problem;

        try
        {
            // Non-null here, because Connected returns a null problem only together with a live
            // client.
            var response = await client!.GetVideoDevices(cancellationToken);
            // A blank or whitespace error from the core is sent as null, so callers can test for
            // an error by null alone.
            return new VideoDevicesDto
            {
                Supported    = response.Supported,
                Error        = string.IsNullOrWhiteSpace(response.Error) ? null : response.Error,
                Devices = response.Devices.Select(VideoDeviceDto.From).ToList()
            };
        }
        catch (RpcException e)
        {
            return RpcProblem(e, "GetVideoDevices", id);
        }
    }

    /// <summary>A <see langword="null"/> problem and a live client when ready.</summary>
    private async Task<(AudioEngineGrpcClient? Client, ObjectResult? Problem)> Connected(
        long id, string rpc, bool followActive = false)
    {
        // Checked before the connection, so an unknown id gives 404 rather than 503.
        if (!await context.AtherInstance.AnyAsync(i => i.Id == id))
            return (null, NotFound("This instance doesn't exist."));

        // Webcams live on the active core, wherever they're aimed, so the target
        // follows the active pair rather than the instance you happened to ask.
        var target = followActive
            ? await activeCores.CurrentActiveAsync(id, HttpContext.RequestAborted)
            : id;
        var client = instances.GetClient(target);
        // A registered client that is no longer alive is answered the same as no client at all.
        if (client == null || !client.IsAlive)
            return (null, StatusCode(StatusCodes.Status503ServiceUnavailable,
                "The core is not connected."));

        var report = capabilities.Get(target);
        // Refuses only when reflection produced a report that lacks the method. Without one the
        // call is attempted, and an Unimplemented reply maps to the same 409.
        if (report != null && report.ReflectionAvailable && !report.Supports(Rpc + rpc))
            return (null, Conflict(Unsupported));

        return (client, null);
    }

    /// <summary>The core's answer, rendered usefully for whoever's looking at it.</summary>
    private ObjectResult RpcProblem(RpcException ex, string rpc, long id)
    {
        logger.LogWarning(ex, "{Rpc} failed for instance {InstanceId}", rpc, id);
        // Both auth codes become 403, not 401: it is the core rejecting Admin, not this request's
        // own sign-in failing.
        return ex.StatusCode switch
        {
            Grpc.Core.StatusCode.Unimplemented    => Conflict(Unsupported),
            Grpc.Core.StatusCode.Unauthenticated  => StatusCode(StatusCodes.Status403Forbidden,
                "The core refused Admin's credentials."),
            Grpc.Core.StatusCode.PermissionDenied => StatusCode(StatusCodes.Status403Forbidden,
                "Admin's key on this core can't do this."),
            Grpc.Core.StatusCode.DeadlineExceeded => StatusCode(StatusCodes.Status504GatewayTimeout,
                "The core didn't answer in time."),
            _ => StatusCode(StatusCodes.Status502BadGateway,
                $"The core returned an error ({ex.StatusCode}: {ex.Status.Detail}).")
        };
    }
}
