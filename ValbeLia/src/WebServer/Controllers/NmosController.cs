/*
 * Exposes NMOS node operations as an HTTP API and keeps a stored list of node endpoints. Node
 * listing and discovery go to NmosNodeDirectory, and all other node reads and changes go to
 * NmosControlService through Run, which turns known failure exceptions into 404, 502 or 504
 * responses. The endpoint actions work directly on AppDbContext, and every endpoint they return is
 * built by ToDto, which hides the stored bearer token. Actions that only read need the
 * AtherInstances_Read policy, and actions that change node or endpoint state need
 * AtherInstances_Write.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Services.Nmos;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers
{
    /// <summary>
    /// Each action's name becomes part of its route, for example GET api/Nmos/GetNodes;
    /// DeleteEndpoint adds its own id segment, giving DELETE api/Nmos/DeleteEndpoint/5.
    /// </summary>
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class NmosController : ControllerBase
    {
        /// <summary>
        /// Used only by GetEndpoints, SaveEndpoint and DeleteEndpoint.
        /// </summary>
        private AppDbContext _context;

        /// <summary>
        /// Serves GetNodes and Discover; SaveEndpoint uses only its static NormalizeBaseUrl.
        /// </summary>
        private NmosNodeDirectory _directory;

        /// <summary>
        /// Every control call is made inside Run, so its failures reach clients as status codes
        /// instead of unhandled exceptions.
        /// </summary>
        private NmosControlService _control;

        /// <summary>
        /// Only Run writes to this logger, and only in the 502 case.
        /// </summary>
        private ILogger<NmosController> _logger;

        public NmosController(AppDbContext context, NmosNodeDirectory directory, NmosControlService control, ILogger<NmosController> logger)
        {
            _context = context;
            _directory = directory;
            _control = control;
            _logger = logger;
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet]
        public async Task<ActionResult<List<NmosNodeDto>>> GetNodes(CancellationToken cancellationToken)
        {
            // Not wrapped in Run, so a failure in the directory is not mapped to 404, 502 or 504
            // here.
            List<NmosNodeDto> nodes = await _directory.GetNodesAsync(cancellationToken);
            return (ActionResult<List<NmosNodeDto>>)nodes;
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpPost]
        public async Task<ActionResult<List<NmosNodeDto>>> Discover(CancellationToken cancellationToken)
        {
            // A POST under the Read policy; like GetNodes, its exceptions are not mapped to status
            // codes.
            List<NmosNodeDto> nodes = await _directory.DiscoverAsync(cancellationToken);
            return (ActionResult<List<NmosNodeDto>>)nodes;
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet]
        public Task<ActionResult<NmosNodeDetailDto>> GetNodeDetail([FromQuery] string nodeBaseUrl, CancellationToken cancellationToken)
        {
            // The URL is passed on as given, without the normalization SaveEndpoint applies; a
            // node the service does not know gives 404 through Run.
            return Run(() => _control.GetNodeDetailAsync(nodeBaseUrl, cancellationToken));
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet]
        public Task<ActionResult<NmosRoutingSnapshotDto>> GetRoutingSnapshot(CancellationToken cancellationToken)
        {
            // Needs no node argument.
            return Run(() => _control.GetRoutingSnapshotAsync(cancellationToken));
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet]
        public Task<ActionResult<string>> GetResourceJson([FromQuery] string nodeBaseUrl, [FromQuery] NmosResourceKind kind, [FromQuery] string id, CancellationToken cancellationToken)
        {
            // The kind query value is bound to the enum, and with [ApiController] a value that
            // fails to bind gives 400 before this action runs.
            return Run(() => _control.GetResourceJsonAsync(nodeBaseUrl, kind, id, cancellationToken));
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet]
        public Task<ActionResult<NmosConnectionStateDto>> GetConnectionState([FromQuery] string nodeBaseUrl, [FromQuery] NmosConnectionKind kind, [FromQuery] string id, CancellationToken cancellationToken)
        {
            // Same query shape as GetResourceJson, but with the connection enum.
            return Run(() => _control.GetConnectionStateAsync(nodeBaseUrl, kind, id, cancellationToken));
        }

        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost]
        public Task<ActionResult<NmosOperationResultDto>> Connect([FromBody] NmosConnectRequestDto request, CancellationToken cancellationToken)
        {
            // With [ApiController], a body that fails to bind gives 400 before the service is
            // called.
            return Run(() => _control.ConnectAsync(request, cancellationToken));
        }

        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost]
        public Task<ActionResult<NmosOperationResultDto>> Disconnect([FromBody] NmosDisconnectRequestDto request, CancellationToken cancellationToken)
        {
            return Run(() => _control.DisconnectAsync(request, cancellationToken));
        }

        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost]
        public Task<ActionResult<NmosOperationResultDto>> SetSenderEnabled([FromBody] NmosSenderEnableRequestDto request, CancellationToken cancellationToken)
        {
            // Goes through Run, so the same 404, 502 and 504 mapping holds as for Connect and
            // Disconnect.
            return Run(() => _control.SetSenderEnabledAsync(request, cancellationToken));
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet]
        public Task<ActionResult<NmosChannelMapDto>> GetChannelMap([FromQuery] string nodeBaseUrl, CancellationToken cancellationToken)
        {
            return Run(() => _control.GetChannelMapAsync(nodeBaseUrl, cancellationToken));
        }

        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost]
        public Task<ActionResult<NmosOperationResultDto>> SetChannelMap([FromBody] NmosChannelMapRequestDto request, CancellationToken cancellationToken)
        {
            // Writes the map that GetChannelMap reads, for the node named in the request.
            return Run(() => _control.SetChannelMapAsync(request, cancellationToken));
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet]
        public Task<ActionResult<NmosEventStatesDto>> GetEventStates([FromQuery] string nodeBaseUrl, CancellationToken cancellationToken)
        {
            return Run(() => _control.GetEventStatesAsync(nodeBaseUrl, cancellationToken));
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet]
        public async Task<ActionResult<List<NmosEndpointDto>>> GetEndpoints(CancellationToken cancellationToken)
        {
            // Read-only listing, so change tracking is skipped. Results are sorted by Label.
            List<NmosEndpointModel> list = await _context.NmosEndpoint.AsNoTracking().OrderBy<NmosEndpointModel, string>((NmosEndpointModel e) => e.Label).ToListAsync(cancellationToken);
            // Each row goes through ToDto, so the list never carries a token.
            return (ActionResult<List<NmosEndpointDto>>)list.Select(ToDto).ToList();
        }

        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost]
        public async Task<ActionResult<NmosEndpointDto>> SaveEndpoint([FromBody] NmosEndpointUpsertDto dto, CancellationToken cancellationToken)
        {
            // Both fields are checked before Trim() is called on Label, so the Trim() calls below
            // never see a null.
            if (string.IsNullOrWhiteSpace(dto.Label) || string.IsNullOrWhiteSpace(dto.BaseUrl))
            {
                // A label of only spaces is rejected here rather than stored as an empty string
                // after Trim.
                return (ActionResult<NmosEndpointDto>)BadRequest("Label and URL are required.");
            }
            // The URL is normalized before validation, so the stored value and the checked value
            // are the same string.
            string baseUrl = NmosNodeDirectory.NormalizeBaseUrl(dto.BaseUrl);
            // Only absolute http or https URLs are accepted. Any other scheme, or a relative
            // string, gives 400.
            if (!Uri.TryCreate(baseUrl, UriKind.Absolute, out Uri uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
            {
                return (ActionResult<NmosEndpointDto>)BadRequest("URL must be http(s)://host:port.");
            }
            NmosEndpointModel endpoint;
            // With an Id, an existing row is updated and a missing row gives 404. Without an Id, a
            // new row is inserted.
            if (dto.Id.HasValue)
            {
                // FindAsync returns a tracked entity, so the property changes below are written by
                // the single SaveChangesAsync call further down without an explicit Update.
                endpoint = await _context.NmosEndpoint.FindAsync(new object[1] { dto.Id.GetValueOrDefault() }, cancellationToken);
                if (endpoint == null)
                {
                    return (ActionResult<NmosEndpointDto>)NotFound();
                }
                endpoint.Label = dto.Label.Trim();
                endpoint.BaseUrl = baseUrl;
                // Kind is copied as sent in both branches; it is not checked here.
                endpoint.Kind = dto.Kind;
            }
            else
            {
                // Added to the context but not saved yet, so the token step below can still change
                // it before the one save.
                NmosEndpointModel newEndpoint = new NmosEndpointModel
                {
                    Id = null,
                    Label = dto.Label.Trim(),
                    BaseUrl = baseUrl,
                    Kind = dto.Kind
                };
                endpoint = newEndpoint;
                _context.NmosEndpoint.Add(endpoint);
            }
            // A null token leaves the stored token unchanged. A blank token clears it. Any other
            // value is trimmed and stored.
            if (dto.BearerToken != null)
            {
                // For example, "  abc  " is stored as "abc", and "   " stores null, which ToDto
                // then reports as no token.
                endpoint.BearerToken = (string.IsNullOrWhiteSpace(dto.BearerToken) ? null : dto.BearerToken.Trim());
            }
            // One save covers the insert or update and the token change together.
            await _context.SaveChangesAsync(cancellationToken);
            return (ActionResult<NmosEndpointDto>)ToDto(endpoint);
        }

        [Authorize(Policy = "AtherInstances_Write")]
        [HttpDelete("{id:long}")]
        public async Task<IActionResult> DeleteEndpoint(long id, CancellationToken cancellationToken)
        {
            // Deleting a missing id returns 404, not 204.
            NmosEndpointModel entity = await _context.NmosEndpoint.FindAsync(new object[1] { id }, cancellationToken);
            if (entity == null)
            {
                return NotFound();
            }
            // Remove only marks the row; the delete reaches the database on the save below.
            _context.NmosEndpoint.Remove(entity);
            await _context.SaveChangesAsync(cancellationToken);
            return NoContent();
        }

        /// <summary>
        /// The bearer token is never returned; clients only see whether one is set.
        /// </summary>
        private static NmosEndpointDto ToDto(NmosEndpointModel e)
        {
            // HasBearerToken is false for both a null and an empty stored token.
            return new NmosEndpointDto
            {
                Id = e.Id,
                Label = e.Label,
                BaseUrl = e.BaseUrl,
                Kind = e.Kind,
                HasBearerToken = !string.IsNullOrEmpty(e.BearerToken)
            };
        }

        /// <summary>
        /// Maps NMOS failures to HTTP statuses: unknown node gives 404, upstream HTTP, JSON or
        /// state errors give 502, and a timeout gives 504.
        /// </summary>
        private async Task<ActionResult<T>> Run<T>(Func<Task<T>> action)
        {
            T result;
            // The action is awaited inside the try, so exceptions raised while the task runs are
            // caught here, not only ones thrown before the task starts.
            try
            {
                result = await action();
                // The implicit conversion from T to ActionResult<T> gives a 200 carrying the
                // value.
                return result;
            }
            catch (NmosUnknownNodeException ex)
            {
                // The exception message becomes the 404 body.
                return NotFound(ex.Message);
            }
            catch (Exception ex2) when (ex2 is NmosHttpException || ex2 is HttpRequestException || ex2 is InvalidOperationException || ex2 is System.Text.Json.JsonException)
            {
                // Logged as a warning before the 502 is built, with the message as a structured
                // value.
                _logger.LogWarning("NMOS request failed: {Message}", new object[1] { ex2.Message });
                // Only transport failures get the "Node unreachable" prefix. Other matched
                // exceptions pass their message through unchanged as the 502 body.
                return (ActionResult<T>)StatusCode(502, ((ex2 is HttpRequestException) ? ("Node unreachable: " + ex2.Message) : ex2.Message));
            }
            catch (TaskCanceledException) when (!base.HttpContext.RequestAborted.IsCancellationRequested)
            {
                // TaskCanceledException matches none of the 502 types, so it reaches this catch.
                // When the client itself aborted the request, the filter is false and the
                // exception propagates; otherwise the cancellation is treated as the node timing
                // out.
                return (ActionResult<T>)StatusCode(504, "The NMOS node did not respond in time.");
            }
        }
    }
}
