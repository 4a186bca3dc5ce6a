/*
 * Serves a REST API over the SystemConfiguration table and also lists the host's IPv4 addresses.
 * Each route is the controller name followed by the action name. Reads need the
 * SystemSettings_Read policy and writes need SystemSettings_Write, but the hidden-features read
 * needs only a signed-in user. Every database action goes through the injected AppDbContext.
 */
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]/[Action]")]
public class SystemConfigurationController : ControllerBase
{
    private readonly AppDbContext _context;
    private readonly ILogger<SystemConfigurationController> _logger;

    public SystemConfigurationController(AppDbContext context, ILogger<SystemConfigurationController> logger)
    {
        _context = context;
        _logger = logger;
    }
    
    
    [Authorize(Policy = "SystemSettings_Read")]
    [HttpGet]
    public IEnumerable<string> GetNetworkInterfaces()
    {
        // Keeps only Ethernet and Wi-Fi adapters, whether up or down, and returns their IPv4
        // unicast addresses. An adapter with two IPv4 addresses adds two entries.
        return NetworkInterface.GetAllNetworkInterfaces()
            .Where(ni => ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                         ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
            .SelectMany(ni => ni.GetIPProperties().UnicastAddresses, (ni, ip) => new { ni, ip })
            .Where(a => a.ip.Address.AddressFamily == AddressFamily.InterNetwork)
            .Select(a => a.ip.Address.ToString())
            .ToList();
    }
    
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
        // FindAsync looks at entities the context already tracks before it queries the database.
        var systemConfigurationItem = await _context.SystemConfiguration.FindAsync(id);

        if (systemConfigurationItem == null)
        {
            return NotFound();
        }

        return systemConfigurationItem;
    }

    [Authorize]
    [HttpGet]
    public async Task<ActionResult<HiddenFeaturesDto>> GetHiddenFeatures()
    {
        // Reads whichever row comes first, since there is no ordering. An empty table gives null,
        // so HiddenFeatures comes back null.
        var systemConfigurationItem = await _context.SystemConfiguration
            .AsNoTracking()
            .FirstOrDefaultAsync();
        
        return new HiddenFeaturesDto
        {
            HiddenFeatures = systemConfigurationItem?.HiddenFeatures
        };
    }

    [Authorize(Policy = "SystemSettings_Write")]
    [HttpPost]
    public async Task<ActionResult<SystemConfiguration>> PostItem(SystemConfiguration systemConfigurationItem)
    {
        _logger.LogInformation("Creating Ptp Configuration");
        
        _context.SystemConfiguration.Add(systemConfigurationItem);
        await _context.SaveChangesAsync();
        
        return CreatedAtAction(nameof(PostItem),
            new { systemConfigurationItem.Id },
            systemConfigurationItem);
    }

    [Authorize(Policy = "SystemSettings_Write")]
    [HttpPut("{id:long}")]
    public async Task<IActionResult> PutItem(long id, SystemConfiguration systemConfigurationItem)
    {
        // A body whose Id differs from the route id is rejected with 400 before anything is saved.
        if (id != systemConfigurationItem.Id)
        {
            return BadRequest();
        }

        // Marking the entity Modified makes the save write every column, so fields left out of the
        // body overwrite stored values.
        _context.Entry(systemConfigurationItem).State = EntityState.Modified;

        try
        {
            await _context.SaveChangesAsync();
        }
        catch (DbUpdateConcurrencyException) when (!SystemConfigurationItemExists(id))
        {
            return NotFound();
        }

        return NoContent();
    }

    private bool SystemConfigurationItemExists(long id)
    {
        // Runs a synchronous query and only inside the exception filter above.
        return _context.SystemConfiguration.Any(e => e.Id == id);
    }
}

public class HiddenFeaturesDto
{
    public string? HiddenFeatures { get; set; }
}
