using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Startup;
using ValbeLia.WebServer.Services;

namespace ValbeLia;

public class Program
{
    public static void Main(string[] args)
    {
        // An atypical Main() that exits early if EF is in design-time mode to prevent
        // DbContexts from instantiating with another URI.  Otherwise if we instantiate
        // with a URI that fails, dotnet will die with a SocketException.
        if (EF.IsDesignTime)
            return;

        var builder = WebApplication.CreateBuilder(args);
        var dataPath = AppDataPaths.BasePath;

        // Prepared before configuration and service registration, since both are handed this path.
        AppBootstrap.PrepareDataDirectory(dataPath);

        HostSetup.AddSilverFishstickConfiguration(builder, dataPath);
        HostSetup.AddSilverFishstickHostAndLogging(builder);

        ServiceRegistration.AddValbeLias(builder, dataPath);
        builder.Services.AddSilverFishstickBackgroundWorkers(builder.Configuration);

        HttpsRedirect.AddSamePortHttpsRedirect(builder);

        var app = builder.Build();

        // Redirect services are added before Build and endpoints mapped after it, ahead of the
        // database and main pipeline.
        HttpsRedirect.UseHttpsRedirectEndpoints(app, app.Configuration);

        // Run is reached only after database initialisation returns.
        app.InitializeSilverFishstickDatabase();

        app.UseSilverFishstickPipeline();

        app.Run();
    }
}
