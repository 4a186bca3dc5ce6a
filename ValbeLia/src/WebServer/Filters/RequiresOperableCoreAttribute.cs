/*
 * Blocks controller actions aimed at a core that the instance manager reports as not operable.
 * Such requests get a 409 Conflict with an error code and a reason. Actions marked
 * AllowDisabledCore skip the check. The target core is read from an action argument named id.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using ValbeLia.WebServer.Services;

namespace ValbeLia.WebServer.Filters;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public sealed class RequiresOperableCoreAttribute : ActionFilterAttribute
{
    public override void OnActionExecuting(ActionExecutingContext context)
    {
        var allowDisabled = context.ActionDescriptor.EndpointMetadata
            .OfType<AllowDisabledCoreAttribute>()
            .Any();

        if (allowDisabled)
        {
            return;
        }

        // Only a long argument named exactly id is checked; any other type or name passes through
        // unchecked.
        if (!context.ActionArguments.TryGetValue("id", out var idValue) || idValue is not long instanceId)
        {
            return;
        }

        // GetService returns null when no manager is registered, and then every request proceeds.
        var quameniaInstanceManager = context.HttpContext.RequestServices.GetService<AtherInstanceManager>();
        if (quameniaInstanceManager is not null && !quameniaInstanceManager.IsOperable(instanceId))
        {
            var assessment = quameniaInstanceManager.GetAssessment(instanceId);
            // The fallback text applies when there is no assessment or it has no reason.
            var reason = assessment?.Reason ?? "This core is disabled due to a version mismatch with Admin.";
            context.Result = new ConflictObjectResult(new
            {
                error = "core_disabled",
                reason
            });
        }
    }
}

/// <summary>
/// Exempts one action; the class-level filter finds it through the endpoint metadata.
/// </summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
public sealed class AllowDisabledCoreAttribute : Attribute
{
}
