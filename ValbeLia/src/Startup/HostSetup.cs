/*
 * Two extension methods set up configuration and the hosting and logging pipeline on the web
 * application builder. The configuration method drops the default sources, adds the required
 * appsettings file and an optional one for the current environment, prints a debug view with
 * sensitive-looking values masked, and only then adds environment variables. Because of that
 * order, environment variables override the files but don't appear in the printout. The logging
 * method registers Windows service hosting, console, debug and event-log providers, and a global
 * Serilog logger. That logger always feeds an in-memory runtime log sink, and also writes a daily
 * rolling file when configuration enables it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Serilog;

namespace ValbeLia.Startup;

public static class HostSetup
{
	private static readonly string[] SensitiveKeyWords = ["password", "pwd", "secret", "token", "apikey", "connectionstring"];

	/// <summary>
	/// Replaces the default configuration sources with the appsettings files, then folds in
	/// environment variables (which win).
	/// </summary>
	public static WebApplicationBuilder AddSilverFishstickConfiguration(this WebApplicationBuilder builder, string basePath)
	{
		var config = builder.Configuration;
		// Clearing removes any sources the builder added by default, so only the sources added
		// below apply.
		config.Sources.Clear();
		config.AddJsonFile(AppBootstrap.AppSettingsPath(basePath), optional: false, reloadOnChange: true);
		config.AddJsonFile(Path.Join(basePath, $"appsettings.{builder.Environment.EnvironmentName}.json"), optional: true, reloadOnChange: true);
		Console.WriteLine("Loaded appsettings.json");
		// Masking goes by key path, so a value under "Db:ConnectionString" prints as ***.
		Console.WriteLine(builder.Configuration.GetDebugView(context => IsSensitive(context.Path) ? "***" : context.Value ?? ""));
		config.AddEnvironmentVariables();
		return builder;
	}

	/// <summary>
	/// This is a substring match on the whole path, so an unrelated key such as "Tokens:Lifetime"
	/// is masked as well.
	/// </summary>
	private static bool IsSensitive(string path) =>
		SensitiveKeyWords.Any(word => path.Contains(word, StringComparison.OrdinalIgnoreCase));

	public static WebApplicationBuilder AddSilverFishstickHostAndLogging(this WebApplicationBuilder builder)
	{
		var config = builder.Configuration;
		var env = builder.Environment;

		// The service name only matters when the process runs under the Windows service manager.
		builder.Host.UseWindowsService(options => options.ServiceName = "Quamenia Audio Service");
		builder.Services.Configure<HostOptions>(options => options.ShutdownTimeout = TimeSpan.FromSeconds(10));

		builder.Logging.AddConsole();
		builder.Logging.AddDebug();

		// A missing key reads as false, so file logging is off unless it is turned on.
		var fileEnabled = config.GetValue<bool>("Logging:File:Enabled");
		Serilog.ILogger? fileLogger = null;
		if (fileEnabled)
		{
			var filePath = config.GetValue<string?>("Logging:File:Path");
			// When no explicit path is given, choose an OS-appropriate default:
			//  - Windows  : %AppData%\<Application>
			//  - Linux    : /opt/bradavik/logs
			//  - macOS    : ~/Library/Logs/<Application>
			//  - Otherwise: <assembly directory>/logs
			if (filePath is null)
			{
				if (OperatingSystem.IsWindows())
				{
					var programData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
					// When the ApplicationData folder resolves empty, the Roaming path is built
					// from the user profile instead.
					if (string.IsNullOrEmpty(programData))
					{
						programData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "AppData", "Roaming");
					}

					filePath = Path.Combine(programData, env.ApplicationName);
				}
				else if (OperatingSystem.IsLinux())
				{
					filePath = Path.Combine("/opt", "bradavik", "logs");
				}
				else if (OperatingSystem.IsMacOS())
				{
					var userProfile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
					filePath = Path.Combine(userProfile, "Library", "Logs", env.ApplicationName);
				}
				else
				{
					var exeDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
						?? Directory.GetCurrentDirectory();
					filePath = Path.Combine(exeDir, "logs");
				}
			}

			// The configured or default path is treated as a directory and the file name is
			// appended to it; daily rolling then adds the date to this name.
			filePath = Path.Combine(filePath, "output-log.log");
			// Keeps at most 31 files of up to 1 GiB (1024 * 1024 * 1024 bytes) each; because
			// size-based rolling is off, a full file takes no more events until the next day's
			// file. Shared mode lets several processes write to the same file.
			fileLogger = new LoggerConfiguration()
				.WriteTo.File(
					path: filePath,
					rollingInterval: RollingInterval.Day,
					rollOnFileSizeLimit: false,
					fileSizeLimitBytes: 1024 * 1024 * 1024,
					retainedFileCountLimit: 31,
					outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
					shared: true)
				.CreateLogger();
		}
		// The global Serilog logger writes to the runtime log buffer, and to the log file when enabled.
		var runtimeLogs = new RuntimeLogsSink();
		var loggerConfiguration = new LoggerConfiguration()
			.WriteTo.Sink(runtimeLogs);
		if (fileLogger is not null)
		{
			// Nesting the file logger means each event reaches both the runtime sink and the file.
			loggerConfiguration.WriteTo.Logger(fileLogger);
		}
		Log.Logger = loggerConfiguration.CreateLogger();

		builder.Services.AddLogging(loggingBuilder =>
		{
			// With dispose: true, the provider disposes Log.Logger on shutdown, which flushes the
			// file sink.
			loggingBuilder.AddSerilog(dispose: true);
		});
		// Same instance the Serilog sink above feeds.
		builder.Services.AddSingleton(runtimeLogs);

		if (OperatingSystem.IsWindows())
		{
			builder.Logging.AddEventLog(new Microsoft.Extensions.Logging.EventLog.EventLogSettings
			{
				SourceName = env.ApplicationName,
				LogName = "ApplicationLogs"
			});
		}

		builder.Services.AddWindowsService();
		return builder;
	}
}
