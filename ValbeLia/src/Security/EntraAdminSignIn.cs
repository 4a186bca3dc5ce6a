using System.Text;

using Microsoft.Identity.Client;

using ValbeLia.Models;

namespace ValbeLia.Security;

/// <summary>
/// Signing admins into BradaVik through a Microsoft Entra directory registration.
///
/// The registration's app (tenant id, client id, client secret) doubles as
/// the app sign-in uses: its Web platform and its <see cref="CallbackPath"/> must
/// both be registered in the Entra app.
///
/// Sign-in uses the authorization code flow with PKCE. The admin's groups and roles
/// are read from the returned ID token's claims.
/// </summary>
public static class EntraAdminSignIn
{
	public const string CallbackPath = "/api/Authentication/EntraCallback";

	/// <summary>
	/// Basic OpenID Connect only; nothing here calls Microsoft Graph.
	/// </summary>
	private static readonly string[] Scopes = ["openid", "profile", "email"];

	/// <summary>Why this registration can't do admin sign-in yet, or null if it can.</summary>
	public static string? Problem(DirectoryServerModel server)
	{
		if (server.Kind != DirectoryServerKind.Entra)
		{
			return "This directory is not a Microsoft Entra tenant.";
		}
		if (string.IsNullOrWhiteSpace(server.TenantId))
		{
			return "Enter the tenant ID.";
		}
		if (string.IsNullOrWhiteSpace(server.ClientId))
		{
			return "Enter the application (client) ID.";
		}
		if (string.IsNullOrWhiteSpace(server.ClientSecret))
		{
			return "BradaVik sign-in needs a client secret for this app registration.";
		}
		return null;
	}

	private static IConfidentialClientApplication App(DirectoryServerModel server, string redirectUri)
	{
		string host = string.IsNullOrWhiteSpace(server.AuthorityHost) ? "https://login.microsoftonline.com" : server.AuthorityHost.TrimEnd('/');
		if (!host.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
		{
			host = "https://" + host;
		}

		return ConfidentialClientApplicationBuilder.Create(server.ClientId.Trim())
			.WithClientSecret(server.ClientSecret)
			.WithAuthority($"{host}/{server.TenantId.Trim()}/v2.0", validateAuthority: true)
			.WithRedirectUri(redirectUri)
			.Build();
	}

	/// <summary>The Entra sign-in URL and the PKCE verifier to keep until the code comes back.</summary>
	public static async Task<(Uri Url, string Verifier)> AuthorizeUrlAsync(DirectoryServerModel server, string redirectUri, string state, CancellationToken ct)
	{
		IConfidentialClientApplication app = App(server, redirectUri);
		// Only the challenge goes into the URL. RedeemAsync must receive this same verifier, or
		// the code exchange is refused.
		Uri url = await app.GetAuthorizationRequestUrl(Scopes)
			.WithPkce(out string verifier)
			.WithExtraQueryParameters(new Dictionary<string, string> { ["state"] = state })
			.ExecuteAsync(ct);

		return (url, verifier);
	}

	/// <summary>
	/// Trades the returned authorization code for the admin's Entra identity.
	///
	/// Throws <see cref="InvalidOperationException"/> with a human-readable message
	/// when the token is from the wrong tenant or has no object ID.
	/// </summary>
	public static async Task<EntraIdentity> RedeemAsync(
		DirectoryServerModel server,
		string redirectUri,
		string code,
		string verifier,
		CancellationToken ct)
	{
		IConfidentialClientApplication app = App(server, redirectUri);
		AuthenticationResult result = await app.AcquireTokenByAuthorizationCode(Scopes, code)
			.WithPkceCodeVerifier(verifier)
			.ExecuteAsync(ct);

		List<(string Type, string Value)> claims = Payload(result.IdToken);
		// The first match wins, which for an array claim is its first element.
		string? Claim(string type) => claims.FirstOrDefault(c => c.Type == type).Value;

		// When the configured tenant is a GUID, an id token issued by any other tenant
		// must never pass as one of its admins.
		string? tenant = Claim("tid");
		// A missing tid claim also fails here when the tenant is a GUID. A tenant given as a name
		// skips the check entirely.
		if (!string.Equals(tenant, server.TenantId?.Trim(), StringComparison.OrdinalIgnoreCase)
			&& Guid.TryParse(server.TenantId, out _))
		{
			throw new InvalidOperationException("The token came from a different tenant.");
		}

		string objectId = Claim("oid") ?? throw new InvalidOperationException("The token has no object ID.");
		// The chain ends at the object ID, so the user name is never null.
		string userName = Claim("preferred_username") ?? Claim("upn") ?? Claim("email") ?? objectId;

		List<string> groups = claims.Where(c => c.Type == "groups").Select(c => c.Value).ToList();
		List<string> roles = claims.Where(c => c.Type == "roles").Select(c => c.Value).ToList();

		// Entra replaces the "groups" claim with these markers when the user has too many groups.
		bool overage = claims.Any(c => c.Type is "hasgroups" or "_claim_names");

		// When overage is true, groups may be empty or incomplete.
		return new EntraIdentity(objectId, userName, Claim("name"), groups, roles, overage);
	}

	/// <summary>The claims of a JWT, decoded (not validated — the token came over our own HTTPS exchange).</summary>
	public static List<(string Type, string Value)> Payload(string jwt)
	{
		string[] segments = jwt.Split('.');
		// Fewer than two segments throws here. Bad base64 or JSON in the payload throws from the
		// parse below.
		if (segments.Length < 2)
		{
			throw new InvalidOperationException("The ID token is malformed.");
		}

		// This turns base64url into base64 and pads to a multiple of 4, so a 10-character segment
		// gets 2 "=" and a 12-character one gets none.
		string base64 = segments[1].Replace('-', '+').Replace('_', '/');
		base64 = base64.PadRight(base64.Length + ((4 - (base64.Length % 4)) % 4), '=');

		using var doc = System.Text.Json.JsonDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(base64)));
		var list = new List<(string, string)>();
		foreach (System.Text.Json.JsonProperty prop in doc.RootElement.EnumerateObject())
		{
			if (prop.Value.ValueKind == System.Text.Json.JsonValueKind.Array)
			{
				foreach (System.Text.Json.JsonElement item in prop.Value.EnumerateArray())
				{
					// Arrays flatten to one pair per element, so two groups give two ("groups", …)
					// entries. Non-string values keep their raw JSON text, so the number 5 becomes
					// "5".
					list.Add((prop.Name, item.ValueKind == System.Text.Json.JsonValueKind.String ? item.GetString()! : item.GetRawText()));
				}
			}
			else
			{
				list.Add((prop.Name, prop.Value.ValueKind == System.Text.Json.JsonValueKind.String ? prop.Value.GetString()! : prop.Value.GetRawText()));
			}
		}
		return list;
	}
}
