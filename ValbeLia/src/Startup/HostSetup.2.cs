/*
 * Sets up the host's configuration sources and its logging. Configuration is limited to
 * appsettings.json plus an optional per-environment file, both reloading on change, and the
 * resulting keys are printed. Logging combines the built-in console and debug providers, plus the
 * event log on Windows, with a Serilog logger. That logger always feeds a RuntimeLogsSink and can
 * also write daily rolling files. The host is also registered to run as a Windows service with a
 * 10-second shutdown timeout.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Serilog;

namespace ValbeLia.Startup;

public static class HostSetup
{
    public static WebApplicationBuilder AddSilverFishstickConfiguration(
        this WebApplicationBuilder builder,
        string basePath)
    {
        var configuration = builder.Configuration;

        // With the default sources removed, only the two files below supply settings; the
        // environment file is added last, so its values win.
        configuration.Sources.Clear();

        configuration.AddJsonFile(
            AppBootstrap.AppSettingsPath(basePath),
            optional: false,
            reloadOnChange: true);

        configuration.AddJsonFile(
            Path.Join(basePath, "appsettings." + builder.Environment.EnvironmentName + ".json")
            , optional: true
            , reloadOnChange: true);

        Console.WriteLine("Loaded appsettings.json");
        var configurationLoaded = builder.Configuration;
        // The debug view prints every key to the console, with each value masked.
        var debugView = configurationLoaded.GetDebugView(context => "***");
        Console.WriteLine(debugView);
        return builder;
    }

    public static WebApplicationBuilder AddSilverFishstickHostAndLogging(
        this WebApplicationBuilder builder)
    {
        var configuration = builder.Configuration;

        var environment = builder.Environment;

        builder.Host.UseWindowsService(options =>
        {
            options.ServiceName = "Quamenia Audio Service";
        });

        builder.Services.Configure<HostOptions>(options =>
        {
            options.ShutdownTimeout = TimeSpan.FromSeconds(10);
        });

        builder.Logging.AddConsole();
        builder.Logging.AddDebug();

        // Read from the configuration as it stands when this runs, so the file sources must be
        // added first for these keys to take effect.
        var fileLoggingEnabled = configuration.GetValue<bool>("Logging:File:Enabled");

        var loggerConfiguration = new LoggerConfiguration();

        if (fileLoggingEnabled)
        {
            var path = configuration.GetValue<string>("Logging:File:Path");

            // With no configured path, a per-platform directory is chosen. A configured path is
            // also treated as a directory, because a file name is appended to it below.
            if (path is null)
            {
                if (OperatingSystem.IsWindows())
                {
                    var programData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

                    // Falls back to UserProfile/AppData/Roaming when the special folder resolves
                    // to an empty string.
                    if (string.IsNullOrEmpty(programData))
                    {
                        programData = Path.Combine(
                            Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                            "AppData",
                            "Roaming");
                    }

                    path = Path.Combine(programData, environment.ApplicationName);
                }
                else if (OperatingSystem.IsLinux())
                {
                    path = Path.Combine("/opt", "bradavik", "logs");
                }
                else if (OperatingSystem.IsMacOS())
                {
                    var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

                    path = Path.Combine(home, "Library", "Logs", environment.ApplicationName);
                }
                else
                {
                    var baseDir = Path.GetDirectoryName(
                        System.Reflection.Assembly.GetExecutingAssembly().Location)
                        ?? Directory.GetCurrentDirectory();

                    path = Path.Combine(baseDir, "logs");
                }
            }

            path = Path.Combine(path, "output-log.log");

            // shared: true lets more than one process append to the same file, and a new file
            // starts each day.
            loggerConfiguration.WriteTo.File(path, rollingInterval: RollingInterval.Day, shared: true);
        }

        // The same sink instance is registered as a singleton below, so services can read what it
        // captures.
        var runtimeLogs = new RuntimeLogsSink();

        Log.Logger = loggerConfiguration
            .WriteTo.Sink(runtimeLogs)
            .CreateLogger();

        builder.Services.AddLogging(loggingBuilder =>
        {
            // dispose: true ties disposal of the static Serilog logger to the logging provider.
            loggingBuilder.AddSerilog(dispose: true);
        });

        builder.Services.AddSingleton(runtimeLogs);

        if (OperatingSystem.IsWindows())
        {
            builder.Logging.AddEventLog(settings =>
            {
                settings.SourceName = environment.ApplicationName;
                settings.LogName = "ApplicationLogs";
            });
        }

        builder.Services.AddWindowsService();

        return builder;
    }
}
