using System.Net.Http;
using System.Net.Security;
using System.Text.Json.Serialization;
using System.Threading.Channels;
using BradaVik.Presentation.Controllers;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Http;
using ValbeLia.Extensions;
using ValbeLia.Models;
using ValbeLia.Security;
using ValbeLia.Services;
using ValbeLia.Services.Autoscale;
using ValbeLia.Services.Licensing;
using ValbeLia.Services.Notifications;
using ValbeLia.Services.Notifications.Senders;
using ValbeLia.Services.Updates;
using ValbeLia.Services.WebPanel;
using ValbeLia.Services.Nmos;
using ValbeLia.Compatibility;
using ValbeLia.Drift;
using ValbeLia.Services.LinkTest;
using ValbeLia.Services.Scheduler;
using ValbeLia.WebServer;
using ValbeLia.WebServer.Filters;
using ValbeLia.WebServer.Services;
using ValbeLia.ChannelModels;
using Swashbuckle.AspNetCore.SwaggerGen;


namespace ValbeLia.Startup;

public static class ServiceRegistration
{
    public const string WorkersEnabledKey = "Workers:Enabled";

    public static WebApplicationBuilder AddValbeLias(this WebApplicationBuilder builder, string basePath)
    {
        var configuration = builder.Configuration;

        builder.Services.AddControllers().AddJsonOptions(x =>
        {
            x.JsonSerializerOptions.Converters.Add(new JsonStringEnumConverter());
            x.JsonSerializerOptions.NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals;
            x.JsonSerializerOptions.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull;
            x.JsonSerializerOptions.ReferenceHandler = ReferenceHandler.IgnoreCycles;
        });

        // Column-protection for the secret columns, configured before AddApplicationDatabase.
        SecretColumns.Cipher = new DataProtectionSecretCipher(basePath);
        builder.Services.AddApplicationDatabase(configuration, basePath);

        // Add services to the container.
        builder.Services.AddControllers(); // Required for controller-based APIs
        builder.Services.AddEndpointsApiExplorer(); // Required for Swagger to discover endpoints
        builder.Services.AddSwaggerGen(options => { options.SupportNonNullableReferenceTypes(); });
        builder.Services.AddScoped<LicenseVerificationService>();
        builder.Services.AddScoped<ILicenseVerifier, LicenseSpringAdapter>();
        builder.Services.AddSingleton<LicenseManagementService>();
        builder.Services.AddLicensing(configuration);

        builder.Services.AddSingleton(sp => new LicenseKeyStore(basePath, configuration,
            sp.GetService<ILogger<LicenseKeyStore>>()));
        builder.Services.AddSingleton(sp => new AirGapSelectionStore(basePath,
            sp.GetService<ILogger<AirGapSelectionStore>>()));
        builder.Services.AddSingleton(sp => new LastGoodLicenseStore(basePath,
            sp.GetService<ILogger<LastGoodLicenseStore>>()));

        // License allocations (last granted values).
        builder.Services.AddSingleton(sp => new LicenseAllocationStateStore(basePath,
            sp.GetService<ILogger<LicenseAllocationStateStore>>()));
        builder.Services.AddScoped<LicenseAllocationService>();
        builder.Services.AddScoped<MasterLicenseSyncService>();
        builder.Services.AddScoped<LicenseCapabilityEnforcer>();
        builder.Services.AddScoped<LicenseProfileService>();
        builder.Services.AddScoped<LicensePoolService>();
        builder.Services.AddSingleton<ILicenseUsageProbe, GrpcLicenseUsageProbe>();
        builder.Services.AddSingleton<LicensePoolUsageMemory>();
        builder.Services.AddSingleton<LicensePoolWorker>();

        // Cloud autoscaling: the cluster client, onboarding, alerts and the provisioner.
        // Singletons because the worker + controllers all need them.
        builder.Services.AddSingleton<IKubernetesCluster, KubernetesCluster>();
        builder.Services.AddSingleton<ICoreOnboarding, CoreOnboarding>();
        builder.Services.AddSingleton<IAdminAlerts, SystemEventAlerts>();
        builder.Services.AddSingleton<CoreProvisioner>();
        builder.Services.AddSingleton<AutoscalerService>();
        builder.Services.AddScoped<IntrameshClusterService>();
        builder.Services.AddScoped<RedundancyClusterService>();
        builder.Services.AddScoped<NetworkTopologyService>();

        // Licence propagation state and service.
        builder.Services.AddSingleton<LicensePropagationStateStore>();
        builder.Services.AddSingleton<LicensePropagationService>();

        builder.Services.AddSingleton<WebsocketsService>();

        builder.Services.AddSingleton(sp => new PtpModel(sp.GetRequiredService<WebsocketsService>()) { Synced = true });

        // Detect the host environment once, up front, and register the result so
        // that everything that cares about it reads the same snapshot instead of
        // re-deriving it.
        var hostEnvironment = HostEnvironment.Detect();
        ReportHostEnvironment(hostEnvironment);
        builder.Services.AddSingleton(hostEnvironment);

        builder.Services.AddSingleton(sp => new SystemStatusModel(sp.GetRequiredService<WebsocketsService>())
            { NetworkManagerWorkerRunning = false, GrpcWorkerRunning = false });
        builder.Services.TryAddSingleton(TimeProvider.System);

        // Named HttpClient for outbound notifications.
        builder.Services.AddHttpClient("notifications", client => client.Timeout = TimeSpan.FromSeconds(15));
        builder.Services.AddSingleton<INotificationSender, TwilioSender>();
        builder.Services.AddSingleton<INotificationSender, VonageSender>();
        builder.Services.AddSingleton<INotificationSender, AwsSnsSender>();
        builder.Services.AddSingleton<INotificationSender, AwsEndUserMessagingSender>();
        builder.Services.AddSingleton<INotificationSender, SmtpSender>();
        builder.Services.AddSingleton<INotificationSender, MicrosoftGraphSender>();
        builder.Services.AddSingleton<INotificationSender, WebhookSender>();
        builder.Services.AddSingleton<NotificationDispatcher>();
        builder.Services.AddSingleton<ISystemEventObserver>(sp =>
            sp.GetRequiredService<NotificationDispatcher>());
        builder.Services.AddSingleton<SystemEventMonitor>();
        builder.Services.AddSingleton<GrpcWorker>();
        builder.Services.AddSingleton<QuameniaInstanceMdnsScanService>();

        // Unbounded channel, we never want to disconnect admin from the grpc worker
        // as it is used for both admin communication with cores and cores communicating events to admin  
        var channel = Channel.CreateUnbounded<QuameniaInstanceControllerToGrpcWorker>(
            new UnboundedChannelOptions
            {
                SingleWriter = true, // We're SingleWriter unless we make the Grpc Worker concurrent
                SingleReader = true // We're always SingleReader
            });


        builder.Services.AddSingleton<Channel<QuameniaInstanceControllerToGrpcWorker>>(channel);
        builder.Services.AddSingleton(svc => svc.GetRequiredService<Channel<QuameniaInstanceControllerToGrpcWorker>>()
            .Reader);
        builder.Services.AddSingleton(svc => svc.GetRequiredService<Channel<QuameniaInstanceControllerToGrpcWorker>>()
            .Writer);

        builder.Services.AddEndpointsApiExplorer();
        builder.Services.AddSwaggerGen();
        builder.Services.AddEndpointsApiExplorer();
        builder.Services.AddControllers();

        builder.Services.AddCors();
        builder.Services.AddControllers(options => { options.Filters.Add<GrpcAccessDeniedFilter>(); })
            .AddJsonOptions(jsonOptions =>
                jsonOptions.JsonSerializerOptions.PropertyNamingPolicy = null); // Turn Off Pascal Case In Transformed Jsons

        // Persisted so sign-ins stay valid across restarts - a rolling update (a new
        // pod replacing the old) or an Quamenia Core upgrade that restarts Admin in place.
        // Without it the data-protection keys are minted per process and in memory, so
        // every restart invalidates the admin's cookie. The keys live under
        // <basePath>/keys/cookies. Each instance keeps its own ring in its own
        // directory, so co-hosted instances on the one machine never share keys or a
        // cookie.
        var cookieSuffix = InstanceCookieSuffix(basePath);

        builder.Services.AddDataProtection()
            .SetApplicationName("BradaVik")
            .PersistKeysToFileSystem(new DirectoryInfo(
                Path.Join(basePath, "keys", "cookies")));

        builder.Services.AddAuthentication("Cookies")
            .AddCookie(options =>
            {
                options.Cookie.Name = ".BradaVik.Auth." + cookieSuffix;
                options.Cookie.HttpOnly = true;
                options.Cookie.IsEssential = true;
                options.ExpireTimeSpan = TimeSpan.FromMinutes(20);
                options.SlidingExpiration = true;

                options.Events.OnRedirectToLogin = context =>
                {
                    context.Response.ContentType = "application/json";
                    context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    return context.Response.WriteAsync(
                        "{\"message\":\"Not Authorized\"}");
                };
                options.Events.OnRedirectToAccessDenied = context =>
                {
                    context.Response.ContentType = "application/json";
                    context.Response.StatusCode = StatusCodes.Status403Forbidden;
                    return context.Response.WriteAsync(
                        "{\"message\":\"Invalid Request\"}");
                };
            });

        AuthorizationPolicies.Policies.ForEach(policyName =>
        {
            builder.Services.AddAuthorizationBuilder()
                .AddPolicy(policyName + "_Read",
                    policy =>
                    {
                        policy.RequireClaim(policyName,
                            AccessLevels.Read.ToString(),
                            AccessLevels.Write.ToString());
                    })
                .AddPolicy(policyName + "_Write",
                    policy => { policy.RequireClaim(policyName, AccessLevels.Write.ToString()); });
        });

        builder.Services.AddDistributedMemoryCache();

        builder.Services.AddSession(options =>
        {
            // The session cookie gets the same per-instance name as the auth cookie, for the
            // same reason.
            options.Cookie.Name = ".BradaVik.Session." + cookieSuffix;
            options.IdleTimeout = TimeSpan.FromMinutes(20);
            options.Cookie.HttpOnly = true;
            options.Cookie.IsEssential = true;
        });


        builder.Services.AddSingleton<QuameniaInstanceManager>();
        builder.Services.AddSingleton<CoreCapabilityRegistry>();
        builder.Services.AddSingleton<SpeechModelTransferTracker>();

        // Outbound downloads of release archives. The 30-minute timeout allows for a
        // large archive on a slow link.
        builder.Services.AddHttpClient("QuameniaReleases", client =>
        {
            client.Timeout = TimeSpan.FromMinutes(30);
        });

        builder.Services.AddSingleton<ReleaseCatalog>();
        builder.Services.AddSingleton<CoreUpdateOrchestrator>();
        builder.Services.AddSingleton<AdminSelfUpdater>();
        builder.Services.AddHostedService<ReleaseRefreshWorker>();

        // Quality-of-service link testing coordinator.
        builder.Services.AddSingleton<LinkTestCoordinator>();

        // Configuration drift detection.
        builder.Services.AddSingleton<ConfigurationDriftService>();
        builder.Services.AddHostedService(sp => sp.GetRequiredService<ConfigurationDriftService>());
        builder.Services.AddSingleton<ConfigurationChangeInterceptor>();
        builder.Services.AddSingleton<GrpcCredentialProvisioner>();
        builder.Services.AddSingleton<CoreCertificateService>();
        // The admin's own identity; the hardware id is looked up lazily from the licensing provider.
        builder.Services.AddSingleton(sp => new AdminIdentityService(
            sp.GetRequiredService<IServiceScopeFactory>(),
            () => sp.GetService<ValbeLia.Services.Licensing.ILicensingProvider>()?.HardwareId,
            sp.GetRequiredService<ILogger<AdminIdentityService>>()));
        builder.Services.AddSingleton<CoreControllerService>();
        builder.Services.AddSingleton<LicenseSigner>();
        builder.Services.AddSingleton<CoreAccessMonitor>();
        builder.Services.AddSingleton<AdminDirectoryService>();
        builder.Services.AddHostedService(sp => sp.GetRequiredService<AdminDirectoryService>());
        builder.Services.AddHostedService<AdminAnnouncementService>();

        builder.Services.AddSingleton<WebPanelService>();

        // Presence registry for the web-panel live passthroughs.
        builder.Services.AddSingleton<WebServer.Services.LiveStreamViewers>();

        builder.Services.AddSingleton<InstanceInventoryRefresher>();

        builder.Services.AddSingleton<NmosNodeDirectory>();
        builder.Services.AddSingleton<NmosControlService>();

        // External clustered scheduler integration.
        builder.Services.AddScoped<SchedulerFederationIngestService>();
        builder.Services.AddScoped<SchedulerFederationClient>();
        builder.Services.AddHttpClient("SchedulerFederation", client =>
        {
            client.Timeout = TimeSpan.FromSeconds(10);
        }).ConfigurePrimaryHttpMessageHandler(() => new HttpClientHandler
        {
            // Operators point this at whatever they run; its certificate must
            // validate against a CA the host trusts (internal CAs go in the
            // system trust store).
            ServerCertificateCustomValidationCallback = (_, _, _, errors) => errors == SslPolicyErrors.None
        });
        builder.Services.AddSingleton<SchedulerWorkerSignal>();
        builder.Services.AddScoped<SchedulerEventService>();
        builder.Services.AddScoped<SchedulerEventOrchestrator>();
        builder.Services.AddScoped<SchedulerSiteService>();
        builder.Services.AddScoped<SchedulerFirewallService>();

        return builder;
    }

    // Auth cookies all carry the same default name, so two Admin instances that
    // happen to share a browser profile - or the localhost:7176 and
    // localhost:9182 in the device browser - read and clobber each other's
    // sign-in. Scope the name to the instance's directory. The id is minted once
    // as plain ASCII in instance-id there and reused on later boots, and cookie
    // names must be RFC 7230 tokens - hence not a GUID's raw external form.
    static string InstanceCookieSuffix(string basePath)
    {
        var idFile = Path.Join(basePath, "instance-id");

        try
        {
            if (File.Exists(idFile))
            {
                var existing = File.ReadAllText(idFile).Trim();

                if (existing.Length > 0 && existing.All(char.IsAsciiLetterOrDigit))
                    return existing;
            }

            var minted = Guid.NewGuid().ToString("N")[..8];

            File.WriteAllText(idFile, minted);

            return minted;
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
        {
            return "default"; // authentication must never hinge on file state
        }
    }

    public static IServiceCollection AddSilverFishstickBackgroundWorkers(this IServiceCollection services,
        IConfiguration configuration)
    {
        if (configuration.GetValue(WorkersEnabledKey, true))
        {
            services.AddLicensingBackgroundServices();
            services.AddHostedService(provider => provider.GetRequiredService<SystemEventMonitor>());
            services.AddHostedService(provider => provider.GetRequiredService<NotificationDispatcher>());
            services.AddHostedService(provider => provider.GetRequiredService<LicensePoolWorker>());
            services.AddHostedService(provider => provider.GetRequiredService<AutoscalerService>());
            services.AddHostedService(provider => provider.GetRequiredService<GrpcWorker>());
            services.AddHostedService<WebPanelHealthMonitor>();
            services.AddHostedService<SchedulerWorker>();
        }
        else
            Console.WriteLine("Background workers disabled (Workers:Enabled=false).");

        // Registered outside the conditional, whether or not the workers are enabled.
        services.AddHostedService<WebServer.Services.WebSocketShutdownService>();

        return services;
    }

    /// <summary>
    ///     Say what the detected host environment means, so a misconfigured container is
    ///     obvious at startup instead of appearing later as "no cores found".
    /// </summary>
    private static void ReportHostEnvironment(HostEnvironment environment)
    {
        switch (environment.State)
        {
            case HostEnvironmentState.HostOsMissing:
                Console.WriteLine(
                    "WARNING: Running in a container without HOST_OS. " +
                    "Add -e HOST_OS=linux, macos or windows to docker run " +
                    "so Admin knows its host.");
                break;

            case HostEnvironmentState.HostOsUnrecognized:
                Console.WriteLine(
                    $"WARNING: HOST_OS=\"{environment.HostOsValue}\" isn't " +
                    "recognised. Use linux, macos or windows.");
                break;

            case HostEnvironmentState.LimitedNetworking:
                Console.WriteLine(environment.HostOs == HostOperatingSystem.Linux
                    ? "WARNING: Running in a container without host networking. Core discovery and " +
                      "NMOS discovery won't find devices; run with --network host."
                    : $"WARNING: Running in a container on a {environment.HostOs} host. Docker " +
                      "Desktop keeps containers off the local network, so core discovery and NMOS " +
                      "discovery won't find devices.");
                break;

            case HostEnvironmentState.FullNetworking:
                Console.WriteLine("Running in a container on a Linux host with host networking.");
                break;
        }
    }
}
