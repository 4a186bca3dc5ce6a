/*
 * Builds the request pipeline in a fixed order. WebSockets and the /api cache default come first,
 * then static files, Swagger in development, and authentication and authorization. After those,
 * per-request middleware sets the gRPC caller and the admin partition scope from the authenticated
 * user, followed by session, controllers and the fallbacks. The caller and scope middleware must
 * sit after UseAuthentication so httpContext.User is populated. It must also sit before
 * MapControllers so that PartitionScope is set on the AppDbContext from RequestServices before
 * endpoints run. Unmatched /api paths get a JSON 404, and other unmatched paths get index.html for
 * client-side routing.
 */
using Grpc.Core;
using System.Data.Common;
using System.Reflection;
using MySqlConnector;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Builder;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Hosting.WindowsServices;
using Serilog;
using Serilog.Events;
using ValbeLia.Security;
using Swashbuckle.AspNetCore.SwaggerUI;
using Microsoft.Extensions.FileProviders;

namespace ValbeLia.Startup;

public static class Pipeline
{
    public static WebApplication UseSilverFishstickPipeline(this WebApplication app)
    {
        app.UseWebSockets(new WebSocketOptions
        {
            KeepAliveInterval = TimeSpan.FromMinutes(2),
        });
        // API responses default to no-store unless something downstream already set Cache-Control.
        // Using OnStarting lets response bodies remain streaming.
        app.Use(async (httpContext, next) =>
        {
            // StartsWithSegments matches whole segments, so "/api" and "/api/users" qualify but
            // "/apiary" does not.
            if (httpContext.Request.Path.StartsWithSegments("/api"))
            {
                httpContext.Response.OnStarting(() =>
                {
                    // The check runs when headers are about to be sent, so a Cache-Control value
                    // set later by a controller is kept.
                    if (!httpContext.Response.Headers.ContainsKey(Microsoft.Net.Http.Headers.HeaderNames.CacheControl))
                    {
                        httpContext.Response.Headers.CacheControl = "no-store";
                    }
                    return Task.CompletedTask;
                });
            }
            await next();
        });

        // Falls back to the current directory when no directory can be derived from the assembly
        // location.
        string executableDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? Directory.GetCurrentDirectory();
        string wwwrootPath = Path.Combine(executableDirectory, "wwwroot");
        Console.WriteLine($"Starting in path {wwwrootPath} for wwwroot");

        // Outside development, serve static files from the wwwroot next to the executable
        if (Directory.Exists(wwwrootPath) && !app.Environment.IsDevelopment())
        {
            app.Environment.WebRootPath = wwwrootPath;
            app.UseDefaultFiles(new DefaultFilesOptions
            {
                FileProvider = new PhysicalFileProvider(wwwrootPath),
                RequestPath = new PathString("")
            });
            app.UseStaticFiles(new StaticFileOptions
            {
                FileProvider = new PhysicalFileProvider(wwwrootPath),
                RequestPath = new PathString("")
            });
        }
        else
        {
            // Here the host's configured web root is used instead of the executable's folder.
            app.UseDefaultFiles();
            app.UseStaticFiles();
        }
        
        if (app.Environment.IsDevelopment())
        {
            // API documentation (dev only — never expose detailed schemas in production)
            app.UseSwagger();
            app.UseSwaggerUI();
        }

        app.UseAuthentication();
        app.UseAuthorization();

        app.Use(async (httpContext, next) =>
        {
            // Placed after authentication so the caller is derived from the signed-in identity
            // rather than an empty principal.
            GrpcCaller.Current = GrpcCaller.FromPrincipal(httpContext.User);
            await next();
        });

        // Translate the admin's visibility window into a database query filter.
        app.Use(async (httpContext, next) =>
        {
            var principal = AdminPrincipal.From(httpContext.User);
            // Local administrators hold the fixed LocalAdministrator role and are not scoped.
            if (principal is not null && (principal.UserId.HasValue || principal.ApiKeyId.HasValue) && !httpContext.User.IsInRole("LocalAdministrator"))
            {
                var context = httpContext.RequestServices.GetRequiredService<AppDbContext>();
                // Serve from the per-process policy snapshot.
                var snapshot = await AdminPolicyCache.GetAsync(context, httpContext.RequestAborted);
                // Setting the scope on the request's context means later queries through that
                // instance are filtered to these partitions.
                context.PartitionScope = new AdminAuthorizationService(snapshot).VisiblePartitions(principal);
            }
            await next();
        });

        app.UseSession();
        app.MapControllers();

        // Fall back for unmatched API requests with a JSON 404.
        app.MapFallback("/api/{**path}", context =>
        {
            context.Response.StatusCode = 404;
            context.Response.ContentType = "application/json";
            return context.Response.WriteAsync("{\"message\":\"Not found\"}");
        });


        // Map a fallback route that serves index.html so SPA routing works for unmatched routes
        if (Directory.Exists(wwwrootPath) && !app.Environment.IsDevelopment())
        {
            // index.html is checked on disk per request, so a missing file yields a plain-text 404
            // instead of an exception.
            app.MapFallback(async context =>
            {
                var indexPath = Path.Combine(wwwrootPath, "index.html");
                if (System.IO.File.Exists(indexPath))
                {
                    context.Response.ContentType = "text/html";
                    await context.Response.SendFileAsync(indexPath);
                }
                else
                {
                    context.Response.StatusCode = 404;
                    await context.Response.WriteAsync("index.html not found");
                }
            });
        }
        else
        {
            // Like the branch above, this fallback only matches paths without a file extension, so
            // missing assets still 404.
            app.MapFallbackToFile("index.html");
        }

        return app;
    }
}
