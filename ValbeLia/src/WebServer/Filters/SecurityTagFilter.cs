using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using ValbeLia.Models;
using ValbeLia.Security;

namespace ValbeLia.WebServer.Filters;

/// <summary>
/// Applies security tags to actions on one entity: the controller's name (less "Controller") is
/// the entity type and the action's <c>id</c> argument its key. A read (GET, HEAD) needs Read and
/// anything else Write after <see cref="AdminAuthorizationService.Capped"/>; less gives 403.
/// Administrators and untagged entities pass unchanged.
/// </summary>
public sealed class SecurityTagFilter : IAsyncActionFilter
{
    public async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
    {
        var user = context.HttpContext.User;
        if (context.ActionDescriptor is ControllerActionDescriptor action
            && context.ActionArguments.TryGetValue("id", out var id) && id is long or int
            && !user.IsInRole(AccessScope.AdministratorRole)
            && AdminPrincipal.From(user) is { } principal)
        {
            var db = context.HttpContext.RequestServices.GetRequiredService<AppDbContext>();
            var service = new AdminAuthorizationService(await AdminPolicyCache.GetAsync(db, context.HttpContext.RequestAborted));
            var method = context.HttpContext.Request.Method;
            var wanted = HttpMethods.IsGet(method) || HttpMethods.IsHead(method) ? AccessLevels.Read : AccessLevels.Write;
            var entityType = TagEntityTypes.Normalize(action.ControllerTypeInfo.Name);
            if (service.Capped(principal, entityType, id.ToString()!, wanted) < wanted)
            {
                context.Result = new ForbidResult();
                return;
            }
        }

        await next();
    }
}
