/*
 * Action filter that runs a decorated action inside the admin caller scope and leaves that scope
 * when the action finishes.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using ValbeLia.Security;

namespace ValbeLia.WebServer.Filters;

/// <summary>
/// Runs the decorated controller's actions as <see cref="GrpcCaller.AdminUrn"/>.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public sealed class GrpcAsAdminAttribute : ActionFilterAttribute
{
    public override async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
    {
        // The using block ends the admin scope once next() completes, even when the action throws.
        using (GrpcCaller.AsAdmin())
        {
            await next();
        }
    }
}
