/*
 * Exposes admin endpoints that read and change the TURN server settings, restart the server,
 * replace its shared secret, choose per instance whether it relays through that server, and list
 * live relay sessions. The settings, restart and secret endpoints save to the database first. They
 * then call ApplyAndPushAsync, so the host applies the settings and every instance receives them.
 * PutCoreUse instead pushes only to the one instance it changed. Each write endpoint ends with
 * OverviewAsync, which re-reads the database and the host status to return a fresh snapshot.
 * Settings are kept as a single row, and the first TurnServerSettings row is the one read and
 * written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Services;
using ValbeLia.Services.Turn;

namespace ValbeLia.WebServer.Controllers;

/// <summary>
/// Runs Ather's own TURN server and decides which cores use it.
/// </summary>
[ApiController]
[Route("api/[controller]/[Action]")]
public sealed class TurnServerController : ControllerBase
{
    private readonly AppDbContext context;
    private readonly TurnServerHost host;
    private readonly TurnPushService push;
    private readonly AtherInstanceManager instances;
    private readonly SystemEventMonitor events;
    private readonly ILogger<TurnServerController> logger;

    public TurnServerController(AppDbContext context, TurnServerHost host, TurnPushService push,
        AtherInstanceManager instances, SystemEventMonitor events, ILogger<TurnServerController> logger)
    {
        this.context = context;
        this.host = host;
        this.push = push;
        this.instances = instances;
        this.events = events;
        this.logger = logger;
    }

    [Authorize(Policy = "SystemSettings_Read")]
    [HttpGet]
    public async Task<ActionResult<TurnServerOverviewDto>> GetOverview(CancellationToken cancellationToken)
    {
        return await OverviewAsync(cancellationToken);
    }

    [Authorize(Policy = "SystemSettings_Write")]
    [HttpPut]
    public async Task<ActionResult<TurnServerOverviewDto>> PutSettings(TurnServerSettingsDto update,
        CancellationToken cancellationToken)
    {
        // wasEnabled is captured before any edit so a flip of Enabled can be recorded below. A
        // missing row counts as disabled.
        var settings = await this.context.TurnServerSettings.FirstOrDefaultAsync(cancellationToken);
        var wasEnabled = settings?.Enabled ?? false;
        if (settings is null)
        {
            // A row is created only when none exists, and the request's values then overwrite it.
            settings = new TurnServerSettingsModel();
            this.context.TurnServerSettings.Add(settings);
        }

        settings.Enabled = update.Enabled;
        settings.ListenPort = update.ListenPort;
        settings.TlsPort = update.TlsPort;
        settings.RelayPortMin = update.RelayPortMin;
        settings.RelayPortMax = update.RelayPortMax;
        // Blank turns empty or whitespace into null, while Realm is instead stored as a trimmed
        // string that may be empty.
        settings.ListeningAddress = Blank(update.ListeningAddress);
        settings.ExternalAddress = Blank(update.ExternalAddress);
        settings.Realm = (update.Realm ?? "").Trim();
        settings.AllowPrivatePeers = update.AllowPrivatePeers;
        settings.MaxBandwidthKbps = update.MaxBandwidthKbps;

        // Validation runs before SaveChangesAsync, so a 400 here leaves nothing saved by this
        // request.
        var problem = TurnServerConfig.Validate(settings);
        if (problem is not null) return BadRequest(problem);

        // A secret is generated only when the server is enabled and has none yet. An existing
        // secret is kept, and disabling never clears it.
        if (settings.Enabled && string.IsNullOrEmpty(settings.AuthSecret))
        {
            settings.AuthSecret = TurnServerHost.NewSecret();
            settings.AuthSecretCreatedUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        await this.context.SaveChangesAsync(cancellationToken);
        // An admin event is recorded only when Enabled changes, for example false to true gives
        // "TURN server turned on". Other edits are only logged.
        if (wasEnabled != settings.Enabled)
            await this.events.RecordAdminEvent(SystemEventSeverity.Info, SystemEventCategory.Configuration,
                settings.Enabled ? "TURN server turned on" : "TURN server turned off",
                "Changed by " + (this.User.Identity?.Name ?? "unknown") + ".", cancellationToken);
        this.logger.LogInformation("TURN server settings saved by {User}", this.User.Identity?.Name ?? "unknown");

        // The settings are saved before the host applies them and they are pushed out. The
        // overview is then built afterwards, so its status reflects the applied state.
        await ApplyAndPushAsync(cancellationToken);
        return await OverviewAsync(cancellationToken);
    }

    [Authorize(Policy = "SystemSettings_Write")]
    [HttpPost]
    public async Task<ActionResult<TurnServerOverviewDto>> Restart(CancellationToken cancellationToken)
    {
        await ApplyAndPushAsync(cancellationToken);
        return await OverviewAsync(cancellationToken);
    }

    [Authorize(Policy = "SystemSettings_Write")]
    [HttpPost]
    public async Task<ActionResult<TurnServerOverviewDto>> RotateSecret(CancellationToken cancellationToken)
    {
        var settings = await this.context.TurnServerSettings.FirstOrDefaultAsync(cancellationToken);
        // Rotation needs an existing settings row and never creates one.
        if (settings is null) return BadRequest("Save the TURN server settings first.");

        // The secret is replaced even while the server is disabled, and the new creation time lets
        // the overview show its age.
        settings.AuthSecret = TurnServerHost.NewSecret();
        settings.AuthSecretCreatedUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        await this.context.SaveChangesAsync(cancellationToken);
        await this.events.RecordAdminEvent(SystemEventSeverity.Info, SystemEventCategory.Configuration,
            "TURN server secret replaced",
            "Changed by " + (this.User.Identity?.Name ?? "unknown") + ". Relayed connections log in again.", cancellationToken);

        await ApplyAndPushAsync(cancellationToken);
        return await OverviewAsync(cancellationToken);
    }

    /// <summary>Decides whether one instance uses the server, and pushes the change to it.</summary>
    [Authorize(Policy = "SystemSettings_Write")]
    [HttpPut]
    public async Task<ActionResult<TurnServerOverviewDto>> PutCoreUse(CoreTurnUseDto update,
        CancellationToken cancellationToken)
    {
        var instance = await this.context.AtherInstance.FirstOrDefaultAsync(i => i.Id == update.InstanceId, cancellationToken);
        // A 404 is returned when no instance has the given id, and nothing is changed.
        if (instance is null) return NotFound();
        instance.UseAdminTurn = update.UseAdminTurn;
        await this.context.SaveChangesAsync(cancellationToken);

        // The push goes only to this instance, and only when GetClient returns a client for it.
        // Otherwise the saved flag is the only change, and the host is not re-applied.
        var client = this.instances.GetClient(update.InstanceId);
        if (client is not null) await this.push.PushToInstanceAsync(client, update.InstanceId, cancellationToken);

        return await OverviewAsync(cancellationToken);
    }

    /// <summary>Who is relaying through the server right now.</summary>
    [Authorize(Policy = "SystemSettings_Read")]
    [HttpGet]
    public async Task<ActionResult<List<TurnAllocationDto>>> GetAllocations(CancellationToken cancellationToken)
    {
        var cli = this.host.Cli;
        // An empty list, not an error, is returned when there is no CLI handle or the server is
        // not in the Running state.
        if (cli is null || this.host.Status().State != TurnServerState.Running) return new List<TurnAllocationDto>();

        try
        {
            var allocations = await TurnCliClient.SessionsAsync(cli, cancellationToken);
            return allocations.ToList();
        }
        catch (Exception e) when (e is SocketException or IOException or OperationCanceledException)
        {
            this.logger.LogDebug(e, "Could not read the TURN server's sessions");
            return StatusCode(503, "The TURN server didn't answer.");
        }
    }

    private async Task ApplyAndPushAsync(CancellationToken cancellationToken)
    {
        // The order is fixed: the host applies first, then Forget runs, then every instance is
        // pushed to, so pushes follow the host's new state.
        await this.host.ApplyAsync(cancellationToken);
        this.push.Forget();
        await this.push.PushToAllAsync(cancellationToken);
    }

    private async Task<TurnServerOverviewDto> OverviewAsync(CancellationToken cancellationToken)
    {
        // A missing row falls back to a new default model, so the overview can still be built
        // before anything is saved.
        var settings = await this.context.TurnServerSettings.AsNoTracking().FirstOrDefaultAsync(cancellationToken)
                       ?? new TurnServerSettingsModel();
        // The Url of the first admin identity is passed with the settings to AdvertisedHost to
        // choose the host name instances are given.
        var loginHost = await this.context.AdminIdentity.AsNoTracking().Select(a => a.Url).FirstOrDefaultAsync(cancellationToken);

        var status = this.host.Status();
        var advertised = TurnPushService.AdvertisedHost(settings, loginHost);

        var instances = await this.context.AtherInstance.AsNoTracking()
            .Select(i => new { i.Id, i.Name, i.UseAdminTurn })
            .ToListAsync(cancellationToken);

        // Urls is empty when no advertised host can be chosen, and TlsActive from the live status
        // is passed to TurnServerConfig.Urls. Cores skips instances without an Id and sorts the
        // rest by name, ignoring case.
        return new TurnServerOverviewDto
        {
            Settings = new TurnServerSettingsDto
            {
                Enabled = settings.Enabled,
                ListenPort = settings.ListenPort,
                TlsPort = settings.TlsPort,
                RelayPortMin = settings.RelayPortMin,
                RelayPortMax = settings.RelayPortMax,
                ListeningAddress = settings.ListeningAddress,
                ExternalAddress = settings.ExternalAddress,
                Realm = settings.Realm,
                AllowPrivatePeers = settings.AllowPrivatePeers,
                MaxBandwidthKbps = settings.MaxBandwidthKbps,
            },
            Installed = TurnServerHost.Locate() is not null,
            SecretConfigured = !string.IsNullOrEmpty(settings.AuthSecret),
            SecretCreatedUnixMs = settings.AuthSecretCreatedUnixMs,
            Status = status,
            AdvertisedHost = advertised,
            Urls = advertised is null
                ? new List<string>()
                : TurnServerConfig.Urls(advertised, settings, status.TlsActive).ToList(),
            Cores = instances
                .Where(c => c.Id.HasValue)
                .Select(c => this.push.StatusOf(c.Id!.Value, c.Name, c.UseAdminTurn))
                .OrderBy(c => c.Name, StringComparer.OrdinalIgnoreCase)
                .ToList(),
        };
    }

    private static string? Blank(string? value) => string.IsNullOrWhiteSpace(value) ? null : value.Trim();
}
