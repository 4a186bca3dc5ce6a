using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using ValbeLia.Security;

namespace ValbeLia.WebServer.Filters;

/// <summary>
/// Turns <see cref="GrpcAccessDeniedException"/> into an HTTP 403 instead of the unhandled-exception
/// 500 it would otherwise become.
/// </summary>
public sealed class GrpcAccessDeniedFilter : IExceptionFilter
{
    public void OnException(ExceptionContext context)
    {
        if (context.Exception is not GrpcAccessDeniedException denied)
        {
            return;
        }

        // Only the exception message reaches the client, never the stack trace.
        context.Result = new ObjectResult(new { error = denied.Message })
        {
            StatusCode = StatusCodes.Status403Forbidden
        };
        // Marking the exception handled stops it from falling through to the 500 path.
        context.ExceptionHandled = true;
    }
}
