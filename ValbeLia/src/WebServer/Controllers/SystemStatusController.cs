using ValbeLia.Models;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Reflection;

namespace ValbeLia.WebServer.Controllers
{
    // GET /api/SystemStatus/GetStatus — runtime license state;
    // GET /api/SystemStatus/GetHostEnvironment — what platform the server runs on;
    // GET /api/SystemStatus/GetApplicationVersion — the running build's version; the
    // endpoint is anonymous.
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class SystemStatusController : ControllerBase
    {
        private readonly SystemStatusModel _systemStatusModel;
        private readonly HostEnvironment _hostEnvironment;

        public SystemStatusController(SystemStatusModel systemStatusModel, HostEnvironment hostEnvironment)
        {
            _systemStatusModel = systemStatusModel;
            _hostEnvironment = hostEnvironment;
        }

        /// <summary>
        /// Runtime license state, returned as the shared model itself.
        /// </summary>
        [Authorize(Policy = "SystemSettings_Read")]
        [HttpGet]
        public SystemStatusModel GetStatus()
        {
            // Returns the shared instance unchanged, so the response shows its state at the moment
            // it is serialized.
            return _systemStatusModel;
        }

        /// <summary>
        /// What platform the server runs on.
        /// </summary>
        [Authorize]
        [HttpGet]
        public HostEnvironment GetHostEnvironment()
        {
            // The platform description is returned as is, to any authenticated caller without a
            // specific policy.
            return _hostEnvironment;
        }

        /// <summary>
        /// The running build's version string, taken from the assembly's informational
        /// version with everything after "+" cut off; falls back to the assembly version.
        /// </summary>
        [AllowAnonymous]
        [HttpGet]
        public ApplicationVersionDto GetApplicationVersion()
        {
            var assembly = typeof(SystemStatusController).Assembly;
            var informational = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
            // Text after "+" is build metadata, so "1.4.2+abc" becomes "1.4.2".
            var version = !string.IsNullOrEmpty(informational)
                ? informational.Split('+')[0]
                : assembly.GetName().Version?.ToString() ?? "0.0.0.0";

            return new ApplicationVersionDto { Version = version };
        }
    }
}
