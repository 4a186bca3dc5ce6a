/*
 * Exposes an HTTP API for listing, creating, updating, deleting and test-signing-in against
 * directory records, which are either LDAP-style servers (including Active Directory) or Microsoft
 * Entra tenants. Every write runs Validate first and then Apply, saves through AppDbContext, and
 * only after saving calls AdminPolicyCache.Invalidate so later policy reads see the change. When a
 * write adds, removes or touches a directory flagged for panel users, the gRPC worker then pushes
 * web panel users to all instances. The test endpoint signs in with typed credentials and maps the
 * returned groups to admin group names through the cached policy.
 */
using ValbeLia;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Security;
using ValbeLia.WebServer.DataTransferObjects;
using Microsoft.AspNetCore.Mvc;
using System.Security.Cryptography.X509Certificates;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using System.Threading;

namespace ValbeLia.WebServer.Controllers
{
    /// <summary>
    /// Lets an administrator manage the directories BradaVik signs users in
    /// against.
    /// </summary>
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class DirectoryServerController : ControllerBase
    {
        /// <summary>
        /// Database context for every read and write; edits made to tracked entities are persisted
        /// by SaveChangesAsync.
        /// </summary>
        private readonly AppDbContext _context;
        /// <summary>
        /// Pushes web panel users to all instances; awaited after any change involving a directory
        /// used for panel users.
        /// </summary>
        private readonly GrpcWorker _grpcWorker;

        public DirectoryServerController(AppDbContext context, GrpcWorker grpcWorker)
        {
            _context = context;
            _grpcWorker = grpcWorker;
        }

        [Authorize(Policy = "UserSettings_Read")]
        [HttpGet]
        public async Task<ActionResult<List<DirectoryServerDto>>> GetItems(CancellationToken ct)
        {
            // Read-only, so tracking is skipped; ties in SortOrder fall back to alphabetical order
            // by Name.
            var servers = await _context.DirectoryServer.AsNoTracking()
                .OrderBy(s => s.SortOrder).ThenBy(s => s.Name)
                .ToListAsync(ct);

            return servers.Select(ToDto).ToList();
        }

        [Authorize(Policy = "UserSettings_Write")]
        [HttpPost]
        public async Task<ActionResult<DirectoryServerDto>> PostItem([FromBody] DirectoryServerDto dto, CancellationToken ct)
        {
            // A new record has no stored secret, so an Entra directory used for admin sign-in must
            // carry one in this request.
            var error = Validate(dto, existingSecret: false);
            if (error != null) return BadRequest(error);

            // Refused with Conflict when the LDAP or Entra feature is hidden in settings; input
            // errors are reported before this.
            var blocked = await FeatureBlocked(dto.Kind, ct);
            if (blocked != null) return Conflict(blocked);

            // Appends after the current last entry; the nullable cast makes MaxAsync yield null on
            // an empty table, so the first directory gets 1, and a table whose highest order is 3
            // gives 4.
            var nextOrder = (await _context.DirectoryServer.MaxAsync(s => (int?)s.SortOrder, ct) ?? 0) + 1;

            // The key is left null for the database to assign; ToDto later reads Id!.Value, which
            // relies on SaveChangesAsync having filled it in.
            var server = new DirectoryServerModel { Id = null, Name = dto.Name.Trim(), SortOrder = nextOrder };
            Apply(server, dto);
            _context.DirectoryServer.Add(server);
            await _context.SaveChangesAsync(ct);
            // Cleared after the save, so the next AdminPolicyCache.GetAsync reads the new
            // directory.
            AdminPolicyCache.Invalidate();

            await SyncIfPanel(server);
            return ToDto(server);
        }

        [Authorize(Policy = "UserSettings_Write")]
        [HttpPut("{id:long}")]
        public async Task<ActionResult<DirectoryServerDto>> PutItem(long id, [FromBody] DirectoryServerDto dto, CancellationToken ct)
        {
            // Loaded with tracking so the edits made by Apply are written by SaveChangesAsync.
            var server = await _context.DirectoryServer.FirstOrDefaultAsync(s => s.Id == id, ct);
            if (server == null) return NotFound();

            // Apply writes only the fields of the record's kind, so the stored kind must match the
            // request.
            if (dto.Kind != server.Kind)
                return BadRequest("A directory's kind can't change. Add a new one instead.");

            // When a secret is already stored, the request may omit ClientSecret and the stored
            // one is kept.
            var error = Validate(dto, existingSecret: !string.IsNullOrEmpty(server.ClientSecret));
            if (error != null) return BadRequest(error);

            // Read before Apply so that switching UseForPanelUsers off still triggers a panel
            // sync.
            var wasPanel = server.UseForPanelUsers;
            Apply(server, dto);
            await _context.SaveChangesAsync(ct);
            AdminPolicyCache.Invalidate();

            if (wasPanel || server.UseForPanelUsers)
                await _grpcWorker.SyncWebPanelUsersToAllInstancesNow();

            return ToDto(server);
        }

        [Authorize(Policy = "UserSettings_Write")]
        [HttpDelete("{id:long}")]
        public async Task<IActionResult> DeleteItem(long id, CancellationToken ct)
        {
            var server = await _context.DirectoryServer.FirstOrDefaultAsync(s => s.Id == id, ct);
            if (server == null) return NotFound();

            // Deletion is refused while admin users reference this directory; the message reports
            // how many.
            var signedIn = await _context.AdminUser.CountAsync(u => u.DirectoryServerId == id, ct);
            if (signedIn > 0)
                return Conflict($"{signedIn} BradaVik user(s) sign in through \"{server.Name}\". Remove them first.");

            // Tags for this directory are keyed by the type name and the id as text, and they are
            // removed in the same save as the directory.
            _context.EntityTag.RemoveRange(_context.EntityTag.Where(e => e.EntityType == "DirectoryServer" && e.EntityKey == id.ToString()));
            _context.DirectoryServer.Remove(server);
            await _context.SaveChangesAsync(ct);
            AdminPolicyCache.Invalidate();

            // The removed entity still holds its loaded values, so the panel flag can be read
            // after the save.
            if (server.UseForPanelUsers)
                await _grpcWorker.SyncWebPanelUsersToAllInstancesNow();

            return NoContent();
        }

        /// <summary>Signs in with credentials you type to check the settings and what admin groups you would get.</summary>
        [Authorize(Policy = "UserSettings_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<DirectoryServerTestResultDto>> Test(
            long id, [FromBody] DirectoryServerTestRequestDto dto, CancellationToken ct)
        {
            // Entra records are rejected because sign-in here takes a username and password.
            var server = await _context.DirectoryServer.AsNoTracking().FirstOrDefaultAsync(s => s.Id == id, ct);
            if (server == null) return NotFound();

            if (server.Kind == DirectoryServerKind.Entra)
                return BadRequest("Microsoft Entra is tested by signing in with it.");

            var result = AdminDirectorySignIn.SignIn(server, dto.Username, dto.Password);

            // On success, the directory groups are resolved through the cached policy into admin
            // group ids, turned into names and sorted; on failure the admin group list stays
            // empty.
            var policy = await AdminPolicyCache.GetAsync(_context, ct);
            var groups = result.Success
                ? policy.GroupsFor(PrincipalKind.User, -1, server.Id, result.Groups)
                        .Select(g => policy.GroupNames[g]).OrderBy(n => n).ToList()
                : new List<string>();

            // The raw directory groups and any error are returned even when sign-in failed, to
            // help diagnose settings.
            return new DirectoryServerTestResultDto
            {
                Ok = result.Success,
                Error = result.Error,
                UserDn = result.UserDn,
                Groups = result.Groups.ToList(),
                AdminGroups = groups,
            };
        }

        /// <summary>
        /// Returns null when the feature for this kind is shown, otherwise a message telling the
        /// admin where to turn it on.
        /// </summary>
        private async Task<string?> FeatureBlocked(DirectoryServerKind kind, CancellationToken ct)
        {
            // Any kind other than Entra, Active Directory included, falls under the ldap feature.
            var feature = kind == DirectoryServerKind.Entra ? "entra" : "ldap";
            var shown = await FeatureVisibility.IsShownAsync(_context, feature, ct);
            return shown ? null : $"Turn on {(kind == DirectoryServerKind.Entra ? "Microsoft Entra" : "LDAP")} in Settings > What's shown first.";
        }

        private async Task SyncIfPanel(DirectoryServerModel server)
        {
            if (server.UseForPanelUsers)
                await _grpcWorker.SyncWebPanelUsersToAllInstancesNow();
        }

        /// <summary>
        /// HasClientSecret reveals only whether a secret is stored, never the secret itself; the
        /// redirect URI is built from the current request's scheme and host, and only for Entra
        /// records with a known host.
        /// </summary>
        private DirectoryServerDto ToDto(DirectoryServerModel s) => new()
        {
            Id = s.Id!.Value,
            Name = s.Name,
            Kind = s.Kind,
            Enabled = s.Enabled,
            UseForAdmin = s.UseForAdmin,
            UseForPanelUsers = s.UseForPanelUsers,
            SortOrder = s.SortOrder,

            Domain = s.Domain,
            Host = s.Host,
            Port = s.Port,
            Transport = s.Transport,
            CaCertificatePem = s.CaCertificatePem,
            BaseDn = s.BaseDn,
            BindFormat = s.BindFormat,
            UserFilter = s.UserFilter,
            NestedGroups = s.NestedGroups,
            SessionHours = s.SessionHours,

            TenantId = s.TenantId,
            ClientId = s.ClientId,
            HasClientSecret = !string.IsNullOrEmpty(s.ClientSecret),
            AuthorityHost = s.AuthorityHost,
            AdminRedirectUri = s.Kind == DirectoryServerKind.Entra && Request?.Host.HasValue == true ? $"{Request.Scheme}://{Request.Host}/api/Authentication/EntraCallback" : null,
        };

        /// <summary>
        /// Common fields are copied first, then only the fields for dto.Kind; fields that belong to
        /// the other kind are left untouched.
        /// </summary>
        private static void Apply(DirectoryServerModel server, DirectoryServerDto dto)
        {
            server.Name = dto.Name.Trim();
            server.Kind = dto.Kind;
            server.Enabled = dto.Enabled;
            server.UseForAdmin = dto.UseForAdmin;
            server.UseForPanelUsers = dto.UseForPanelUsers;
            server.SessionHours = dto.SessionHours;

            if (dto.Kind == DirectoryServerKind.Entra)
            {
                // Blank stores whitespace-only values as null, so an empty AuthorityHost ends up
                // null rather than "".
                server.TenantId = Blank(dto.TenantId);
                server.ClientId = Blank(dto.ClientId);
                server.AuthorityHost = Blank(dto.AuthorityHost);

                // The secret only changes when one is sent.
                if (dto.ClientSecret != null) server.ClientSecret = Blank(dto.ClientSecret);
                return;
            }

            // Domain becomes an empty string rather than null when missing; Host and BaseDn are
            // trimmed directly because Validate has already rejected blank values for them.
            server.Domain = dto.Domain?.Trim() ?? string.Empty;
            server.Host = dto.Host.Trim();
            server.Port = dto.Port;
            server.Transport = dto.Transport;
            server.CaCertificatePem = Blank(dto.CaCertificatePem);

            server.BaseDn = dto.BaseDn.Trim();
            server.BindFormat = Blank(dto.BindFormat);
            server.UserFilter = Blank(dto.UserFilter);
            server.NestedGroups = dto.NestedGroups;
        }

        /// <summary>
        /// Example: "  dc.local " becomes "dc.local", and "   " or null becomes null.
        /// </summary>
        private static string? Blank(string? value) => string.IsNullOrWhiteSpace(value) ? null : value.Trim();

        // The shared tenants that are refused; only a specific tenant is allowed here.
        private static readonly string[] SharedTenants = { "common", "organizations", "consumers" };

        /// <summary>
        /// Checks run in a fixed order, and the first failing check's message is returned; null
        /// means the request is valid for its kind.
        /// </summary>
        public static string? Validate(DirectoryServerDto dto, bool existingSecret)
        {
            if (string.IsNullOrWhiteSpace(dto.Name)) return "Give the directory a name.";
            if (dto.Name.Trim().Length > 200) return "Directory names are at most 200 characters.";

            if (!dto.UseForAdmin && !dto.UseForPanelUsers) return "Use the directory for BradaVik, panel users or both.";
            // Inclusive range: 168 hours, one week, passes, while 0 or 169 is refused.
            if (dto.SessionHours is < 1 or > 168) return "Sessions must last between 1 and 168 hours.";

            if (dto.Kind == DirectoryServerKind.Entra)
            {
                var tenant = dto.TenantId?.Trim() ?? string.Empty;
                var client = dto.ClientId?.Trim() ?? string.Empty;
                var authority = dto.AuthorityHost?.Trim() ?? string.Empty;

                if (tenant.Length == 0 || client.Length == 0) return "Enter the tenant and the application (client) ID.";

                // Case-insensitive, so "Common" is refused just like "common".
                if (SharedTenants.Contains(tenant, StringComparer.OrdinalIgnoreCase))
                    return "Enter your own tenant, not common, organizations or consumers.";
                // A tenant passes when it parses as a GUID or is a DNS host name.
                if (!Guid.TryParse(tenant, out _) && Uri.CheckHostName(tenant) != UriHostNameType.Dns)
                    return "The tenant must be its ID (a GUID) or a domain such as contoso.onmicrosoft.com.";

                if (!Guid.TryParse(client, out _)) return "The application (client) ID is a GUID from the app registration.";

                if (authority.Length > 0 && Uri.CheckHostName(authority.Replace("https://", "", StringComparison.OrdinalIgnoreCase)) != UriHostNameType.Dns)
                    return "The sign-in host is a host name such as login.microsoftonline.com.";

                // The secret is needed only for admin sign-in, so an Entra directory used only for
                // panel users may have none.
                if (dto.UseForAdmin && string.IsNullOrWhiteSpace(dto.ClientSecret) && !existingSecret)
                    return "BradaVik sign-in needs a client secret from the app registration.";

                return null;
            }

            // Ports outside 0 to 65535 are refused.
            if (dto.Port is < 0 or > 65535) return "The port must be between 1 and 65535, or blank for the default.";
            if (string.IsNullOrWhiteSpace(dto.Host)) return "Enter the directory server's host name.";
            if (string.IsNullOrWhiteSpace(dto.BaseDn)) return "Enter the base DN to search for users.";

            if (dto.Kind == DirectoryServerKind.ActiveDirectory && string.IsNullOrWhiteSpace(dto.Domain))
                return "Enter the Active Directory domain, for example corp.example.com.";

            // Panel use requires LDAPS or StartTLS, so the None transport is allowed only for
            // admin-only directories.
            if (dto.UseForPanelUsers && dto.Transport == DirectoryServerTransport.None)
                return "Panels only sign in over LDAPS or StartTLS. Choose one, or use this directory for BradaVik only.";

            // Both templates are optional, but a given template needs the exact, case-sensitive
            // {user} placeholder, so "{USER}" fails.
            foreach (var template in new[] { dto.BindFormat, dto.UserFilter })
                if (!string.IsNullOrWhiteSpace(template) && !template.Contains("{user}", StringComparison.Ordinal))
                    return "The bind format and user filter must contain {user}.";

            if (!string.IsNullOrWhiteSpace(dto.CaCertificatePem))
            {
                try
                {
                    // The PEM is parsed into a throwaway collection; zero certificates found and a
                    // parse exception both give the same message.
                    var probe = new X509Certificate2Collection();
                    probe.ImportFromPem(dto.CaCertificatePem);
                    if (probe.Count == 0) return "The CA certificate isn't a PEM certificate.";
                }
                catch (System.Security.Cryptography.CryptographicException)
                {
                    return "The CA certificate isn't a PEM certificate.";
                }
            }

            return null;
        }
    }
}
