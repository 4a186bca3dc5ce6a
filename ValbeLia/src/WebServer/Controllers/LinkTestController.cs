/*
 * Exposes HTTP endpoints to start, poll and cancel link tests between two registered cores, and to
 * fetch the reports a core keeps. Start validates the request body, then runs the shared preflight
 * and a busy check on both instances before handing the plan to the coordinator, which holds the
 * live sessions. Get and Cancel only consult the coordinator by test id. Reports runs the same
 * preflight and then calls the core over gRPC, turning RPC failure codes into HTTP statuses.
 */
using Grpc.Core;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Compatibility;
using ValbeLia.Protos;
using ValbeLia.Services;
using ValbeLia.Services.LinkTest;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]/[Action]")]
public class LinkTestController : ControllerBase
{
    private readonly AppDbContext context;
    private readonly AtherInstanceManager instances;
    private readonly CoreCapabilityRegistry capabilities;
    private readonly LinkTestCoordinator coordinator;
    private readonly ILogger<LinkTestController> logger;

    /// <summary>
    /// Only Reports uses this text, for an Unimplemented reply; the preflight builds its own
    /// message that includes the instance name.
    /// </summary>
    private const string Unsupported = "This core doesn't support link tests yet. Update the core to use it.";

    public LinkTestController(AppDbContext context,
                              AtherInstanceManager instances,
                              CoreCapabilityRegistry capabilities,
                              LinkTestCoordinator coordinator,
                              ILogger<LinkTestController> logger)
    {
        this.context = context;
        this.instances = instances;
        this.capabilities = capabilities;
        this.coordinator = coordinator;
        this.logger = logger;
    }

    /// <summary>Starts a link test between two cores and returns the live session.</summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost]
    public async Task<ActionResult<LinkTestSessionDto>> Start([FromBody] LinkTestStartDto dto)
    {
        if (dto.SourceInstanceId == dto.DestinationInstanceId)
            return BadRequest("Choose two different cores.");

        // All returns true for an empty sequence, so an empty protocol list is rejected here just
        // like a list holding only Unspecified.
        if (dto.Protocols.All(p => p == LinkTestProtocol.Unspecified))
            return BadRequest("Choose at least one protocol to test.");

        // Both endpoints pass through the same rules, and the role only fills in the message.
        // Source is checked before destination, and the first failed rule is returned.
        foreach (var (endpoint, role) in new[] { (dto.Source, "source"), (dto.Destination, "destination") })
        {
            if (string.IsNullOrWhiteSpace(endpoint.Address)) return BadRequest($"Enter the {role} core's address.");
            // For example, port 0 or 70000 is rejected, while 1 and 65535 are accepted.
            if (endpoint.Port is < 1 or > 65535) return BadRequest($"The {role} core's port must be between 1 and 65535.");
        }
        if (dto.MaxMbps is <= 0) return BadRequest("The capacity ceiling must be above 0 Mbit/s.");

        // Each instance runs its preflight and then its busy check before the next instance
        // starts, so a failing source means the destination is never looked at.
        foreach (var instanceId in new[] { dto.SourceInstanceId, dto.DestinationInstanceId })
        {
            // A non-null result from Check is the HTTP error to return, and null means the
            // instance passed.
            if (await Check(instanceId, "RunLinkTest") is { } gate) return gate;

            if (coordinator.IsBusy(instanceId))
                return Conflict("A link test is already running on one of these cores. Wait for it to finish or cancel it.");
        }

        // The coordinator is only reached once both instances have passed every check above.
        LinkTestSession session = coordinator.Start(dto.SourceInstanceId, dto.DestinationInstanceId, dto.ToPlan());
        logger.LogInformation("{User} started link test {TestId} from instance {Source} to {Destination}",
                              User.Identity?.Name, session.TestId, dto.SourceInstanceId, dto.DestinationInstanceId);

        return session.ToDto();
    }

    /// <summary>Gets a running test's live status. A 404 means it has finished (its report is saved on the source core).</summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{testId}")]
    public ActionResult<LinkTestSessionDto> Get(string testId)
    {
        LinkTestSession? session = coordinator.Get(testId);
        // A null session covers both a finished test and an id the coordinator never knew.
        return session is null ? NotFound("This test isn't running in Admin any more. Its report is saved on the source core.") : session.ToDto();
    }

    /// <summary>Asks a running test to stop.</summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{testId}")]
    public IActionResult Cancel(string testId) => coordinator.Cancel(testId) ? NoContent() : NotFound("This test isn't running.");

    /// <summary>The recent link test reports saved on one core, newest first.</summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{instanceId:long}")]
    public async Task<ActionResult<List<LinkTestReportDto>>> Reports(long instanceId, CancellationToken cancellationToken)
    {
        // Check has already confirmed the client exists and is alive, which is what the
        // null-forgiving access below relies on.
        if (await Check(instanceId, "GetLinkTestReports") is { } gate) return gate;

        try
        {
            // The 20 caps how many reports are requested from the core.
            var response = await instances.GetClient(instanceId)!.LinkTest.GetReports(20, cancellationToken);
            return response.Reports.Select(r => r.ToDto()).ToList();
        }
        catch (RpcException ex)
        {
            logger.LogWarning(ex, "GetLinkTestReports failed for instance {InstanceId}", instanceId);
            // Unimplemented becomes 409 with the Unsupported text, Unauthenticated or
            // PermissionDenied becomes 403, DeadlineExceeded becomes 504, and any other code
            // becomes 502 carrying the gRPC code and detail. Only RpcException is caught here.
            return ex.StatusCode switch
            {
                Grpc.Core.StatusCode.Unimplemented => Conflict(Unsupported),
                Grpc.Core.StatusCode.Unauthenticated or Grpc.Core.StatusCode.PermissionDenied => StatusCode(StatusCodes.Status403Forbidden, "The core refused Admin's credentials for this."),
                Grpc.Core.StatusCode.DeadlineExceeded => StatusCode(StatusCodes.Status504GatewayTimeout, "The core didn't answer in time."),
                _ => StatusCode(StatusCodes.Status502BadGateway, $"The core returned an error ({ex.StatusCode}: {ex.Status.Detail}).")
            };
        }
    }

    /// <summary>The common preflight: the instance exists, has a live connection, and (when the reflection snapshot arrived) exposes the RPC.</summary>
    private async Task<ObjectResult?> Check(long instanceId, string rpc)
    {
        // Only the name is projected, so a null result means no row has that id.
        string? name = await context.AtherInstance.Where(i => i.Id == instanceId).Select(i => i.Name).FirstOrDefaultAsync();
        if (name is null) return NotFound("This instance doesn't exist.");

        AudioEngineGrpcClient? client = instances.GetClient(instanceId);
        // A missing client and a dead connection both give 503, worded with the instance name.
        if (client is null || !client.IsAlive) return StatusCode(StatusCodes.Status503ServiceUnavailable, $"{name} is not connected.");

        CoreCapabilityReport? report = capabilities.Get(instanceId);
        // The method is refused only when a reflection snapshot exists and lacks it. For example,
        // rpc "RunLinkTest" checks "audio_worker.LinkTestService/RunLinkTest". With no report, or
        // no reflection data, the call goes ahead and any Unimplemented reply is handled by the
        // caller.
        if (report is { ReflectionAvailable: true } && !report.Supports("audio_worker.LinkTestService/" + rpc))
            return Conflict($"{name} doesn't support link tests yet. Update the core to use it.");

        return null;
    }
}
