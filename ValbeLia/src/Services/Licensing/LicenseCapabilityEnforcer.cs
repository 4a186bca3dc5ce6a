using Microsoft.EntityFrameworkCore;

using ValbeLia.Models;
using ValbeLia.WebServer.Services;

namespace ValbeLia.Services.Licensing;

/// <summary>
/// A license never switches anything off. Records that an older release disabled under a
/// license are re-enabled here, and the restored configurations are pushed to the core.
/// </summary>
public sealed class LicenseCapabilityEnforcer
{
    private readonly AppDbContext _context;
    private readonly WebsocketsService _websockets;
    private readonly ILogger<LicenseCapabilityEnforcer> _logger;

    public LicenseCapabilityEnforcer(AppDbContext context, WebsocketsService websockets, ILogger<LicenseCapabilityEnforcer> logger)
    {
        _context = context;
        _websockets = websockets;
        _logger = logger;
    }

    // ------------------------------------------------------------------ OnSave

    /// <summary>
    /// The flags to store on save: a record a license had switched off comes back on, and
    /// the license flag is always cleared.
    /// </summary>
    public static (bool Enabled, bool DisabledByLicense) OnSave(bool requestedEnabled, bool wasDisabledByLicense) =>
        (requestedEnabled || wasDisabledByLicense, false);

    // --------------------------------------------------------------- restoring

    /// <summary>
    /// Re-enable, on every assigned instance, what a license had switched off. A failure
    /// on one instance is logged and does not stop the others.
    /// </summary>
    public async Task ReleaseAllAsync(IEnumerable<AssignedLicenseModel> assigned, CancellationToken ct)
    {
        // Assignments not bound to an instance are skipped, as there is nothing on them to
        // re-enable.
        foreach (var assignment in assigned.Where(a => a.AtherInstanceModelId.HasValue))
        {
            try
            {
                await ReleaseAsync(assignment.AtherInstanceModelId!.Value, ct);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                this._logger.LogWarning(ex, "Could not re-enable the items the license had disabled on AtherInstance {Id}.", assignment.AtherInstanceModelId);
            }
        }
    }

    /// <summary>
    /// Re-enable, on one AtherInstance, every record a license had switched off, clear the
    /// license flag, save, and push each affected active configuration to the core.
    /// Returns the number of records changed.
    /// </summary>
    public async Task<int> ReleaseAsync(long instanceId, CancellationToken ct)
    {
        // Only junctions that have an Id are read, so the ids below are never null; with none, the
        // instance has nothing to re-enable and nothing is saved or pushed.
        var junctions = await this._context.AtherInstanceAudioNetworkConfiguration
            .Where(j => j.AtherInstanceModelId == instanceId && j.Id != null)
            .Select(j => j.Id!.Value)
            .ToListAsync(ct);

        if (junctions.Count == 0)
        {
            return 0;
        }

        // The junctions whose records changed: their configurations must be reloaded on the core.
        var touched = new HashSet<long>();
        // Counts records across all three tables; zero means nothing was flagged, so no save and
        // no push happen.
        var changes = 0;

        // Only records still flagged DisabledByLicense are loaded, so a record the operator
        // switched off stays off.
        var sip = await this._context.SipAccount
            .Where(s => junctions.Contains(s.AtherInstanceAudioNetworkConfigurationModelId) && s.DisabledByLicense)
            .ToListAsync(ct);
        foreach (var item in sip)
        {
            item.Enabled = true;
            item.DisabledByLicense = false;
            // The set keeps each junction once, however many of its records changed, so each
            // configuration is loaded on the core at most once.
            touched.Add(item.AtherInstanceAudioNetworkConfigurationModelId);
            changes++;
        }

        var streams = await this._context.PacketForwardingStream
            .Where(s => junctions.Contains(s.AtherInstanceAudioNetworkConfigurationModelId) && s.DisabledByLicense)
            .ToListAsync(ct);
        foreach (var stream in streams)
        {
            stream.Enabled = true;
            stream.DisabledByLicense = false;
            touched.Add(stream.AtherInstanceAudioNetworkConfigurationModelId);
            changes++;
        }

        var panels = await this._context.PanelConfiguration
            .Where(p => junctions.Contains(p.AtherInstanceAudioNetworkConfigurationModelId) && p.DisabledByLicense)
            .ToListAsync(ct);
        foreach (var panel in panels)
        {
            panel.Enabled = true;
            panel.DisabledByLicense = false;
            touched.Add(panel.AtherInstanceAudioNetworkConfigurationModelId);
            changes++;
        }

        if (changes == 0)
        {
            return 0;
        }

        // Saved before the push, so the core loads the records with Enabled already true.
        await this._context.SaveChangesAsync(ct);

        this._logger.LogInformation(
            "Re-enabled {Changes} record(s) on AtherInstance {Id} that an older license had disabled; "
            + "SIP, control panels and packet forwarding are no longer switched off by the license.",
            changes, instanceId);

        // Send the restored network to the core directly, the way saving any configuration does.
        foreach (var junction in touched)
        {
            // A junction with no matching row gives the default id, which is then checked like any
            // other.
            var configurationId = await this._context.AtherInstanceAudioNetworkConfiguration
                .Where(j => j.Id == junction)
                .Select(j => j.AudioNetworkConfigurationModelId)
                .FirstOrDefaultAsync(ct);

            // Only the active configuration is pushed; an inactive one keeps the restored flags in
            // the database and is sent when it next becomes active.
            if (await LicenseProfileService.IsActiveConfigurationAsync(this._context, configurationId, ct))
            {
                var outcome = await AudioEngineGrpcClient.LoadConfiguration(this._context, junction, this._websockets);
                // A rejected load is only logged: the database change is already saved and the
                // count is still returned.
                if (outcome is not LoadConfigurationOutcome.Success)
                {
                    this._logger.LogWarning(
                        "Pushed the re-enabled configuration {Junction} to AtherInstance {Id}, but the core answered {Outcome}.",
                        junction, instanceId, outcome);
                }
            }
        }

        return changes;
    }
}
