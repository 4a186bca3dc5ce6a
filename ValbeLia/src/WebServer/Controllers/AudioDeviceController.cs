/*
 * Passes live device lists from an instance straight through to HTTP callers without reading or
 * writing stored device records. Each action loads the instance row only for its gRPC address,
 * asks the manager whether the instance is operable, opens a channel and makes one call for either
 * output or input devices. Both actions allow anonymous access and answer 404 for an unknown id
 * and 409 for an inoperable instance.
 */
using System.Collections.Generic;
using Grpc.Core;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using ValbeLia.Models;
using ValbeLia.Protos;
using System.Threading.Tasks;

namespace ValbeLia.WebServer.Controllers
{
    [ApiController]
    [Route("/api/[controller]/[Action]")]
    public class AudioDeviceController : ControllerBase
    {
        private readonly AppDbContext _context;
        private readonly AtherInstanceManager _atherInstanceManager;

        public AudioDeviceController(AppDbContext context, ILogger<AudioDeviceController> logger, AtherInstanceManager atherInstanceManager)
        {
            _context = context;
            _atherInstanceManager = atherInstanceManager;
        }

        /// <summary>
        /// Both actions share the same id template, and the [Action] token in the class route is
        /// what tells their URLs apart.
        /// </summary>
        [AllowAnonymous]
        [HttpGet("{atherInstanceId:long}")]
        public async Task<ActionResult<List<OutputAudioDevice>>> GetOutputAudioDevices(long atherInstanceId)
        {
            var atherInstance = await _context.AtherInstance.FindAsync(atherInstanceId);
            if (atherInstance == null)
            {
                return NotFound("could not find instance");
            }

            // Same gate as the other actions: 409 with code core_disabled and the manager's
            // reason, or the fixed fallback text.
            if (!_atherInstanceManager.IsOperable(atherInstanceId))
            {
                var reason = _atherInstanceManager.GetAssessment(atherInstanceId)?.Reason ?? "This core is disabled due to a version mismatch with Admin.";
                return Conflict(new { code = "core_disabled", message = reason });
            }

            var grpcUri = atherInstance.GrpcUri;
            // The channel lives until the method returns, so it stays open until the awaited call
            // completes.
            using var channel = Utilities.CreateGrpcChannel(grpcUri);
            var client = new OutputDeviceAudioService.OutputDeviceAudioServiceClient(channel);

            var request = new Google.Protobuf.WellKnownTypes.Empty();
            // There is no try/catch here, so an RpcException from an unreachable instance leaves
            // the action instead of being mapped to a status code.
            var response = await client.GetOutputAudioDevicesAsync(request);

            // Copies the repeated protobuf field into a List, which becomes a 200 response through
            // the implicit ActionResult conversion.
            return new List<OutputAudioDevice>(response.Devices);
        }

        [AllowAnonymous]
        [HttpGet("{atherInstanceId:long}")]
        public async Task<ActionResult<List<InputAudioDevice>>> GetInputAudioDevices(long atherInstanceId)
        {
            var atherInstance = await _context.AtherInstance.FindAsync(atherInstanceId);
            if (atherInstance == null)
            {
                return NotFound("could not find instance");
            }

            if (!_atherInstanceManager.IsOperable(atherInstanceId))
            {
                var reason = _atherInstanceManager.GetAssessment(atherInstanceId)?.Reason ?? "This core is disabled due to a version mismatch with Admin.";
                return Conflict(new { code = "core_disabled", message = reason });
            }

            var grpcUri = atherInstance.GrpcUri;
            using var channel = Utilities.CreateGrpcChannel(grpcUri);
            var client = new InputDeviceAudioService.InputDeviceAudioServiceClient(channel);

            var request = new Google.Protobuf.WellKnownTypes.Empty();
            // Mirrors the output call through the input device client, with the same empty request
            // and the same error path.
            var response = await client.GetInputAudioDevicesAsync(request);

            return new List<InputAudioDevice>(response.Devices);
        }
    }
}
