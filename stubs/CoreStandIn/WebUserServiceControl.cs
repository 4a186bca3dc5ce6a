// CoreStandIn: the monitor tokens, panel sessions and directory sign-in test of the stand-in
// core's WebUserService. A monitor token is handed out and held for a minute (no panel serves the
// monitor socket it opens); no panel session runs here, so none is listed; a sign-in test binds to
// the directory servers the web panel was given, over LDAPS or StartTLS, and maps the user's
// groups to panel roles. See Program.cs.
using System.DirectoryServices.Protocols;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using ValbeLia.Protos;

namespace CoreStandIn;

public sealed partial class WebUserServiceImpl
{
    private static readonly TimeSpan MonitorTokenLifetime = TimeSpan.FromMinutes(1);

    public override Task<CreateMonitorTokenResponse> CreateMonitorToken(CreateMonitorTokenRequest request, ServerCallContext context)
    {
        var control = context.GetHttpContext().RequestServices.GetRequiredService<ControlState>();
        var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
        var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        var expires = now + (long)MonitorTokenLifetime.TotalMilliseconds;
        lock (control.Gate)
        {
            foreach (var spent in control.MonitorTokens.Where(t => t.Value.ExpiresUnixMs <= now).Select(t => t.Key).ToList())
                control.MonitorTokens.Remove(spent);
            control.MonitorTokens[token] = (request.RequestedBy, expires);
        }
        return Task.FromResult(new CreateMonitorTokenResponse { UserData = request.UserData, Token = token, ExpiresUnixMs = expires });
    }

    public override Task<GetWebPanelSessionsResponse> GetPanelSessions(Empty request, ServerCallContext context) =>
        Task.FromResult(new GetWebPanelSessionsResponse());

    /// <summary>Tries each directory server in turn; the first that signs the user in answers.</summary>
    public override Task<TestDirectorySignInResponse> TestDirectorySignIn(TestDirectorySignInRequest request, ServerCallContext context)
    {
        var response = new TestDirectorySignInResponse { UserData = request.UserData, Status = WebUserActionStatus.Fail };
        DirectoryConfig? config;
        lock (state.Gate) config = state.WebPanelDirectory?.Clone();
        var servers = config is not { Enabled: true } ? [] : config.Servers.Count > 0 ? config.Servers.ToList() : config.Host.Length == 0 ? [] :
        [
            new DirectoryServer
            {
                Name = config.Host, Kind = config.Kind, Domain = config.Domain, Host = config.Host, Port = config.Port, Transport = config.Transport,
                CaCertificatePem = config.CaCertificatePem, BaseDn = config.BaseDn, BindFormat = config.BindFormat, UserFilter = config.UserFilter,
                GroupRoles = { config.GroupRoles },
            },
        ];
        if (servers.Count == 0)
            response.Error = "This core has no directory server to sign in with.";
        else if (string.IsNullOrWhiteSpace(request.UserId) || request.Password.Length == 0)
            response.Error = "Enter a user name and password.";
        foreach (var server in response.Error.Length > 0 ? [] : servers)
            if (SignIn(server, request.UserId, request.Password, response))
                return Task.FromResult(response);
        return Task.FromResult(response);
    }

    private static bool SignIn(DirectoryServer server, string user, string password, TestDirectorySignInResponse response)
    {
        var activeDirectory = server.Kind == DirectoryKind.ActiveDirectory;
        try
        {
            var port = server.Port > 0 ? (int)server.Port : server.Transport == DirectoryTransport.Ldaps ? 636 : 389;
            using var connection = new LdapConnection(new LdapDirectoryIdentifier(server.Host, port)) { AuthType = AuthType.Basic, Timeout = TimeSpan.FromSeconds(10) };
            connection.SessionOptions.ProtocolVersion = 3;
            if (server.CaCertificatePem.Length > 0)
            {
                var ca = X509Certificate2.CreateFromPem(server.CaCertificatePem);
                connection.SessionOptions.VerifyServerCertificate = (_, certificate) =>
                {
                    using var chain = new X509Chain();
                    chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
                    chain.ChainPolicy.CustomTrustStore.Add(ca);
                    chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                    return chain.Build(new X509Certificate2(certificate));
                };
            }
            if (server.Transport == DirectoryTransport.Ldaps) connection.SessionOptions.SecureSocketLayer = true;
            else connection.SessionOptions.StartTransportLayerSecurity(null);
            var format = server.BindFormat.Length > 0 ? server.BindFormat : activeDirectory && server.Domain.Length > 0 ? "{0}@" + server.Domain : "{0}";
            connection.Credential = new NetworkCredential(format.Replace("{user}", user).Replace("{0}", user), password);
            connection.Bind();

            var escaped = string.Concat(user.Select(c => c is '\\' or '*' or '(' or ')' or '\0' ? $"\\{(int)c:x2}" : c.ToString()));
            var filter = server.UserFilter.Length > 0 ? server.UserFilter.Replace("{user}", escaped).Replace("{0}", escaped)
                : activeDirectory ? $"(sAMAccountName={escaped})" : $"(uid={escaped})";
            var found = (SearchResponse)connection.SendRequest(new SearchRequest(server.BaseDn, filter, SearchScope.Subtree, "memberOf"));
            response.Status = WebUserActionStatus.Success;
            response.Error = "";
            if (found.Entries.Count != 1) return true;
            var entry = found.Entries[0];
            response.UserDn = entry.DistinguishedName;
            var groups = (entry.Attributes["memberOf"]?.GetValues(typeof(string)).OfType<string>() ?? []).ToList();
            response.Groups.AddRange(groups);
            var names = groups.Concat(groups.Select(g => g.Split(',')[0]).Where(g => g.StartsWith("CN=", StringComparison.OrdinalIgnoreCase)).Select(g => g[3..]));
            response.RoleIds.AddRange(server.GroupRoles.Where(r => names.Contains(r.Group, StringComparer.OrdinalIgnoreCase)).SelectMany(r => r.RoleIds).Distinct());
            return true;
        }
        catch (LdapException e) when (e.ErrorCode == 49)
        {
            response.Error = "The user name or password is incorrect.";
        }
        catch (Exception e) when (e is LdapException or DirectoryOperationException or CryptographicException)
        {
            response.Error = $"Could not sign in at {server.Host}: {e.Message}";
        }
        return false;
    }
}
