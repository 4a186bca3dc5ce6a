/*
 * Checks a user name and password against one configured LDAP directory server. SignIn refuses
 * blank input, then uses Connect to open a connection with the port, protocol version, timeout and
 * TLS settings. It picks bind credentials from the server kind and bind format, binds, and
 * searches under the base DN for the user's entry, display name and group names. LDAP and
 * directory-operation failures come back as a failed result with a message instead of an
 * exception.
 */
using System.DirectoryServices.Protocols;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Authentication;
using ValbeLia.Models;

namespace ValbeLia.Security;

/// <summary>What one admin directory can say about a name and password.</summary>
public sealed record DirectorySignInResult(bool Success, string? Error, string? UserDn, string? DisplayName, IReadOnlyList<string> Groups);

/// <summary>
/// Signs a user in against an admin directory: one connection, bind, then a search for
/// the user's entry, display name and groups.
/// </summary>
public static class AdminDirectorySignIn
{
    public static DirectorySignInResult SignIn(DirectoryServerModel server, string username, string password)
    {
        // This check runs before any connection; a password made only of spaces still passes it.
        if (string.IsNullOrWhiteSpace(username) || string.IsNullOrEmpty(password))
            return new DirectorySignInResult(false, "Enter a user name and password.", null, null, Array.Empty<string>());
        // Servers of this kind are never bound here and always get this failure.
        if (server.Kind == DirectoryServerKind.Entra)
            return new DirectorySignInResult(false, "This directory uses Microsoft Entra sign-in.", null, null, Array.Empty<string>());

        try {
            // The connection is disposed when the try block is left, including through the catch
            // clauses.
            using var connection = Connect(server);
            // Only Active Directory without a bind format uses the domain; every other case fills
            // in the bind template.
            if (server.Kind == DirectoryServerKind.ActiveDirectory && string.IsNullOrWhiteSpace(server.BindFormat)) {
                // Windows binds with Negotiate; elsewhere a simple bind with user@domain.
                connection.AuthType = OperatingSystem.IsWindows() ? AuthType.Negotiate : AuthType.Basic;
                connection.Credential = OperatingSystem.IsWindows()
                    ? new NetworkCredential(username, password, server.Domain)
                    : new NetworkCredential(string.IsNullOrWhiteSpace(server.Domain) ? username : $"{username}@{server.Domain}", password);
            }
            else {
                connection.AuthType = AuthType.Basic;
                // With no format, the escaped user name itself is the bind name.
                var format = string.IsNullOrWhiteSpace(server.BindFormat) ? "{0}" : server.BindFormat;
                // Both placeholders get the DN-escaped name, e.g.
                // "uid={user},ou=people,dc=example,dc=org".
                var bindUser = format.Replace("{user}", LdapFilter.EscapeDn(username), StringComparison.Ordinal)
                                 .Replace("{0}", LdapFilter.EscapeDn(username), StringComparison.Ordinal);
                connection.Credential = new NetworkCredential(bindUser, password);
            }
            // A rejected bind throws, and the catch clauses turn that into a failed result.
            connection.Bind();

            var activeDirectory = server.Kind == DirectoryServerKind.ActiveDirectory;
            // Here the name is filter-escaped rather than DN-escaped, because it goes into a
            // search filter; a configured filter takes the same two placeholders.
            var filter = string.IsNullOrWhiteSpace(server.UserFilter)
                ? activeDirectory
                    ? $"(&(sAMAccountName={LdapFilter.Escape(username)})(objectCategory=person)(objectClass=user))"
                    : $"(|(uid={LdapFilter.Escape(username)})(cn={LdapFilter.Escape(username)}))"
                : server.UserFilter.Replace("{user}", LdapFilter.Escape(username), StringComparison.Ordinal)
                                    .Replace("{0}", LdapFilter.Escape(username), StringComparison.Ordinal);
            // The search runs as the bound user over the whole subtree of the base DN and asks for
            // three attributes only.
            var response = (SearchResponse) connection.SendRequest(new SearchRequest(server.BaseDn, filter,
                SearchScope.Subtree, ["memberOf", "displayName", "cn"]));
            // Zero or several matches still count as a success because the bind worked, but
            // without DN, display name or groups.
            if (response.Entries.Count != 1)
                return new DirectorySignInResult(true, null, null, null, Array.Empty<string>());
            var entry = response.Entries[0];
            var groups = new List<string>();
            if (entry.Attributes["memberOf"] is { } memberOf)
                // Keep the CN of each group's DN.
                foreach (string dn in memberOf.GetValues(typeof(string)).OfType<string>()) {
                    // Only the first RDN is read, so "CN=Admins,OU=Groups,DC=example,DC=org"
                    // yields "Admins"; a leading non-CN RDN adds nothing.
                    string leaf = dn.Split(',')[0];
                    if (leaf.StartsWith("CN=", StringComparison.OrdinalIgnoreCase)) groups.Add(leaf[3..]);
                }
            // The display name falls back to cn and is null when neither attribute is present.
            return new DirectorySignInResult(true, null, entry.DistinguishedName,
                entry.Attributes["displayName"]?.GetValues(typeof(string)).OfType<string>().FirstOrDefault()
                    ?? entry.Attributes["cn"]?.GetValues(typeof(string)).OfType<string>().FirstOrDefault(),
                groups);
        }
        catch (LdapException x) when (x.ErrorCode == 49)
        {
            // Invalid credentials.
            return new DirectorySignInResult(false, "The user name or password is incorrect.", null, null, Array.Empty<string>());
        }
        catch (Exception x) when (x is LdapException or DirectoryOperationException)
        {
            // Other failures, such as an unreachable host or a refused search, report the server's
            // name and the exception message.
            return new DirectorySignInResult(false, $"Could not reach {server.Name}: {x.Message}", null, null, Array.Empty<string>());
        }
    }

    private static LdapConnection Connect(DirectoryServerModel server)
    {
        // A positive configured port wins; otherwise LDAPS uses 636, and plain and StartTLS use
        // 389.
        int port = server.Port > 0 ? server.Port
            : server.Transport is DirectoryServerTransport.Ldaps ? 636 : 389;
        var connection = new LdapConnection(new LdapDirectoryIdentifier(server.Host, port));
        connection.SessionOptions.ProtocolVersion = 3;
        // Referrals are returned rather than followed to other servers.
        connection.SessionOptions.ReferralChasing = ReferralChasingOptions.None;
        connection.Timeout = TimeSpan.FromSeconds(10);
        // With a CA certificate configured, the server's chain must build to exactly that
        // certificate instead of the machine store.
        if (server.Transport != DirectoryServerTransport.None && !string.IsNullOrWhiteSpace(server.CaCertificatePem)) {
            var ca = X509Certificate2.CreateFromPem(server.CaCertificatePem);
            connection.SessionOptions.VerifyServerCertificate = (_, certificate) =>
            {
                using var chain = new X509Chain();
                // Only the configured CA counts as a root, and revocation is not checked.
                chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
                chain.ChainPolicy.CustomTrustStore.Add(ca);
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                using var serverCertificate = new X509Certificate2(certificate);
                // The certificate is accepted only when the chain builds and its names match the
                // configured host.
                return chain.Build(serverCertificate) && serverCertificate.MatchesHostname(server.Host);
            };
        }
        if (server.Transport == DirectoryServerTransport.Ldaps)
            connection.SessionOptions.SecureSocketLayer = true;
        // The certificate callback is set above, before the StartTLS handshake starts, so it
        // applies to that handshake too.
        if (server.Transport == DirectoryServerTransport.StartTls)
            connection.SessionOptions.StartTransportLayerSecurity(null);
        return connection;
    }
}
