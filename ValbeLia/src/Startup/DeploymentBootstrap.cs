/*
 * Applies a deployment document in the background while the web host serves. On each pass it reads
 * the document and its secrets, loads a marker file of finished steps and their fingerprints, and
 * builds ordered chains of steps: admin user, onboarding, HTTPS, public URL, CA, admin gRPC
 * credential, configuration and cluster, autoscale, TURN, one chain per core, then activation. The
 * chains and marker go to DeploymentBootstrapRunner.RunAsync. Every step opens its own DI scope
 * and database context. Within a core's chain, the register step sets an instance id that the
 * later steps read, so the order within that chain matters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Logging;
using ValbeLia.Configuration;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Security;
using ValbeLia.Services;
using ValbeLia.Services.Autoscale;
using ValbeLia.Services.Licensing;
using ValbeLia.Services.Turn;
using ValbeLia.WebServer.Controllers;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Services;

namespace ValbeLia.Startup;
/// <summary>
/// What this container needs in order to be up when it's asked: the admin
/// password, Admin's HTTPS certificate, its public address, the certificate
/// authority it signs with, a configuration, a cluster and the cores to join it.
/// <para>
/// Every step is idempotent and remembers that it finished with a fingerprint
/// of what it was given, so a restart sets up whatever was added and nothing
/// else. A step that needs something that isn't ready yet (the database, a
/// core) is tried again later rather than failing the whole thing.
/// </para>
/// </summary>
public sealed class DeploymentBootstrap : BackgroundService
{
    /// <summary>The configuration's name when the document names cores or autoscaling but no configuration.</summary>
    public const string DefaultConfigurationName = "Default";
    /// <summary>
    /// Name given to a new Kestrel endpoint, and the fallback match when no existing endpoint
    /// listens on the requested port.
    /// </summary>
    public const string HttpsEndpointName = "Https";
    /// <summary>
    /// Key in the marker's values holding the thumbprint last installed for HTTPS, so the next
    /// replacement knows which certificate to delete.
    /// </summary>
    public const string HttpsThumbprintValue = "https-thumbprint";
    /// <summary>
    /// Name of the CA that EnsureCertificateAuthorityAsync creates when no CA with a private key
    /// exists.
    /// </summary>
    public const string DefaultCaName = "BradaVik CA";
    /// <summary>
    /// Step names that code outside their own step refers to: GrantUserAccessAsync checks the
    /// marker for AdminCredentialStep before it runs.
    /// </summary>
    public const string ActivateConfigurationStep = "activate-configuration";
    public const string AdminCredentialStep = "admin-credential";

    /// <summary>
    /// The retry wait starts here and doubles after each unfinished pass, up to MaxRetry: 5, 10,
    /// 20, 40, 80, 160, then 300 seconds from then on.
    /// </summary>
    static readonly TimeSpan FirstRetry = TimeSpan.FromSeconds(5);
    static readonly TimeSpan MaxRetry = TimeSpan.FromMinutes(5);
    /// <summary>
    /// Wait after a finished pass before the document is read again, so an edited document is
    /// picked up within about a minute.
    /// </summary>
    static readonly TimeSpan WatchInterval = TimeSpan.FromMinutes(1);
    /// <summary>
    /// Passed to the onboarding service as the limit for a single registration.
    /// </summary>
    static readonly TimeSpan RegisterTimeout = TimeSpan.FromSeconds(60);
    /// <summary>
    /// How long WaitAliveAsync polls for a live client before giving up.
    /// </summary>
    static readonly TimeSpan ReconnectTimeout = TimeSpan.FromMinutes(2);

    private readonly IServiceScopeFactory _scopeFactory;
    /// <summary>
    /// Used only to look up an instance's client and check whether it is alive.
    /// </summary>
    private readonly AtherInstanceManager _instances;
    private readonly ICoreOnboarding _onboarding;
    private readonly CoreCertificateService _coreCertificates;
    private readonly CoreGrpcAuthService _grpcAuth;
    private readonly GrpcCredentialProvisioner _credentialProvisioner;
    private readonly AdminIdentityService _adminIdentity;
    private readonly DatabaseRuntimeState _databaseState;
    private readonly IWebHostEnvironment _environment;
    private readonly ILogger<DeploymentBootstrap> _logger;
    /// <summary>
    /// Folder for the marker file, the setup flag files, the app settings file and the certificate
    /// store.
    /// </summary>
    private readonly string _basePath;
    /// <summary>
    /// Folder holding bootstrap.json, which is checked once at start and read again on every pass.
    /// </summary>
    private readonly string _directory;
    private readonly string _secretsDirectory;

    /// <summary>
    /// Path of the marker that records which steps finished under which fingerprint. It is reloaded
    /// from disk on each pass.
    /// </summary>
    private string MarkerPath => Path.Join(_basePath, "deployment-bootstrap.json");

    public DeploymentBootstrap(IServiceScopeFactory scopeFactory, AtherInstanceManager instances,
        ICoreOnboarding onboarding, CoreCertificateService coreCertificates, CoreGrpcAuthService grpcAuth,
        GrpcCredentialProvisioner credentialProvisioner, AdminIdentityService adminIdentity,
        DatabaseRuntimeState databaseState, IWebHostEnvironment environment, ILogger<DeploymentBootstrap> logger)
    {
        _scopeFactory = scopeFactory;
        _instances = instances;
        _onboarding = onboarding;
        _coreCertificates = coreCertificates;
        _grpcAuth = grpcAuth;
        _credentialProvisioner = credentialProvisioner;
        _adminIdentity = adminIdentity;
        _databaseState = databaseState;
        _environment = environment;
        _logger = logger;
        // The three paths are read once, when the service is constructed, from static sources.
        _basePath = AppDataPaths.BasePath;
        _directory = DeploymentBootstrapReader.Directory;
        _secretsDirectory = DeploymentBootstrapReader.SecretsDirectory;
    }

    /// <summary>
    /// Runs passes until the host stops. A finished pass waits WatchInterval. An unfinished or
    /// throwing pass waits the growing retry delay.
    /// </summary>
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // Let the web host start serving first: cores connect while this runs.
        await Task.Yield();

        // Without a document the service returns at once and does not check again during this
        // process's lifetime.
        if (!DeploymentBootstrapReader.Exists(_directory)) { return; }
        // A failed migration ends the service for good, rather than retrying against a database
        // that isn't usable.
        if (_databaseState.MigrationFailed)
        {
            _logger.LogError("Deployment bootstrap: skipped because the database isn't usable.");
            return;
        }
        _logger.LogInformation("Deployment bootstrap: applying {File}", Path.Join(_directory, "bootstrap.json"));

        var delay = FirstRetry;
        while (!stoppingToken.IsCancellationRequested)
        {
            var finished = false;
            try
            {
                // Any exception other than cancellation during shutdown counts as an unfinished
                // pass. Only its message is logged, and the loop goes on.
                finished = await RunOnceAsync(stoppingToken);
            }
            catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested) { return; }
            catch (Exception ex)
            {
                _logger.LogError("Deployment bootstrap: couldn't run: {Error}", ex.Message);
            }

            // Example: three failing passes wait 5, 10 and 20 seconds, leaving the next delay at
            // 40. One finished pass then waits 60 seconds and resets the delay to 5.
            var wait = finished ? WatchInterval : delay;
            delay = finished ? FirstRetry : TimeSpan.FromTicks(Math.Min(MaxRetry.Ticks, delay.Ticks * 2));
            // Cancellation during the wait ends the loop without logging.
            try { await Task.Delay(wait, stoppingToken); }
            catch (OperationCanceledException) { return; }
        }
    }

    /// <summary>True when every step is done.</summary>
    internal async Task<bool> RunOnceAsync(CancellationToken cancellationToken)
    {
        // Read anew on every pass, so edits and new secrets take effect. A null input counts as
        // finished, so the next read happens after WatchInterval.
        var input = DeploymentBootstrapReader.Read(_directory, _secretsDirectory);
        if (input is null) { return true; }

        // The marker is passed to the step closures below, which read it and add values to it.
        // SaveMarker is given to the runner as the way to persist it.
        var marker = DeploymentBootstrapMarker.Load(MarkerPath);
        var outcome = await DeploymentBootstrapRunner.RunAsync(BuildChains(input, marker), marker, SaveMarker, _logger, cancellationToken);
        // The input's hash is recorded only once the runner reports everything finished. A partly
        // applied document keeps the old hash.
        if (marker.InputHash != input.InputHash && outcome.Finished)
        {
            marker.InputHash = input.InputHash;
            SaveMarker(marker);
        }
        // Quiet passes, with nothing completed and nothing failed, log nothing.
        if (outcome.Completed.Count > 0 || outcome.Failed.Count > 0)
        {
            _logger.LogInformation("Deployment bootstrap: {Done} step(s) done, {Failed} waiting to retry",
                outcome.Completed.Count, outcome.Failed.Count);
        }
        return outcome.Finished;
    }

    private void SaveMarker(DeploymentBootstrapMarker marker) => marker.Save(MarkerPath);

    /// <summary>
    /// The steps to run: the simple prerequisites first. Then, for every core,
    /// the steps that need it reachable, and only one of those at a time so a
    /// failing core doesn't stop the rest.
    /// </summary>
    internal IEnumerable<IReadOnlyList<DeploymentBootstrapStep>> BuildChains(
        DeploymentBootstrapInput input, DeploymentBootstrapMarker marker)
    {
        // Steps are created lazily as the runner enumerates this iterator, so HttpsFingerprint
        // reads the PFX files at that point.
        var spec = input.Spec;
        var password = input.AdminPassword;

        // Admin's own users come first: if everything else fails, they can still sign in.
        if (password is not null)
        {
            // A blank or missing username falls back to "admin". The same fallback is used for
            // adminUsername further down.
            var username = Clean(spec.AdminUsername) ?? "admin";
            // The fingerprint covers both the name and the password, so a changed password in the
            // secrets reruns this step.
            yield return new[] { new DeploymentBootstrapStep("admin-user", DeploymentBootstrapReader.Fingerprint(username, password), ct =>
                WithContextAsync(c => ApplyAdminUserAsync(c, username, password.Value, ct)), true) };
        }

        // A constant fingerprint, so this step runs once per marker and is not repeated for later
        // document changes.
        yield return new[] { new DeploymentBootstrapStep("onboarding", DeploymentBootstrapReader.Fingerprint(1), ct =>
            WithContextAsync(c => CompleteOnboardingAsync(c, _basePath, ct)), true) };

        DeploymentBootstrapHttps? https = spec.Https;
        // The port must lie in 1–65535 and a PFX path must be given, or no HTTPS step is produced.
        // ApplyHttpsAsync relies on this when it reads Port.Value.
        if (https is not null && https.Port is > 0 and <= 65535 && !string.IsNullOrEmpty(https.PfxPath))
        {
            // The fingerprint includes the hashes of the files' contents, so replacing the PFX at
            // the same path reruns the step.
            var fingerprint = HttpsFingerprint(https);
            yield return new[] { new DeploymentBootstrapStep("https", fingerprint, ct =>
                ApplyHttpsAsync(https, marker), true) };
        }

        var publicUrl = Clean(spec.PublicUrl);
        if (publicUrl is not null)
        {
            var fingerprint = DeploymentBootstrapReader.Fingerprint(publicUrl);
            yield return new[] { new DeploymentBootstrapStep("public-url", fingerprint, ct =>
                ApplyPublicUrlAsync(publicUrl, ct), true) };
        }

        // Always produced, with a constant fingerprint. Core certificates and the admin credential
        // need a default CA that has a private key.
        yield return new[] { new DeploymentBootstrapStep("certificate-authority", DeploymentBootstrapReader.Fingerprint(1),
            ct => EnsureCertificateAuthorityAsync(ct), true) };

        // A missing value means false. Without it there is no admin-credential step and no core
        // api-key, certificate, require-auth or user-access steps.
        var grpcAuthRequired = spec.GrpcAuthRequired.GetValueOrDefault();
        var adminUsername = Clean(spec.AdminUsername) ?? "admin";
        // The admin-credential step records this fingerprint, and each core's user-access step
        // checks the marker for the same one.
        var adminCredentialFingerprint = DeploymentBootstrapReader.Fingerprint(adminUsername);
        if (grpcAuthRequired)
        {
            yield return new[] { new DeploymentBootstrapStep(AdminCredentialStep, adminCredentialFingerprint,
                ct => WithContextAsync(c => EnsureAdminCredentialAsync(c, adminUsername, ct)), true) };
        }

        // The configuration and the cluster exist before any core joins them.
        var cores = input.Cores.ToList();
        // Autoscale counts only when it is explicitly enabled. Disabled or absent means no cluster
        // and no autoscale step.
        var autoscale = spec.Autoscale is { Enabled: true } ? spec.Autoscale : null;
        // Example: two cores and no name give "Default". No name, no cores and no enabled
        // autoscale give null, which skips the configuration, core and activation steps.
        var configurationName = Clean(spec.ConfigurationName)
            ?? ((cores.Count > 0 || autoscale is not null) ? DefaultConfigurationName : null);
        // A cluster exists only with autoscale, and is named "Mesh" unless the document gives a
        // name.
        var clusterName = autoscale is null ? null : Clean(spec.IntrameshClusterName) ?? "Mesh";
        if (configurationName is not null)
        {
            var steps = new List<DeploymentBootstrapStep>();
            // The configuration and its cluster share one chain, so the cluster step only comes
            // after the configuration step.
            steps.Add(new DeploymentBootstrapStep("audio-network-configuration",
                DeploymentBootstrapReader.Fingerprint(configurationName),
                ct => WithContextAsync(c => EnsureConfigurationAsync(c, configurationName, ct)), true));
            if (clusterName is not null)
            {
                // The fingerprint covers both names, so renaming either reruns the step and
                // creates or looks up the cluster under the new name.
                steps.Add(new DeploymentBootstrapStep("intramesh-cluster",
                    DeploymentBootstrapReader.Fingerprint(configurationName, clusterName),
                    ct => EnsureClusterAsync(configurationName, clusterName, ct), true));
            }
            yield return steps;
        }

        // The autoscale policy is its own step, not folded into the cluster's.
        if (autoscale is not null && configurationName is not null && clusterName is not null)
        {
            // Every autoscale field the document sets is part of the fingerprint, with annotations
            // as raw JSON text, so any change reapplies the policy.
            yield return new[] { new DeploymentBootstrapStep("autoscale", DeploymentBootstrapReader.Fingerprint(
                configurationName, clusterName, autoscale.Namespace, autoscale.StatefulSetName,
                autoscale.HeadlessServiceName, autoscale.GrpcPort, autoscale.WebPortBase,
                autoscale.Exposure, autoscale.PublicHost, autoscale.MinCores, autoscale.MaxCores,
                autoscale.ServiceAnnotations?.GetRawText(), autoscale.LoadBalancerClass),
                ct => ApplyAutoscaleAsync(configurationName, clusterName, autoscale, ct), true) };
        }

        if (spec.Turn is { Enabled: true } turn)
        {
            var external = Clean(turn.ExternalAddress);
            // The external address may be null. That still yields a step, which enables TURN and
            // keeps any stored address.
            yield return new[] { new DeploymentBootstrapStep("turn", DeploymentBootstrapReader.Fingerprint(external),
                ct => ApplyTurnAsync(external, ct), true) };
        }

        // Reached only when there are no cores: a null name here implies an empty core list, so
        // there is nothing to activate.
        if (configurationName is null) { yield break; }

        var coreSteps = new List<DeploymentBootstrapStep>();
        var activationParts = new List<string>();
        foreach (var core in cores)
        {
            var uri = core.GrpcUri.Trim();
            // A core without a name is named by its gRPC URI. Step names are keyed by this name,
            // so two cores with the same name produce the same step names.
            var name = Clean(core.Name) ?? uri;
            var address = Clean(core.PublicAddress);
            var prefix = "core:" + name;
            // Shared fingerprint input for most core steps, so moving a core to another
            // configuration or cluster reruns them.
            object?[] identity = { name, uri, configurationName, clusterName };
            // Captured by every closure in this core's chain: register sets it, and the later
            // steps read it. It stays 0 if register did not run in this pass, and WaitAliveAsync
            // then throws.
            long instanceId = 0;

            // Register is not recorded and has an empty fingerprint, so it runs whenever the chain
            // runs and always refreshes instanceId for the steps after it.
            var steps = new List<DeploymentBootstrapStep>
            {
                new DeploymentBootstrapStep(prefix + ":register", "",
                    async ct => { instanceId = await RegisterAsync(name, uri, configurationName, ct); }, false)
            };
            if (grpcAuthRequired)
            {
                // The key comes before the certificate, and require-auth comes last, so the core
                // only demands auth once Admin's key is accepted.
                steps.Add(new DeploymentBootstrapStep(prefix + ":api-key", DeploymentBootstrapReader.Fingerprint(identity),
                    ct => EnrollKeyAsync(instanceId, ct), true));
                steps.Add(new DeploymentBootstrapStep(prefix + ":certificate", DeploymentBootstrapReader.Fingerprint(identity),
                    ct => IssueCertificateAsync(instanceId, ct), true));
            }
            if (clusterName is not null)
            {
                // Join needs both the configuration and the cluster, so it is only produced when
                // autoscale named a cluster.
                steps.Add(new DeploymentBootstrapStep(prefix + ":join", DeploymentBootstrapReader.Fingerprint(identity),
                    ct => JoinAsync(instanceId, configurationName, clusterName, ct), true));
            }
            if (address is not null)
            {
                // This fingerprint leaves out the configuration and cluster, so only a changed
                // name, URI or address reruns the advertise step.
                steps.Add(new DeploymentBootstrapStep(prefix + ":advertise", DeploymentBootstrapReader.Fingerprint(name, uri, address),
                    ct => AdvertiseAsync(instanceId, address, ct), true));
            }
            if (grpcAuthRequired)
            {
                steps.Add(new DeploymentBootstrapStep(prefix + ":require-auth", DeploymentBootstrapReader.Fingerprint(identity),
                    ct => RequireAuthAsync(instanceId, ct), true));
                // The fingerprint also includes the admin username, so renaming the admin grants
                // access again under the new credential.
                steps.Add(new DeploymentBootstrapStep(prefix + ":user-access", DeploymentBootstrapReader.Fingerprint([.. identity, adminUsername]),
                    ct => GrantUserAccessAsync(instanceId, adminUsername, marker, adminCredentialFingerprint, ct), true));
            }

            // A core with nothing after its registration is remembered by the registration, or the
            // runner would never run its chain (it runs only chains with a recorded step not done).
            if (steps.Count == 1)
            {
                // Example: a core with no auth, no cluster and no address has only its register
                // step. That step becomes recorded under the identity fingerprint, so the chain
                // runs again only when the identity changes.
                steps[0] = steps[0] with { Fingerprint = DeploymentBootstrapReader.Fingerprint(identity), Recorded = true };
            }

            // Activation waits only for the steps that are recorded.
            coreSteps.AddRange(steps.Where(s => s.Recorded));
            activationParts.Add(name);
            yield return steps;
        }

        // The fingerprint changes when a core is added, removed or renamed, so the configuration
        // is activated again.
        yield return new[] { new DeploymentBootstrapStep(ActivateConfigurationStep,
            ActivationFingerprint(configurationName, clusterName, activationParts),
            ct => ActivateConfigurationAsync(configurationName, coreSteps, marker, ct), true) };
    }

    /// <summary>
    /// The configuration, its cluster and the cores' names in ordinal order.
    /// </summary>
    internal static string ActivationFingerprint(string configurationName, string? clusterName,
        IEnumerable<string> coreNames)
    {
        var parts = new List<object?> { configurationName, clusterName };
        // Ordinal sorting makes the fingerprint independent of the document's order: cores listed
        // as b, a and as a, b give the same value.
        parts.AddRange(coreNames.Order(StringComparer.Ordinal));
        return DeploymentBootstrapReader.Fingerprint([.. parts]);
    }

    /// <summary>
    /// Installs the whole configuration and reports a prerequisite failure as a
    /// step failure, so a core that isn't connected yet is retried instead of a
    /// core that is connected disappearing when another core isn't there.
    /// </summary>
    internal static async Task<ConfigurationActivationResult> ActivateConfigurationAsync(
        IReadOnlyList<DeploymentBootstrapStep> coreSteps, DeploymentBootstrapMarker marker,
        Func<Task<ConfigurationActivationResult>> activate)
    {
        // Throws while any core step is not done under its current fingerprint. The runner then
        // retries activation on a later pass instead of activating with some cores missing.
        var missing = coreSteps.Where(s => !marker.IsDone(s.Name, s.Fingerprint)).Select(s => s.Name).ToList();
        if (missing.Count > 0) { throw new InvalidOperationException($"Waiting for the cores to be set up first ({string.Join(", ", missing)})."); }

        var result = await activate();
        // Success counts only when the response also reports success. NoInstances is accepted as
        // finished. Every other kind throws with the result's message, or with its kind when there
        // is no message.
        return result.Kind switch
        {
            ConfigurationActivationKind.Success when result.Response?.Success == true => result,
            ConfigurationActivationKind.NoInstances => result,
            _ => throw new InvalidOperationException(result.Message ?? $"The configuration wasn't activated ({result.Kind}).")
        };
    }

    // ---- Admin ---------------------------------------------------------

    internal static async Task ApplyAdminUserAsync(AppDbContext context, string username, string password, CancellationToken ct)
    {
        // Example: "admin" or "pass123" (7 characters) throws before the database is touched.
        if (password.Length < 8 || password == "admin")
        {
            throw new InvalidOperationException("The admin password must be at least 8 characters and not the default.");
        }

        // Only local accounts are matched. An account of another kind with the same name is
        // ignored.
        var user = await context.AdminUser.FirstOrDefaultAsync(u => u.Kind == AdminUserKind.Local && u.UserName == username, ct);
        if (user is null)
        {
            // The default "admin" account, if it's there, takes the name.
            var taken = await context.AdminUser.FirstOrDefaultAsync(u => u.Kind == AdminUserKind.Local && u.UserName == "admin", ct);
            // Renaming the default account keeps its id and memberships. When no "admin" exists
            // either, a new account is created.
            if (taken is not null)
            {
                taken.UserName = username;
                user = taken;
            }
            else
            {
                // Saved at once so the database assigns the id that the group membership needs.
                // The membership itself is written by the save further down.
                user = new AdminUserModel { Id = null, Kind = AdminUserKind.Local, UserName = username, CreatedAt = DateTimeOffset.UtcNow };
                context.AdminUser.Add(user);
                await context.SaveChangesAsync(ct);
                context.AdminGroupMember.Add(new AdminGroupMemberModel
                {
                    Id = null,
                    AdminGroupId = 1L,
                    PrincipalKind = PrincipalKind.User,
                    PrincipalId = user.Id!.Value
                });
            }
        }
        // An existing account is re-enabled on every run of this step.
        user.Disabled = false;

        // Only the hash is written.
        user.PasswordHash = new PasswordHasher<AdminUserModel>().HashPassword(user, password);
        // The cache is invalidated only after the save, so the next lookup reads the new hash and
        // state.
        await context.SaveChangesAsync(ct);
        AdminPolicyCache.Invalidate();
    }

    internal static Task CompleteOnboardingAsync(AppDbContext context, string basePath, CancellationToken ct)
    {
        // Cancellation is checked only here. The remaining work is synchronous.
        ct.ThrowIfCancellationRequested();
        OnboardingBaseline.MarkComplete(context);

        // The completion file is written once, with the first completion's UTC time in round-trip
        // format. Later runs leave it alone.
        var complete = Path.Join(basePath, "setup-complete");
        if (!File.Exists(complete))
        {
            File.WriteAllText(complete, DateTime.UtcNow.ToString("O"));
        }
        var pending = Path.Join(basePath, "setup-pending");
        // The pending flag is removed on every run, if it is there.
        if (File.Exists(pending)) { File.Delete(pending); }
        return Task.CompletedTask;
    }

    // ---- Audio -----------------------------------------------

    /// <summary>The configuration, created if it isn't there. Returns its id.</summary>
    internal static async Task<long> EnsureConfigurationAsync(AppDbContext context, string name, CancellationToken ct)
    {
        // Matched by exact name. The id is nullable, so "not found" comes back as null rather than
        // 0.
        var existing = await context.AudioNetworkConfiguration.Where(c => c.Name == name).Select(c => c.Id).FirstOrDefaultAsync(ct);
        if (existing is not null) { return existing.Value; }

        // A new configuration gets the default license profile and partition, created by those
        // services if needed.
        var license = await LicenseProfileService.EnsureDefaultAsync(context, ct);
        var partition = await Partitions.EnsureDefaultAsync(context, ct);
        var configuration = new AudioNetworkConfigurationModel
        {
            Id = null,
            Name = name,
            LicenseProfileModelId = license.Id,
            PartitionId = partition.Id!.Value
        };
        context.AudioNetworkConfiguration.Add(configuration);
        // Saved here so the generated id can be returned. Callers use it for the cluster,
        // registration and activation.
        await context.SaveChangesAsync(ct);
        return configuration.Id!.Value;
    }

    /// <summary>
    /// The cluster with this name in this configuration, created if it isn't
    /// there. Returns its id.
    /// </summary>
    internal static async Task<long> EnsureClusterAsync(AppDbContext context, IntrameshClusterService clusters,
        long configurationId, string name, CancellationToken ct)
    {
        // Cluster names are matched within one configuration. The same name under another
        // configuration is a different cluster.
        var existing = await context.IntrameshCluster.Where(c => c.AudioNetworkConfigurationModelId == configurationId && c.Name == name)
            .Select(c => c.Id).FirstOrDefaultAsync(ct);
        if (existing is not null) { return existing.Value; }

        // Called with no id and no instances. Cores join later, through their own join step.
        var cluster = await clusters.SaveAsync(configurationId, null, name, Array.Empty<long>(), ct);
        return cluster.Id!.Value;
    }

    // ---- Autoscale -----------------------------------------------

    /// <summary>
    /// The stored policy, with whatever the document names on top, as the
    /// same controller's DTO.
    /// </summary>
    internal static AutoscalePolicyDto BuildAutoscalePolicy(AutoscalePolicyModel current, DeploymentBootstrapAutoscale spec)
    {
        // Starts from the stored policy, so fields the document leaves out keep their current
        // values.
        var dto = AutoscaleController.ToDto(current);
        dto.Enabled = spec.Enabled ?? dto.Enabled;
        dto.Namespace = Clean(spec.Namespace) ?? dto.Namespace;
        dto.StatefulSetName = Clean(spec.StatefulSetName) ?? dto.StatefulSetName;
        dto.HeadlessServiceName = Clean(spec.HeadlessServiceName) ?? dto.HeadlessServiceName;
        dto.GrpcPort = spec.GrpcPort ?? dto.GrpcPort;
        dto.WebPortBase = spec.WebPortBase ?? dto.WebPortBase;
        // PublicHost and LoadBalancerClass are cleared by an explicit empty value;
        // a missing key keeps what's there.
        dto.PublicHost = spec.PublicHost is null ? dto.PublicHost : Clean(spec.PublicHost);
        dto.LoadBalancerClass = spec.LoadBalancerClass is null ? dto.LoadBalancerClass : Clean(spec.LoadBalancerClass);
        // Annotations are replaced only when the JSON has a value other than null. A conversion
        // problem aborts the step with the problem text.
        if (spec.ServiceAnnotations is { } raw && raw.ValueKind is not (JsonValueKind.Undefined or JsonValueKind.Null))
        {
            dto.ServiceAnnotations = CoreServiceTemplate.ToAnnotations(raw, out var problem)
                ?? throw new InvalidOperationException("autoscale.serviceAnnotations: " + problem);
        }
        dto.MinReplicas = spec.MinCores ?? dto.MinReplicas;
        dto.MaxReplicas = spec.MaxCores ?? dto.MaxReplicas;
        if (Clean(spec.Exposure) is { } exposure)
        {
            // TryParse ignores case but also accepts numeric strings, so IsDefined rejects a
            // number such as "7" that maps to no exposure.
            dto.Exposure = Enum.TryParse(exposure, true, out CoreExposure parsed) && Enum.IsDefined(parsed)
                ? parsed
                : throw new InvalidOperationException($"autoscale.exposure \"{exposure}\" isn't one of NodePort, LoadBalancer or HostNetwork.");
        }
        return dto;
    }

    // ---- Admin's HTTPS ---------------------------------------------

    internal static string HttpsFingerprint(DeploymentBootstrapHttps https)
    {
        // A missing PFX hashes as null. The fingerprint changes once the file appears, and the
        // step reruns.
        string? pfxHash = File.Exists(https.PfxPath) ? DeploymentBootstrapReader.Sha256(File.ReadAllBytes(https.PfxPath)) : null;
        // The password file is hashed after trimming, the same way ApplyHttpsAsync reads it, so a
        // trailing newline added alone does not rerun the step.
        string? passwordHash = Clean(https.PfxPasswordFile) is { } f && File.Exists(f)
            ? DeploymentBootstrapReader.Sha256(File.ReadAllText(f).Trim()) : null;
        // The files' contents, not just their paths: a fresh certificate to the
        // same name is applied as well.
        return DeploymentBootstrapReader.Fingerprint(https.Port, https.PfxPath, pfxHash, https.PfxPasswordFile, passwordHash);
    }

    /// <summary>
    /// Admin's own HTTPS endpoint, from the PFX: installed as the server
    /// certificate, recorded in the configuration file, and the previous
    /// certificate taken out when it's replaced.
    /// </summary>
    internal static async Task<string> ApplyHttpsAsync(KestrelSettingsFile settings, DeploymentBootstrapHttps https, string? previousThumbprint)
    {
        int port = https.Port!.Value;
        var pfx = await File.ReadAllBytesAsync(https.PfxPath!);
        // Trimmed, so a password file with a trailing line ending still works.
        string? password = Clean(https.PfxPasswordFile) is { } passwordFile ? (await File.ReadAllTextAsync(passwordFile)).Trim() : null;
        // An empty password file is treated as no password at all.
        if (string.IsNullOrEmpty(password)) { password = null; }
        // Loading throws on a wrong password or unreadable PFX, which fails the step so it is
        // retried.
        using var certificate = new X509Certificate2(pfx, password, X509KeyStorageFlags.Exportable);
        if (!certificate.HasPrivateKey) { throw new InvalidOperationException($"{https.PfxPath} has no private key."); }

        // The certificate is installed before the endpoint refers to its thumbprint.
        await settings.InstallAsync(certificate, pfx);

        var file = await settings.LoadAsync();
        // An endpoint already on this port is reused first, then one named Https. A new one is
        // added only when neither exists.
        var endpoint = file.Endpoints.FirstOrDefault(e => KestrelSettingsFile.ParseUrl(e.Url)?.Item3 == port)
            ?? file.Endpoints.FirstOrDefault(e => string.Equals(e.Name, HttpsEndpointName, StringComparison.OrdinalIgnoreCase));
        if (endpoint is null)
        {
            endpoint = new KestrelEndpointModel { Name = HttpsEndpointName };
            file.Endpoints.Add(endpoint);
        }
        endpoint.Enabled = true;
        // Binds the IPv6 any-address on the chosen port, with TLS.
        endpoint.Url = $"https://::{port}";
        endpoint.CertificateThumbprint = certificate.Thumbprint;
        endpoint.CertificatePassword = password;
        await settings.SaveAsync(file);

        // The old certificate is deleted only when it differs from the new one. A
        // KestrelSettingsException while deleting is ignored, so the step still succeeds.
        if (!string.IsNullOrEmpty(previousThumbprint) && !string.Equals(previousThumbprint, certificate.Thumbprint, StringComparison.OrdinalIgnoreCase))
        {
            try { await settings.DeleteAsync(previousThumbprint); }
            catch (KestrelSettingsException) { }
        }
        return certificate.Thumbprint;
    }

    private async Task ApplyHttpsAsync(DeploymentBootstrapHttps https, DeploymentBootstrapMarker marker)
    {
        // Settings and certificates are kept under the base path, with the content root passed
        // alongside.
        var settings = new KestrelSettingsFile(AppBootstrap.AppSettingsPath(_basePath), Path.Join(_basePath, "certificates"), _environment.ContentRootPath);
        // Missing on the first run, which leaves previous null so nothing is deleted.
        marker.Values.TryGetValue(HttpsThumbprintValue, out var previous);
        var thumbprint = await ApplyHttpsAsync(settings, https, previous);
        // Stored in the marker, so the next run with a new PFX can remove this certificate.
        marker.Values[HttpsThumbprintValue] = thumbprint;
        _logger.LogInformation("Deployment bootstrap: HTTPS on port {Port} uses certificate {Thumbprint}", https.Port, thumbprint);
    }

    // ---- Admin's own talk --------------------------------------------

    private async Task ApplyPublicUrlAsync(string url, CancellationToken ct)
    {
        var current = await _adminIdentity.GetAsync(ct);
        // Only the URL changes. The name, contact and announce flag are passed back as they are
        // now.
        var (_, error) = await _adminIdentity.UpdateAsync(new AdminIdentityUpdate(current.Name, url, current.Contact, current.AnnounceOnNetwork), ct);
        if (error is not null) { throw new InvalidOperationException("publicUrl: " + error); }

        // The admin-notification link, if it's empty.
        await WithContextAsync(async context =>
        {
            var notifications = await context.NotificationSettings.FirstOrDefaultAsync(ct);
            // Fills the notification link only when it is empty. A value an operator set is kept,
            // and nothing happens when there is no settings row.
            if (notifications is not null && string.IsNullOrWhiteSpace(notifications.AdminPublicUrl))
            {
                notifications.AdminPublicUrl = url;
                await context.SaveChangesAsync(ct);
            }
        });
    }

    // ---- Certificates ----------------------------------------------------

    private async Task EnsureCertificateAuthorityAsync(CancellationToken ct)
    {
        // One scope, so the lookups and the save share a single context.
        using var scope = _scopeFactory.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();

        // An existing CA that Admin holds the key for becomes the default before
        // a new one is created.
        if (await context.CertificateAuthority.AnyAsync(c => c.IsDefault, ct)) { return; }
        // The oldest CA that has a private key, by id, is promoted before a new one is created.
        var existing = await context.CertificateAuthority.Where(c => c.PrivateKeyPem != null).OrderBy(c => c.Id).FirstOrDefaultAsync(ct);
        if (existing is null)
        {
            var admin = await _adminIdentity.GetAsync(ct);
            // The new CA is stamped with Admin's current id and URL.
            var issued = CertificateIssuer.CreateCa(DefaultCaName, 0, new AdminCaStamp(admin.Id, admin.Url));
            existing = new CertificateAuthorityModel
            {
                Name = DefaultCaName,
                CertificatePem = issued.CertificatePem,
                PrivateKeyPem = issued.PrivateKeyPem,
                Subject = issued.Facts.Subject,
                Sha256Fingerprint = issued.Facts.Sha256Fingerprint,
                NotAfterUnixMs = issued.Facts.NotAfterUnixMs,
                CreatedUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
            };
            context.CertificateAuthority.Add(existing);
            _logger.LogInformation("Deployment bootstrap: created the CA {Name}", DefaultCaName);
        }
        // Example: no CA at all creates "BradaVik CA". One keyless CA plus one with a key makes
        // the keyed one the default.
        existing.IsDefault = true;
        await context.SaveChangesAsync(ct);
    }

    // ---- Audio -----------------------------------------------

    private async Task EnsureClusterAsync(string configurationName, string clusterName, CancellationToken ct)
    {
        using var scope = _scopeFactory.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
        // Ensures the configuration as well, so this step can run even if the configuration step's
        // record was lost.
        var configurationId = await EnsureConfigurationAsync(context, configurationName, ct);
        await EnsureClusterAsync(context, scope.ServiceProvider.GetRequiredService<IntrameshClusterService>(), configurationId, clusterName, ct);
    }

    /// <summary>
    /// The cluster's autoscale policy, the way the API's PUT does it: this
    /// DTO, the controller's validator and its applier, so the same checks
    /// hold. Creates the policy if the cluster has none.
    /// </summary>
    private async Task ApplyAutoscaleAsync(string configurationName, string clusterName,
        DeploymentBootstrapAutoscale spec, CancellationToken ct)
    {
        using var scope = _scopeFactory.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
        var configurationId = await EnsureConfigurationAsync(context, configurationName, ct);
        // Both lookups create what is missing, so the policy always has a cluster to belong to.
        var clusterId = await EnsureClusterAsync(context, scope.ServiceProvider.GetRequiredService<IntrameshClusterService>(), configurationId, clusterName, ct);

        var policy = await context.AutoscalePolicy.FirstOrDefaultAsync(p => p.IntrameshClusterModelId == clusterId, ct);
        if (policy is null)
        {
            // A new policy is only added to the context. If validation below throws, it is
            // discarded with the scope and never saved.
            policy = new AutoscalePolicyModel { Id = null, IntrameshClusterModelId = clusterId };
            context.AutoscalePolicy.Add(policy);
        }
        // The document's values on top of the stored ones, then checked and applied exactly as the
        // controller's PUT does.
        var dto = BuildAutoscalePolicy(policy, spec);
        // The same validation as the controller's PUT.
        if (AutoscaleController.Validate(dto) is { } problem)
        {
            throw new InvalidOperationException("autoscale: " + problem);
        }
        AutoscaleController.Apply(policy, dto);
        await context.SaveChangesAsync(ct);
    }

    // ---- TURN ----------------------------------------------------

    /// <summary>
    /// TURN enabled: the settings are ensured and validated first, and a
    /// shared secret is written before the save when there's none, so an
    /// enabled configuration is never persisted without one.
    /// </summary>
    private async Task ApplyTurnAsync(string? externalAddress, CancellationToken ct)
    {
        using var scope = _scopeFactory.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
        var settings = await context.TurnServerSettings.FirstOrDefaultAsync(ct);
        if (settings is null)
        {
            settings = new TurnServerSettingsModel();
            context.TurnServerSettings.Add(settings);
        }
        // TURN is always switched on here. A null address keeps the stored one.
        settings.Enabled = true;
        if (externalAddress is not null) { settings.ExternalAddress = externalAddress; }

        // Validation happens before a secret is generated, so invalid settings fail the step
        // without writing anything.
        if (TurnServerConfig.Validate(settings) is { } problem)
        {
            throw new InvalidOperationException("turn: " + problem);
        }
        // An existing secret is never replaced. Only an empty one gets a new secret and a creation
        // time.
        if (string.IsNullOrEmpty(settings.AuthSecret))
        {
            settings.AuthSecret = TurnServerHost.NewSecret();
            settings.AuthSecretCreatedUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
        await context.SaveChangesAsync(ct);
        // The TURN host is applied after the save, so it works from the stored settings.
        await scope.ServiceProvider.GetRequiredService<TurnServerHost>().ApplyAsync(ct);

        var push = scope.ServiceProvider.GetRequiredService<TurnPushService>();
        push.Forget();
        // Runs after the TURN host has been applied.
        await push.PushToAllAsync(ct);
    }

    /// <summary>Records the core and returns its instance id.</summary>
    private async Task<long> RegisterAsync(string name, string grpcUri, string configurationName, CancellationToken ct)
    {
        long configurationId;
        string uri;
        using (var scope = _scopeFactory.CreateScope())
        {
            var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
            // Ensuring the configuration here lets registration succeed even before the
            // configuration step is recorded.
            configurationId = await EnsureConfigurationAsync(context, configurationName, ct);
            // A core already registered under the address or its HTTPS form
            // keeps the address it has.
            var secure = CoreTrust.WithHttps(grpcUri);
            // Matches the given URI or its HTTPS form. Example: a core stored as its HTTPS address
            // is registered again under that stored address, not the plain one from the document.
            var registered = await context.AtherInstance.Where(i => i.GrpcUri == grpcUri || i.GrpcUri == secure)
                .Select(i => i.GrpcUri).FirstOrDefaultAsync(ct);
            uri = registered ?? grpcUri;
        }
        // The database scope is closed first. Registration with its timeout then runs outside it.
        var id = await _onboarding.RegisterAsync(name, uri, configurationId, RegisterTimeout, ct);
        return id;
    }

    // ---- Grouped steps -----------------------------------------------------

    // A key the core already accepts isn't enrolled again.
    private async Task EnrollKeyAsync(long instanceId, CancellationToken ct)
    {
        // Waits until Admin is connected, then asks whether its key is already accepted before
        // creating one.
        await WaitAliveAsync(instanceId, ct);
        bool accepted = await _grpcAuth.AdminKeyAcceptedAsync(instanceId, ct);

        if (!accepted)
        {
            var enrolled = await _grpcAuth.EnrollAdminKeyAsync(instanceId, ct);
            if (!enrolled.Success) { throw new InvalidOperationException(enrolled.Error ?? "The core didn't create a key."); }

            // A key that was created but isn't accepted must not be recorded as
            // this step's result.
            accepted = await _grpcAuth.AdminKeyAcceptedAsync(instanceId, ct);
            if (!accepted) { throw new InvalidOperationException("The key was created, but the core didn't accept it."); }
        }
    }

    /// <summary>
    /// The core's certificate, issued from the default CA that Admin holds the
    /// key for. No-op when the instance already has it from that CA.
    /// </summary>
    private async Task IssueCertificateAsync(long instanceId, CancellationToken ct)
    {
        long? caId;
        using (var scope = _scopeFactory.CreateScope())
        {
            var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
            // Only a default CA with a private key can sign. Without one the step fails and is
            // retried, for example after the CA step has run.
            caId = await context.CertificateAuthority.Where(c => c.IsDefault && c.PrivateKeyPem != null)
                .Select(c => c.Id).FirstOrDefaultAsync(ct);
            if (caId is null) { throw new InvalidOperationException("There's no default CA that Admin holds the key for."); }

            // Read without tracking. The instance counts as done when it is bound to this CA and
            // already holds its CA certificate.
            var already = await context.AtherInstance.AsNoTracking().AnyAsync(i => i.Id == instanceId
                && i.CertificateAuthorityId == caId && i.TlsCaCertificatePem != null, ct);
            if (already) { return; }
        }

        await WaitAliveAsync(instanceId, ct);
        // Applied, then the connection is rebuilt, then the code waits for it again. The next
        // steps in the chain use the new connection.
        var applied = await _coreCertificates.ApplyCaAsync(instanceId, caId, 0, null, null, ct);
        if (!applied.Success) { throw new InvalidOperationException(applied.Error ?? "The core didn't take the certificate."); }
        await _coreCertificates.ReconnectAsync(instanceId, ct);

        // The core is connected again before anything else goes over it.
        await WaitAliveAsync(instanceId, ct);
    }

    private async Task JoinAsync(long instanceId, string configurationName, string clusterName, CancellationToken ct)
    {
        long clusterId;
        using (var scope = _scopeFactory.CreateScope())
        {
            var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
            // The configuration and cluster are looked up or created before waiting for the core,
            // so a missing cluster does not need a live core.
            var configurationId = await EnsureConfigurationAsync(context, configurationName, ct);
            clusterId = await EnsureClusterAsync(context, scope.ServiceProvider.GetRequiredService<IntrameshClusterService>(),
                configurationId, clusterName, ct);
        }

        await WaitAliveAsync(instanceId, ct);
        // Each note the join returns is logged. The notes do not affect the step's outcome.
        var notes = await _onboarding.JoinAsync(clusterId, instanceId, ct);
        foreach (var note in notes) { _logger.LogInformation("Deployment bootstrap: {Note}", note); }
    }

    private async Task AdvertiseAsync(long instanceId, string address, CancellationToken ct)
    {
        // The address is sent only once Admin is connected to the core.
        await WaitAliveAsync(instanceId, ct);
        await _onboarding.AdvertiseAsync(instanceId, address, ct);
    }

    private async Task RequireAuthAsync(long instanceId, CancellationToken ct)
    {
        await WaitAliveAsync(instanceId, ct);
        // Never without a key the core actually accepts: the switch would take
        // effect and refuse every request Admin has to make.
        bool accepted = await _grpcAuth.AdminKeyAcceptedAsync(instanceId, ct);
        // Checked right before switching, even though the api-key step ran earlier, because the
        // accepted state may have changed since.
        if (!accepted) { throw new InvalidOperationException("The core doesn't accept Admin's key yet, so required auth would lock Admin out."); }

        var set = await _grpcAuth.SetModeAsync(instanceId, GrpcAuthMode.Required, null, ct);
        if (!set.Success) { throw new InvalidOperationException(set.Error ?? "The core refused required auth."); }
        // A successful switch can still carry a message, which is logged as a warning.
        if (set.Error is not null) { _logger.LogWarning("Deployment bootstrap: {Warning}", set.Error); }
    }

    /// <summary>
    /// The admin account's gRPC credential: the unrevoked one it has, or a new
    /// client certificate from the default CA. Either is granted on every
    /// instance. Returns its id.
    /// </summary>
    internal static async Task<long> EnsureAdminCredentialAsync(AppDbContext context, string username, CancellationToken ct)
    {
        // Reuses the first unrevoked credential owned by this admin name, so reruns do not issue
        // another certificate.
        var credentialId = await context.GrpcCredential.AsNoTracking()
            .Where(c => c.OwnerKind == GrpcCredentialOwnerKind.AdminUser && c.OwnerName == username && c.RevokedUnixMs == null)
            .Select(c => c.Id)
            .FirstOrDefaultAsync(ct);
        if (credentialId is not null)
        {
            // Access is granted on every instance, for a reused credential as well as a new one.
            await GrpcCredentialProvisioner.GrantAllInstancesAsync(context, credentialId.Value, ct);
            return credentialId.Value;
        }

        // Fails the step when no default CA with a key exists yet, so it is retried on a later
        // pass.
        var ca = await context.CertificateAuthority.AsNoTracking()
            .FirstOrDefaultAsync(c => c.IsDefault && c.PrivateKeyPem != null, ct)
            ?? throw new InvalidOperationException("There's no default CA that Admin holds the key for.");
        // The client certificate is named after the user, with the name URI-escaped in the URN.
        var issued = CertificateIssuer.IssueClient(ca.CertificatePem, ca.PrivateKeyPem,
            username, "urn:quamenia:user:" + Uri.EscapeDataString(username), 0);
        var certificate = new GrpcCredentialModel
        {
            OwnerKind = GrpcCredentialOwnerKind.AdminUser,
            OwnerName = username,
            Role = GrpcAuthRole.Admin,
            Source = GrpcCredentialSource.Generated,
            CertificateAuthorityId = ca.Id,
            CertificatePem = issued.CertificatePem,
            PrivateKeyPem = issued.PrivateKeyPem,
            Subject = issued.Facts.Subject,
            SerialNumber = issued.Facts.SerialNumber,
            Sha256Fingerprint = issued.Facts.Sha256Fingerprint,
            NotAfterUnixMs = issued.Facts.NotAfterUnixMs,
            CreatedUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
        };
        context.GrpcCredential.Add(certificate);
        // Saved first so the generated id exists before access rows are granted for it.
        await context.SaveChangesAsync(ct);
        await GrpcCredentialProvisioner.GrantAllInstancesAsync(context, certificate.Id!.Value, ct);
        return certificate.Id!.Value;
    }

    /// <summary>
    /// The account's access row for one instance, allowed — created or
    /// updated. Returns the credential's id.
    /// </summary>
    internal static async Task<long> AllowAdminCredentialAsync(AppDbContext context, string username, long instanceId, CancellationToken ct)
    {
        // Fails while the credential is missing, so the step retries until admin-credential has
        // created it.
        var credentialId = await context.GrpcCredential.AsNoTracking()
            .Where(c => c.OwnerKind == GrpcCredentialOwnerKind.AdminUser && c.OwnerName == username && c.RevokedUnixMs == null)
            .Select(c => c.Id).FirstOrDefaultAsync(ct)
            ?? throw new InvalidOperationException($"Waiting for the gRPC credential of {username}.");
        var access = await context.GrpcCredentialAccess
            .FirstOrDefaultAsync(a => a.GrpcCredentialModelId == credentialId && a.AtherInstanceModelId == instanceId, ct);
        // Creates the access row, or sets an existing row back to allowed.
        if (access is null)
        {
            context.GrpcCredentialAccess.Add(new GrpcCredentialAccessModel
            {
                GrpcCredentialModelId = credentialId,
                AtherInstanceModelId = instanceId,
                Allowed = true
            });
        }
        else
        {
            access.Allowed = true;
        }
        await context.SaveChangesAsync(ct);
        return credentialId;
    }

    private async Task GrantUserAccessAsync(long instanceId, string username, DeploymentBootstrapMarker marker, string adminCredentialFingerprint, CancellationToken ct)
    {
        // The marker must show the admin-credential step done under the fingerprint built for this
        // document. An older record with another username doesn't count.
        if (!marker.IsDone(AdminCredentialStep, adminCredentialFingerprint)) { throw new InvalidOperationException($"Waiting for the gRPC credential of {username}."); }

        long credentialId;
        // The access row is written and saved in its own scope before the sync, which reads it
        // through other code.
        using (var updateScope = _scopeFactory.CreateScope())
        {
            var context = updateScope.ServiceProvider.GetRequiredService<AppDbContext>();
            credentialId = await AllowAdminCredentialAsync(context, username, instanceId, ct);
        }

        // The access is synced to the core, which creates the key.
        await WaitAliveAsync(instanceId, ct);
        var sync = await _credentialProvisioner.SyncInstanceAsync(instanceId, ct);
        // An unreachable instance fails the step. A reachable one is then checked for a key in the
        // stored row.
        if (!sync.Reachable) { throw new InvalidOperationException(sync.Error ?? "The instance isn't connected."); }

        using (var readScope = _scopeFactory.CreateScope())
        {
            var context = readScope.ServiceProvider.GetRequiredService<AppDbContext>();
            // Read in a fresh scope after the sync, so the stored key and error are the ones the
            // sync wrote.
            var access = await context.GrpcCredentialAccess.AsNoTracking()
                .Where(a => a.GrpcCredentialModelId == credentialId && a.AtherInstanceModelId == instanceId)
                .Select(a => new { a.ApiKey, a.LastError })
                .FirstOrDefaultAsync(ct);
            // A missing row and an empty key both fail the step, with the core's last error when
            // there is one.
            if (string.IsNullOrEmpty(access?.ApiKey))
            {
                throw new InvalidOperationException($"The core didn't create a key for {username}: {access?.LastError ?? "no key yet"}.");
            }
        }
        _logger.LogInformation("Deployment bootstrap: {User} can use instance {InstanceId}", username, instanceId);
    }

    // ---- Activation and waiting ----------------------------------------------

    private async Task ActivateConfigurationAsync(string configurationName,
        IReadOnlyList<DeploymentBootstrapStep> coreSteps, DeploymentBootstrapMarker marker, CancellationToken ct)
    {
        // The marker check for core steps happens inside the static overload before this callback
        // opens any scope.
        var result = await ActivateConfigurationAsync(coreSteps, marker, async () =>
        {
            using var scope = _scopeFactory.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
            var configurationId = await EnsureConfigurationAsync(context, configurationName, ct);
            return await scope.ServiceProvider.GetRequiredService<ConfigurationActivationService>().ActivateAsync(configurationId, null);
        });
        // Logged only after the static overload accepted the result as success or as no instances.
        _logger.LogInformation("Deployment bootstrap: activated the configuration {Configuration}: {Message}", configurationName, result.Message);
    }

    private async Task WaitAliveAsync(long instanceId, CancellationToken ct)
    {
        // 0 means this pass's register step did not set the id, so nothing can be waited for.
        if (instanceId is 0) { throw new InvalidOperationException("The core isn't registered."); }

        // Polls every 2 seconds for up to ReconnectTimeout. Example: a core that reconnects after
        // 30 seconds passes on about the sixteenth check.
        var deadline = DateTimeOffset.UtcNow + ReconnectTimeout;
        while (true)
        {
            var client = _instances.GetClient(instanceId);
            if (client is not null && client.IsAlive) { return; }
            // The deadline is checked only after a failed check, so a client that is already alive
            // always passes.
            if (DateTimeOffset.UtcNow > deadline) { throw new TimeoutException("Admin isn't connected to the core."); }
            await Task.Delay(TimeSpan.FromSeconds(2), ct);
        }
    }

    /// <summary>A fresh scope and context.</summary>
    private async Task WithContextAsync(Func<AppDbContext, Task> action)
    {
        using var scope = _scopeFactory.CreateScope();
        // The scope and its context are disposed once the action finishes or throws.
        await action(scope.ServiceProvider.GetRequiredService<AppDbContext>());
    }

    /// <summary>
    /// Blank or whitespace strings become null, and anything else is trimmed. Every ?? fallback for
    /// names in this class depends on this.
    /// </summary>
    private static string? Clean(string? value) => string.IsNullOrWhiteSpace(value) ? null : value.Trim();
}
