/*
 * Serves two GET endpoints under the read policy that have the injected topology service build a
 * network topology for an optional configuration id, with an optional refresh. Topology returns
 * the result as is, while Report hands it to a report builder with the current admin version and
 * the request port. A null result becomes a 404 in both.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ValbeLia.Services;
using ValbeLia.Versioning;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers
{
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class NetworkController : ControllerBase
    {
        private NetworkTopologyService _topology;

        public NetworkController(NetworkTopologyService topology)
        {
            _topology = topology;
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Read")]
        [HttpGet]
        public async Task<ActionResult<NetworkTopologyDto>> Topology([FromQuery] long? configId, [FromQuery] bool refresh, CancellationToken cancellationToken)
        {
            NetworkTopologyDto topology;
            var built = await _topology.BuildAsync(configId, refresh, cancellationToken);
            topology = built;
            // Both branches are cast to ActionResult so the conditional has one type; NotFound and
            // the DTO each convert to it only implicitly.
            return topology == null ? (ActionResult<NetworkTopologyDto>)NotFound("This configuration doesn't exist.") : (ActionResult<NetworkTopologyDto>)topology;
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Read")]
        [HttpGet]
        public async Task<ActionResult<NetworkReportDto>> Report([FromQuery] long? configId, [FromQuery] bool refresh, CancellationToken cancellationToken)
        {
            var built = await _topology.BuildAsync(configId, refresh, cancellationToken);
            if (built == null)
            {
                return NotFound("This configuration doesn't exist.");
            }

            NetworkTopologyDto network = built;
            string version = AdminVersion.Current.ToString();
            // Without a port in the Host header, the scheme default is used: an HTTPS request to a
            // bare host gives 443.
            int? port = Request.Host.Port
                        ?? (Request.IsHttps ? 443 : 80);
            return NetworkReportBuilder.Build(network, version, port);
        }

    }
}
