/*
 * Serves HTTP endpoints for the SystemConfiguration table, the IP-family network settings and the
 * list of hidden features. Network-setting endpoints pass this controller's AppDbContext into
 * NetworkSettingsService. Hidden-feature writes parse the old and new lists with FeatureVisibility
 * and ask FeatureUsageService which newly hidden features still hold data; any such feature gives
 * a 409 with the blocking names. Configuration rows take their IPv6 fields from
 * NetworkPolicy.Current on create and from the stored row on update, not from the request. Reads
 * need sign-in or the SystemSettings_Read policy, and writes need SystemSettings_Write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Models;
using ValbeLia.Services;
using ValbeLia.Services.Networking;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers
{
    /// <summary>
    /// The route puts the action name in the path, so GetNetworkInterfaces is reached at
    /// api/SystemConfiguration/GetNetworkInterfaces.
    /// </summary>
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class SystemConfigurationController : ControllerBase
    {
        /// <summary>
        /// Passed into each NetworkSettingsService call, so those calls use this controller's
        /// context instance.
        /// </summary>
        private readonly AppDbContext              _context;
        private readonly ILogger<SystemConfigurationController>    _logger;
        private readonly NetworkSettingsService    _networkSettings;

        public SystemConfigurationController(AppDbContext context, ILogger<SystemConfigurationController> logger, NetworkSettingsService networkSettings)
        {
            _context = context;
            _logger = logger;
            _networkSettings = networkSettings;
        }

        /// <summary>The current IP-family settings.</summary>
        [Authorize]
        [HttpGet]
        public async Task<ActionResult<NetworkSettingsDto>> GetNetworkSettings(CancellationToken cancellationToken)
        {
            return await _networkSettings.GetAsync(_context, cancellationToken);
        }

        /// <summary>Persist the add-family switch and preference.</summary>
        [Authorize(Policy = "SystemSettings_Write")]
        [HttpPut]
        [ProducesResponseType(typeof(NetworkSettingsConflictDto), 409)]
        public async Task<ActionResult<NetworkSettingsDto>> PutNetworkSettings(NetworkSettingsUpdateDto update, CancellationToken cancellationToken)
        {
            // Rejects numbers that bind to the enum type but name no declared member, such as 99,
            // before anything is saved.
            if (!Enum.IsDefined(update.AddressFamilyPreference))
            {
                return BadRequest("Unknown address family preference.");
            }

            // A non-null conflict takes precedence and becomes a 409 with its DTO body; otherwise
            // the saved settings return as 200.
            var (saved, conflict) = await _networkSettings.SaveAsync(_context, update, User.Identity?.Name, cancellationToken);
            return conflict != null ? Conflict(conflict) : saved;
        }

        /// <summary>Push the network settings to all and return the current settings.</summary>
        [Authorize(Policy = "SystemSettings_Write")]
        [HttpPost]
        public async Task<ActionResult<NetworkSettingsDto>> PushNetworkSettings(CancellationToken cancellationToken)
        {
            // The push is awaited before the read, so the returned settings are read after it
            // completes; an exception from the push propagates and nothing is returned.
            await _networkSettings.PushToAllAsync(cancellationToken);
            return await _networkSettings.GetAsync(_context, cancellationToken);
        }

        /// <summary>Where IPv6 is in use in the configuration.</summary>
        [Authorize(Policy = "SystemSettings_Read")]
        [HttpGet]
        public async Task<ActionResult<List<Ipv6UsageDto>>> GetIpv6Usage(CancellationToken cancellationToken)
        {
            return await _networkSettings.FindIpv6UsageAsync(_context, cancellationToken);
        }

        // Addresses of the local Ethernet and Wi-Fi adapters. IPv6 addresses are
        // listed only when IPv6 is enabled; link-local v6 fe80:: is excluded.
        [Authorize(Policy = "SystemSettings_Read")]
        [HttpGet]
        public IEnumerable<string> GetNetworkInterfaces()
        {
            bool ipv6 = NetworkPolicy.Current.Ipv6Enabled;
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(ni => ni.NetworkInterfaceType is NetworkInterfaceType.Ethernet
                                                        or NetworkInterfaceType.Wireless80211)
                .SelectMany(ni => ni.GetIPProperties().UnicastAddresses,
                            (ni, ip) => new { ni, ip })
                .Where(a => a.ip.Address.AddressFamily == AddressFamily.InterNetwork
                            || (ipv6 && a.ip.Address.AddressFamily == AddressFamily.InterNetworkV6
                                && !a.ip.Address.IsIPv6LinkLocal))
                .Select(a => a.ip.Address.ToString())
                .ToList();
        }

        /// <summary>
        /// Returns every row with no paging or cancellation token.
        /// </summary>
        [Authorize(Policy = "SystemSettings_Read")]
        [HttpGet]
        public async Task<ActionResult<IEnumerable<SystemConfiguration>>> GetItems()
        {
            return await _context.SystemConfiguration.ToListAsync();
        }

        [Authorize(Policy = "SystemSettings_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<SystemConfiguration>> GetItem(long id)
        {
            // FindAsync checks entities already tracked by the context before querying the
            // database.
            var systemConfigurationItem = await _context.SystemConfiguration.FindAsync(id);

            if (systemConfigurationItem == null)
            {
                return NotFound();
            }

            return systemConfigurationItem;
        }

        // Any signed-in user may read this.
        [Authorize]
        [HttpGet]
        public async Task<ActionResult<HiddenFeaturesDto>> GetHiddenFeatures()
        {
            // Treats the first row, without ordering, as the single configuration. With no row,
            // the default JSON list applies, so entra, ldap and partitions start hidden.
            SystemConfiguration? configuration = await _context.SystemConfiguration.AsNoTracking().FirstOrDefaultAsync();

            return new HiddenFeaturesDto
            {
                HiddenFeatures = configuration?.HiddenFeatures ?? "[\"entra\",\"ldap\",\"partitions\"]",
            };
        }

        /// <summary>
        /// Returns whatever map FeatureUsageService.CountAsync builds from this context.
        /// </summary>
        [Authorize]
        [HttpGet]
        public async Task<ActionResult<Dictionary<string, int>>> GetFeatureUsage(CancellationToken ct)
        {
            return await FeatureUsageService.CountAsync(_context, ct);
        }

        [Authorize(Policy = "SystemSettings_Write")]
        [HttpPut]
        [ProducesResponseType(409)]
        public async Task<ActionResult<HiddenFeaturesDto>> PutHiddenFeatures(
            [FromBody] HiddenFeaturesUpdateDto dto, CancellationToken ct)
        {
            // Tracked, unlike the read above, because it may be changed and saved below. The same
            // default list is used so that before matches what GetHiddenFeatures reports.
            SystemConfiguration? configuration = await _context.SystemConfiguration.FirstOrDefaultAsync(ct);
            IReadOnlyList<string> before = FeatureVisibility.Parse(configuration?.HiddenFeatures
                ?? "[\"entra\",\"ldap\",\"partitions\"]");
            // A null list counts as empty, which unhides everything. Blank entries and duplicates
            // are dropped, so ["ldap"," ","ldap"] becomes ["ldap"].
            List<string> after = (dto.Hidden ?? new List<string>()).Where(f => !string.IsNullOrWhiteSpace(f)).Distinct().ToList();

            // Refuse to hide anything that still holds data; the admin sees exactly which features block it.
            List<string> blocked = await FeatureUsageService.BlockedAsync(_context, after.Except(before), ct);

            // Only features not hidden before are checked. With before [entra, ldap, partitions]
            // and after [ldap, x], only x is checked, and unhiding entra and partitions is never
            // blocked.
            if (blocked.Count > 0)
            {
                return Conflict(new HiddenFeaturesConflictDto
                {
                    Message = "These features are in use and can't be hidden until their items are removed: " + string.Join(", ", blocked) + ".",
                    Features = blocked,
                });
            }

            // With no row yet, one is created. The null Id leaves the key unset in the entity and
            // UseLdap starts false.
            if (configuration == null)
            {
                configuration = new SystemConfiguration { Id = null, UseLdap = false };
                _context.SystemConfiguration.Add(configuration);
            }

            // Stores the filtered list, and the response echoes the stored string.
            configuration.HiddenFeatures = FeatureVisibility.Serialize(after);
            await _context.SaveChangesAsync(ct);

            return new HiddenFeaturesDto { HiddenFeatures = configuration.HiddenFeatures };
        }

        [Authorize(Policy = "SystemSettings_Write")]
        [HttpPost]
        public async Task<ActionResult<SystemConfiguration>> PostItem(SystemConfiguration systemConfigurationItem)
        {
            _logger.LogInformation("Creating Ptp Configuration");
            // Overwrites whatever IPv6 values the body carried with the runtime policy.
            systemConfigurationItem.Ipv6Enabled = NetworkPolicy.Current.Ipv6Enabled;
            systemConfigurationItem.AddressFamilyPreference = NetworkPolicy.Current.Preference;
            _context.SystemConfiguration.Add(systemConfigurationItem);
            await _context.SaveChangesAsync();

            return CreatedAtAction("PostItem", new { id = systemConfigurationItem.Id }, systemConfigurationItem);
        }

        [Authorize(Policy = "SystemSettings_Write")]
        [HttpPut("{id:long}")]
        public async Task<IActionResult> PutItem(long id, SystemConfiguration systemConfigurationItem)
        {
            // The route id must match the body's Id, or nothing is read or written.
            if (id != systemConfigurationItem.Id)
            {
                return BadRequest();
            }

            // The IPv6 settings are not a form field: keep the stored values instead of
            // trusting the request, the same as PostItem assigns from the runtime policy.
            var stored = await _context.SystemConfiguration.AsNoTracking()
                .Where(c => c.Id == id)
                .Select(c => new { c.Ipv6Enabled, c.AddressFamilyPreference, c.HiddenFeatures })
                .FirstOrDefaultAsync();
            // With no stored row, the request values are kept. The Modified update below then
            // matches no row, and EF raises DbUpdateConcurrencyException, which leads to NotFound.
            if (stored is not null)
            {
                systemConfigurationItem.Ipv6Enabled = stored.Ipv6Enabled;
                systemConfigurationItem.AddressFamilyPreference = stored.AddressFamilyPreference;

                // A feature in use can't be newly hidden.
                var removed = FeatureVisibility.Parse(systemConfigurationItem.HiddenFeatures)
                    .Except(FeatureVisibility.Parse(stored.HiddenFeatures));
                // Checks entries in the request's list that are missing from the stored list,
                // which are the features becoming hidden. Stored [ldap] and request [ldap, entra]
                // checks only entra. No cancellation token is passed here.
                var blocked = await FeatureUsageService.BlockedAsync(_context, removed);
                if (blocked.Count > 0)
                {
                    return Conflict(new HiddenFeaturesConflictDto
                    {
                        Message = "These features are in use and can't be hidden until their items are removed: " + string.Join(", ", blocked) + ".",
                        Features = blocked,
                    });
                }
            }

            // Marks every property modified, so the whole row is overwritten with the request
            // values. The AsNoTracking read above leaves no tracked instance with this key, so
            // attaching this one does not clash.
            _context.Entry(systemConfigurationItem).State = EntityState.Modified;

            try
            {
                await _context.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException)
            {
                // A missing row means it was deleted and gives 404; any other concurrency failure
                // is rethrown.
                if (!SystemConfigurationItemExists(id))
                {
                    return NotFound();
                }

                throw;
            }

            return NoContent();
        }

        /// <summary>
        /// Runs a synchronous query; it is used only from the concurrency catch above.
        /// </summary>
        private bool SystemConfigurationItemExists(long id)
        {
            return _context.SystemConfiguration.Any(e => e.Id == id);
        }
    }
}
