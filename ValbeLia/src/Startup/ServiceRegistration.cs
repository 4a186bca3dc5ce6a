using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Serialization;
using System.Threading.Channels;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using ValbeLia.ChannelModels;
using ValbeLia.Compatibility;
using ValbeLia.Drift;
using ValbeLia.Extensions;
using ValbeLia.Models;
using ValbeLia.Security;
using ValbeLia.Services;
using ValbeLia.Services.Archer;
using ValbeLia.Services.Autoscale;
using ValbeLia.Services.Licensing;
using ValbeLia.Services.LinkTest;
using ValbeLia.Services.Networking;
using ValbeLia.Services.Notifications;
using ValbeLia.Services.Notifications.Senders;
using ValbeLia.Services.Nmos;
using ValbeLia.Services.PanelUsers;
using ValbeLia.Services.Scheduler;
using ValbeLia.Services.Turn;
using ValbeLia.Services.Updates;
using ValbeLia.Services.WebPanel;
using ValbeLia.WebServer;
using ValbeLia.WebServer.Filters;
using ValbeLia.WebServer.Services;

namespace ValbeLia.Startup;

/// <summary>
/// Service registration shared by the hosts that serve the Admin REST surface, so every host runs from exactly
/// the same wiring.
/// </summary>
public static class ServiceRegistration
{
    public const string WorkersEnabledKey = "Workers:Enabled";

    /// <summary>
    /// basePath roots all on-disk state registered here: instance-id, keys/cookies, the secret
    /// cipher keys and the licence stores.
    /// </summary>
    public static WebApplicationBuilder AddValbeLias(this WebApplicationBuilder builder, string basePath)
    {
        var configuration = builder.Configuration;

        // System.Text.Json with string enums, named floating-point literals (NaN/Infinity), omit-null responses
        // and reference-cycle ignoring.
        builder.Services.AddControllers().AddJsonOptions(x =>
        {
            x.JsonSerializerOptions.Converters.Add(new JsonStringEnumConverter());
            // Without this, serialising NaN or Infinity throws. With it they are written as the
            // strings "NaN", "Infinity" and "-Infinity".
            x.JsonSerializerOptions.NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals;
            x.JsonSerializerOptions.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull;
            // A reference already being written is emitted as null instead of throwing, e.g. for
            // navigation properties that point back at their parent.
            x.JsonSerializerOptions.ReferenceHandler = ReferenceHandler.IgnoreCycles;
        });

        // The secret cipher protects secret columns; registered before anything that might use them.
        var cipher = new DataProtectionSecretCipher(basePath);
        SecretColumns.Cipher = cipher;
        SecretColumns.KeyLocation = cipher.KeyDirectory;

        // Register the application database.
        builder.Services.AddApplicationDatabase(configuration, basePath);

        builder.Services.AddControllers();
        builder.Services.AddEndpointsApiExplorer();
        builder.Services.AddSwaggerGen(options => options.SupportNonNullableReferenceTypes());
        builder.Services.AddScoped<LicenseVerificationService>();
        builder.Services.AddScoped<ILicenseVerifier, LicenseSpringAdapter>();
        builder.Services.AddSingleton<LicenseManagementService>();

        // Licensing client and its dependencies.
        builder.Services.AddLicensing(configuration);

        // The persistent licence-key store, resolved from the base path directly.
        builder.Services.AddSingleton(sp =>
            new LicenseKeyStore(basePath, configuration, sp.GetService<Microsoft.Extensions.Logging.ILogger<LicenseKeyStore>>()));

        // Air-gap selection store.
        builder.Services.AddSingleton(sp =>
            new AirGapSelectionStore(basePath, sp.GetService<Microsoft.Extensions.Logging.ILogger<AirGapSelectionStore>>()));

        // Last-good licence store.
        builder.Services.AddSingleton(sp =>
            new LastGoodLicenseStore(basePath, sp.GetService<Microsoft.Extensions.Logging.ILogger<LastGoodLicenseStore>>()));

        // Seat enforcement: the pinned Hardware ID and the remembered license allocation.
        builder.Services.AddSingleton(sp =>
            new HardwareIdPin(basePath, sp.GetService<Microsoft.Extensions.Logging.ILogger<HardwareIdPin>>()));
        builder.Services.AddSingleton(sp =>
            new LicenseAllocationStateStore(basePath, sp.GetService<Microsoft.Extensions.Logging.ILogger<LicenseAllocationStateStore>>()));
        builder.Services.AddScoped<LicenseAllocationService>();
        // Resync pacing: the debounce is a true singleton (one gate for the whole host).
        builder.Services.AddSingleton<LicenseResyncDebounce>();
        builder.Services.AddSingleton<ICoreLicenseLink, GrpcCoreLicenseLink>();
        builder.Services.AddSingleton<LicenseResyncService>();
        builder.Services.AddScoped<MasterLicenseSyncService>();
        builder.Services.AddScoped<LicenseCapabilityEnforcer>();
        builder.Services.AddScoped<LicenseProfileService>();
        builder.Services.AddHttpContextAccessor();
        builder.Services.AddScoped<IAccessScope, AccessScope>();
        builder.Services.AddScoped<PartitionService>();
        builder.Services.AddScoped<LicensePoolService>();

        // Session-count telemetry: the gRPC-backed probe, the shared usage memory and the pool worker.
        builder.Services.AddSingleton<ILicenseUsageProbe, GrpcLicenseUsageProbe>();
        builder.Services.AddSingleton<LicensePoolUsageMemory>();
        builder.Services.AddSingleton<LicensePoolWorker>();

        builder.Services.AddSingleton<IKubernetesCluster, KubernetesCluster>();
        builder.Services.AddSingleton<ICoreOnboarding, CoreOnboarding>();
        builder.Services.AddSingleton<IAdminAlerts, SystemEventAlerts>();
        builder.Services.AddSingleton<CoreProvisioner>();
        builder.Services.AddSingleton<AutoscalerService>();

        // Intra-mesh access, redundancy clusters, failover status, multicast observation and connection-path
        // resolution.
        builder.Services.AddScoped<IntrameshClusterService>();
        builder.Services.AddScoped<RedundancyClusterService>();
        builder.Services.AddSingleton<IFailoverStatusSource, FailoverStatusSource>();
        builder.Services.AddScoped<ActiveCoreResolver>();
        builder.Services.AddSingleton<IMulticastObservationSource, CoreMulticastObservationSource>();
        builder.Services.AddScoped<ConfigurationValidationService>();
        builder.Services.AddScoped<ConfigurationActivationService>();
        builder.Services.AddScoped<NetworkTopologyService>();

        // Licence propagation and its per-instance state.
        builder.Services.AddSingleton<LicensePropagationStateStore>();
        builder.Services.AddSingleton<LicensePropagationService>();

        builder.Services.AddSingleton<WebsocketsService>();
        builder.Services.AddSingleton(sp => new PtpModel(sp.GetRequiredService<WebsocketsService>()) { Synced = true });

        // Where Admin itself runs. A containerised service that only sees its own container believes it
        // has no network access, which looks identical to a genuine fault. The host operating system has
        // to come from the operator because Docker Desktop runs containers in a Linux VM on Windows and
        // macOS, so nothing the container can read distinguishes what it was actually started on.
        var hostEnvironment = HostEnvironment.Detect();
        // This runs while services are still being registered and no logger exists yet, so it
        // writes straight to the console.
        ReportHostEnvironment(hostEnvironment);
        builder.Services.AddSingleton(hostEnvironment);

        // Both worker flags start false, so status reports the workers as not running until
        // something sets them.
        builder.Services.AddSingleton(sp => new SystemStatusModel(sp
                .GetRequiredService<WebsocketsService>())
        { NetworkManagerWorkerRunning = false, GrpcWorkerRunning = false });
        // TryAdd leaves in place any TimeProvider registered earlier, such as a fake clock in
        // tests.
        builder.Services.TryAddSingleton(TimeProvider.System);

        // Notifications: a small HttpClient for the sender plugins, one of each plugin for the UI to list, and
        // the dispatcher that turns system events into message attempts.
        builder.Services.AddHttpClient("notifications", client => client.Timeout = TimeSpan.FromSeconds(15));
        // Resolving IEnumerable<INotificationSender> yields all seven senders in this order.
        // Resolving a single INotificationSender yields only the last one registered.
        builder.Services.AddSingleton<INotificationSender, TwilioSender>();
        builder.Services.AddSingleton<INotificationSender, VonageSender>();
        builder.Services.AddSingleton<INotificationSender, AwsSnsSender>();
        builder.Services.AddSingleton<INotificationSender, AwsEndUserMessagingSender>();
        builder.Services.AddSingleton<INotificationSender, SmtpSender>();
        builder.Services.AddSingleton<INotificationSender, MicrosoftGraphSender>();
        builder.Services.AddSingleton<INotificationSender, WebhookSender>();
        builder.Services.AddSingleton<NotificationDispatcher>();
        // Forwarding to the NotificationDispatcher singleton keeps the observer and the hosted
        // worker as one instance. Registering the type twice would create a second dispatcher that
        // never runs.
        builder.Services.AddSingleton<ISystemEventObserver>(sp => sp.GetRequiredService<NotificationDispatcher>());
        builder.Services.AddSingleton<SystemEventMonitor>();
        builder.Services.AddSingleton<GrpcWorker>();
        builder.Services.AddSingleton<QuameniaInstanceMdnsScanService>();

        // Channel from the instance controller to the gRPC worker: one writer, one reader.
        builder.Services.AddSingleton(Channel.CreateUnbounded<AtherInstanceControllerToGrpcWorker>(
            new UnboundedChannelOptions { SingleWriter = true, SingleReader = true }));
        builder.Services.AddSingleton<ChannelReader<AtherInstanceControllerToGrpcWorker>>(svc =>
            svc.GetRequiredService<Channel<AtherInstanceControllerToGrpcWorker>>().Reader);
        builder.Services.AddSingleton<ChannelWriter<AtherInstanceControllerToGrpcWorker>>(svc =>
            svc.GetRequiredService<Channel<AtherInstanceControllerToGrpcWorker>>().Writer);

        builder.Services.AddEndpointsApiExplorer();
        builder.Services.AddSwaggerGen();

        builder.Services.AddEndpointsApiExplorer();

        // Controller filters: gRPC access-denied handling and the security-tag filter.
        builder.Services.AddControllers();
        builder.Services.AddCors();
        // These filters run on every controller action. The later AddJsonOptions sets
        // PropertyNamingPolicy to null, so JSON property names keep their C# casing. That applies
        // on top of the string-enum, null-omitting and cycle settings made earlier.
        builder.Services.AddControllers(options =>
        {
            options.Filters.Add<GrpcAccessDeniedFilter>();
            options.Filters.Add<SecurityTagFilter>();
        }).AddJsonOptions(jsonOptions => jsonOptions.JsonSerializerOptions.PropertyNamingPolicy = null);

        // Web-panel login cookie: keys are persisted to the instance-private keys/cookies directory so the ticket survives a restart.
        var cookieSuffix = InstanceCookieSuffix(basePath);
        // The fixed application name and the persisted key directory keep existing login tickets
        // readable after a restart. Changing either makes every issued cookie undecryptable, so
        // all users must sign in again.
        builder.Services.AddDataProtection().SetApplicationName("BradaVik").PersistKeysToFileSystem(new DirectoryInfo(Path.Join(basePath, "keys", "cookies")));

        // Authentication/authorisation for the /api gate. Callers presenting an API key use the API-key scheme,
        // everyone else the session cookie; policies map to admin sections.
        builder.Services.AddAuthentication(options =>
        {
            // Requests carrying an API key go to the AdminApiKey scheme and all others to the
            // cookie scheme. Challenge and forbid always use the cookie scheme, so API-key callers
            // also get the JSON 401/403 bodies below.
            options.DefaultScheme = "AdminAuth";
            options.DefaultChallengeScheme = CookieAuthenticationDefaults.AuthenticationScheme;
            options.DefaultForbidScheme = CookieAuthenticationDefaults.AuthenticationScheme;
            options.DefaultSignInScheme = CookieAuthenticationDefaults.AuthenticationScheme;
        }).AddPolicyScheme("AdminAuth", "AdminAuth", options => options.ForwardDefaultSelector = context =>
            ApiKeyAuthenticationHandler.TokenFrom(context.Request) != null
                ? "AdminApiKey" : CookieAuthenticationDefaults.AuthenticationScheme).AddScheme<AuthenticationSchemeOptions, ApiKeyAuthenticationHandler>("AdminApiKey", _ => { }).AddCookie(CookieAuthenticationDefaults.AuthenticationScheme, options =>
        {
            options.Cookie.Name = ".BradaVik.Auth." + cookieSuffix;
            options.Cookie.HttpOnly = true;
            options.Cookie.IsEssential = true;
            // With sliding expiration the ticket is reissued once more than half of the 20 minutes
            // has passed. A user idle for 20 minutes is signed out, which matches the session idle
            // timeout below.
            options.ExpireTimeSpan = TimeSpan.FromMinutes(20);
            options.SlidingExpiration = true;
            // Cookie authentication redirects to a login page by default. Here the client gets a
            // JSON 401 instead, so API callers never receive a 302.
            options.Events.OnRedirectToLogin = context =>
            {
                context.Response.ContentType = "application/json";
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                return context.Response.WriteAsync("{\"message\":\"Not Authorized\"}");
            };
            options.Events.OnRedirectToAccessDenied = context =>
            {
                context.Response.ContentType = "application/json";
                context.Response.StatusCode = StatusCodes.Status403Forbidden;
                return context.Response.WriteAsync("{\"message\":\"Invalid Request\"}");
            };
        });
        builder.Services.AddSectionPolicies();

        // Web-panel session.
        builder.Services.AddDistributedMemoryCache();
        builder.Services.AddSession(options =>
        {
            options.Cookie.Name = ".BradaVik.Session." + cookieSuffix;
            options.IdleTimeout = TimeSpan.FromMinutes(20);
            options.Cookie.HttpOnly = true;
            options.Cookie.IsEssential = true;
        });

        builder.Services.AddSingleton<AtherInstanceManager>();
        builder.Services.AddSingleton<CoreCapabilityRegistry>();
        builder.Services.AddSingleton<SpeechModelTransferTracker>();

        // Remote update orchestration: release catalog, the install orchestrator and the self-update seam.
        builder.Services.AddHttpClient("QuameniaReleases", client => client.Timeout = TimeSpan.FromMinutes(30));
        builder.Services.AddSingleton<ReleaseCatalog>();
        builder.Services.AddSingleton<CoreUpdateOrchestrator>();
        builder.Services.AddSingleton<AdminSelfUpdater>();
        builder.Services.AddSingleton<ArcherNetworkChanges>();
        builder.Services.AddSingleton<ArcherFirmwareUpdates>();

        // Periodic release-catalog refresh in the background.
        builder.Services.AddHostedService<ReleaseRefreshWorker>();

        // Link test coordination.
        builder.Services.AddSingleton<ValbeLia.Services.LinkTest.LinkTestCoordinator>();

        // Drift detection: a background worker compares managed devices against the desired state.
        builder.Services.AddSingleton<ConfigurationDriftService>();
        // Hosted through the singleton so the drift service that runs is the same one injected
        // elsewhere.
        builder.Services.AddHostedService(sp => sp.GetRequiredService<ConfigurationDriftService>());
        builder.Services.AddSingleton<ConfigurationChangeInterceptor>();

        // gRPC credential provisioning, core certificates and the Admin identity.
        builder.Services.AddSingleton<GrpcCredentialProvisioner>();
        builder.Services.AddSingleton<CoreCertificateService>();
        // The hardware ID is read through a delegate each time it is needed, not at construction.
        // It is null when no ILicensingProvider is registered.
        builder.Services.AddSingleton(sp => new AdminIdentityService(
            sp.GetRequiredService<IServiceScopeFactory>(),
            () => sp.GetService<ILicensingProvider>()?.HardwareId,
            sp.GetRequiredService<ILogger<AdminIdentityService>>()));
        builder.Services.AddSingleton<CoreControllerService>();
        builder.Services.AddSingleton<CoreGrpcAuthService>();

        // License signing.
        builder.Services.AddSingleton<LicenseSigner>();

        // Web-panel authentication keys and exchange.
        builder.Services.AddSingleton<PanelAuthKeys>();
        builder.Services.AddSingleton<PanelAuthExchange>();
        
        builder.Services.AddSingleton<CoreAccessMonitor>();
        builder.Services.AddSingleton<AdminDirectoryService>();
        builder.Services.AddHostedService(sp => sp.GetRequiredService<AdminDirectoryService>());

        // Shared announcement resource.
        builder.Services.AddHostedService<AdminAnnouncementService>();
        builder.Services.AddSingleton<WebPanelService>();

        // TURN server host and the push of its settings.
        builder.Services.AddSingleton<TurnServerHost>();
        builder.Services.AddHostedService(sp => sp.GetRequiredService<TurnServerHost>());
        builder.Services.AddSingleton<TurnPushService>();

        // NAT/port-forward + proxy settings.
        builder.Services.AddSingleton<NetworkSettingsService>();
        builder.Services.AddHostedService(sp => sp.GetRequiredService<NetworkSettingsService>());

        // Presence of live-stream panel viewers.
        builder.Services.AddSingleton<LiveStreamViewers>();

        builder.Services.AddSingleton<InstanceInventoryRefresher>();

        // NMOS node directory and control.
        builder.Services.AddSingleton<ValbeLia.Services.Nmos.NmosNodeDirectory>();
        builder.Services.AddSingleton<ValbeLia.Services.Nmos.NmosControlService>();

        // Native scheduler: federation ingest.
        builder.Services.AddScoped<SchedulerFederationIngestService>();

        // Scheduler federation client and its HTTP client.
        builder.Services.AddScoped<SchedulerFederationClient>();
        // Requests made by federation clients give up after 10 seconds.
        builder.Services.AddHttpClient("SchedulerFederation", client => client.Timeout = TimeSpan.FromSeconds(10)).ConfigurePrimaryHttpMessageHandler(() => new HttpClientHandler());
        builder.Services.AddSingleton<SchedulerWorkerSignal>();
        // Scheduler event evaluation and orchestration.
        builder.Services.AddScoped<SchedulerEventService>();
        builder.Services.AddScoped<SchedulerEventOrchestrator>();
        builder.Services.AddScoped<SchedulerSiteService>();

        // Scheduler site guardrail.
        builder.Services.AddScoped<SchedulerFirewallService>();

        return builder;
    }

    /// <summary>
    /// Cookie suffix that separates this instance's auth and session cookies from other instances
    /// on the same host. Browsers do not separate cookies by port, so two instances sharing a host
    /// name would otherwise overwrite each other's cookies.
    /// </summary>
    private static string InstanceCookieSuffix(string basePath)
    {
        var path = Path.Join(basePath, "instance-id");
        try
        {
            if (File.Exists(path))
            {
                var existing = File.ReadAllText(path).Trim();
                // Only a non-empty, ASCII letters-and-digits value is reused, so the suffix is
                // always valid in a cookie name. Anything else in the file is replaced by a fresh
                // suffix.
                if (existing.Length > 0 && existing.All(char.IsAsciiLetterOrDigit))
                    return existing;
            }

            // The "N" format gives 32 hex digits with no hyphens, and the first 8 are kept, e.g.
            // "3f9a0c1b". That gives cookie names like ".BradaVik.Auth.3f9a0c1b".
            var suffix = Guid.NewGuid().ToString("N").Substring(0, 8);
            File.WriteAllText(path, suffix);
            return suffix;
        }
        catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
        {
            // If the file cannot be read or written, every such instance falls back to the same
            // ".BradaVik.Auth.default" and ".BradaVik.Session.default" names. Other exceptions
            // propagate and stop startup.
            return "default";
        }
    }

    /// <summary>
    /// The background workers that run the installed deployment, gated by <see cref="WorkersEnabledKey"/>.
    /// The shutdown signaller is hosted unconditionally (see <see cref="WebSocketShutdownService"/>).
    /// </summary>
    public static IServiceCollection AddSilverFishstickBackgroundWorkers(this IServiceCollection services, IConfiguration configuration)
    {
        // A missing key means workers run, and only an explicit false disables them. A value that
        // cannot be read as a boolean throws at startup.
        if (configuration.GetValue(WorkersEnabledKey, true))
        {
            // Licensing background work.
            services.AddLicensingBackgroundServices();
            // Hosting through the registered singleton makes the worker that runs the same
            // instance other services inject. With workers disabled these singletons can still be
            // resolved but are never started.
            services.AddHostedService(provider => provider.GetRequiredService<SystemEventMonitor>());

            // Notifications are an observer of the same SystemEventMonitor.
            services.AddHostedService(provider => provider.GetRequiredService<NotificationDispatcher>());

            services.AddHostedService(provider => provider.GetRequiredService<LicensePoolWorker>());
            services.AddHostedService(provider => provider.GetRequiredService<AutoscalerService>());
            services.AddHostedService(provider => provider.GetRequiredService<GrpcWorker>());

            services.AddHostedService<WebPanelHealthMonitor>();

            services.AddHostedService<SchedulerWorker>();

            services.AddHostedService<DeploymentBootstrap>();
        }
        else
        {
            Console.WriteLine("Background workers disabled (Workers:Enabled=false).");
        }

        // Shutdown signaller for the server's WebSocket connections on application stopping.
        services.AddHostedService<WebSocketShutdownService>();

        return services;
    }

    private static void ReportHostEnvironment(HostEnvironment environment)
    {
        // States not listed here print nothing.
        switch (environment.State)
        {
            case HostEnvironmentState.HostOsMissing:
                Console.WriteLine("WARNING: Running in a container without HOST_OS. " +
                                  "Add -e HOST_OS=linux, macos or windows to docker run " +
                                  "so Admin knows its host.");
                break;
            case HostEnvironmentState.HostOsUnrecognized:
                Console.WriteLine($"WARNING: HOST_OS=\"{environment.HostOsValue}\" isn't recognised. Use linux, macos or windows.");
                break;
            case HostEnvironmentState.LimitedNetworking:
                Console.WriteLine(environment.HostOs.GetValueOrDefault() == HostOperatingSystem.Linux
                    ? "WARNING: Running in a container without host networking. Core discovery and NMOS discovery won't find devices; run with --network host."
                    : $"WARNING: Running in a container on a {environment.HostOs} host. Docker Desktop keeps containers off the local network, so core discovery and NMOS discovery won't find devices.");
                break;
            case HostEnvironmentState.FullNetworking:
                Console.WriteLine("Running in a container on a Linux host with host networking.");
                break;
        }
    }

}
