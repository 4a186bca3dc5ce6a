using System.Linq;

namespace ValbeLia.Security;

/// <summary>
/// The identity an authenticated admin session presents on the RPCs.
///
/// <see cref="Current"/> is held in an <see cref="System.Threading.AsyncLocal{T}"/>
/// established per request, so it holds for handlers whether they're sync or async,
/// without threading an HTTP context through every store.
/// </summary>
public sealed record GrpcCaller(bool IsLocalUser, string UserName, IReadOnlySet<string> Groups)
{
	private sealed class Restore(GrpcCaller? previous) : IDisposable
	{
		/// <summary>
		/// This restores the caller captured when AsAdmin ran, not whatever is current at dispose
		/// time.
		/// </summary>
		public void Dispose() => CurrentValue.Value = previous;
	}

	/// <summary>The caller of the RPC currently being handled, or null when there is none.</summary>
	public static GrpcCaller? Current
	{
		get => CurrentValue.Value;
		set => CurrentValue.Value = value;
	}

	/// <summary>Who an HTTP-authenticated principal represents on the RPCs, or null if nobody.</summary>
	public static GrpcCaller? FromPrincipal(System.Security.Claims.ClaimsPrincipal? principal)
	{
		// An unauthenticated principal, or one without a name, gives null.
		if (principal?.Identity?.IsAuthenticated != true || string.IsNullOrEmpty(principal.Identity.Name))
		{
			return null;
		}

		HashSet<string> groups = principal.FindAll(System.Security.Claims.ClaimTypes.Role).Select(c => c.Value).ToHashSet(StringComparer.OrdinalIgnoreCase);

		// A local administrator is flagged as such and carries no groups.
		bool local = groups.Contains("LocalAdministrator");
		// Roles are compared case-insensitively, so any casing of LocalAdministrator marks the
		// caller as local.
		return new GrpcCaller(local, principal.Identity.Name, local ? new HashSet<string>() : groups);
	}

	/// <summary>
	/// Clears the caller identity until the returned handle is disposed, so the
	/// work in between runs as an unrestricted administrator. The identity it was
	/// called with comes back afterwards.
	/// </summary>
	public static IDisposable AsAdmin()
	{
		GrpcCaller? previous = CurrentValue.Value;
		// AsAdmin is synchronous, so clearing the value stays visible to its caller's async flow.
		// Inside an async method, the change would vanish on return.
		CurrentValue.Value = null;
		return new Restore(previous);
	}

	private static readonly AsyncLocal<GrpcCaller?> CurrentValue = new();
}

/// <summary>
/// Thrown when an admin session's groups don't allow an operation.
/// </summary>
public sealed class GrpcAccessDeniedException(string message) : Exception(message);
