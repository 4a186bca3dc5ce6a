using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using ValbeLia.Services;

namespace ValbeLia.WebServer.Filters;

/// <summary>
/// Marks an action that changes a setting the active core of a redundancy group controls: on a
/// standby or witness it is refused with 409 and the message that names the core to change it on.
/// </summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
public sealed class RedundancyPrimaryOnlyAttribute(string instanceIdArgument = "id") : ActionFilterAttribute
{
    public override async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
    {
        if (context.ActionArguments.TryGetValue(instanceIdArgument, out var value) && value is long instanceId)
        {
            var db = context.HttpContext.RequestServices.GetRequiredService<AppDbContext>();
            var locked = await RedundancyClusterService.ReplicatedSettingLockAsync(db, instanceId, context.HttpContext.RequestAborted);
            if (locked is not null)
            {
                context.Result = new ConflictObjectResult(new { error = "redundancy_primary_only", reason = locked });
                return;
            }
        }
        await next();
    }
}
