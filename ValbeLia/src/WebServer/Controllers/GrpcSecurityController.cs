/*
 * Serves the HTTP endpoints that manage security on the gRPC links to cores. It lists and reveals
 * API keys. It creates, uploads and picks a default certificate authority and applies a CA to
 * cores. It issues, uploads and revokes client credentials and grants them access per core. Every
 * handler works through the shared AppDbContext, hands certificate work to CertificateIssuer and
 * CoreCertificateService, and pushes keys to cores through GrpcCredentialProvisioner. After a
 * credential or access change the code saves, then reloads GrpcAccessRegistry, then syncs the
 * affected instances, so the registry and the cores are built from committed rows.
 */
using System.Security.Claims;
using System.Text;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using SystemEventSeverity = ValbeLia.Models.Enums.SystemEventSeverity;
using SystemEventCategory = ValbeLia.Models.Enums.SystemEventCategory;
using ValbeLia.Security;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Filters;

namespace ValbeLia.WebServer.Controllers
{
    /// <summary>
    /// The security surface of the cluster's gRPC control API: the API keys an
    /// Ather Admin presents to each core, the certificate authorities it
    /// issues from, and the client credentials and their access to each core.
    /// </summary>
    [ApiController]
    [Route("api/[controller]/[Action]")]
    [GrpcAsAdmin]
    public class GrpcSecurityController : ControllerBase
    {
        /// <summary>
        /// Authorization policy names used by the attributes below: CA actions sit under the
        /// system-settings policies and credential actions under the user-settings ones.
        /// </summary>
        private const string CaRead = "SystemSettings_Read";
        private const string CaWrite = "SystemSettings_Write";
        private const string CredentialRead = "UserSettings_Read";
        private const string CredentialWrite = "UserSettings_Write";

        /// <summary>
        /// The database context that every handler reads and writes. All of these fields are set
        /// once by the constructor and never reassigned.
        /// </summary>
        private AppDbContext context;
        /// <summary>
        /// Used only by GetAccess, to read each instance's live client for its connection state and
        /// auth mode.
        /// </summary>
        private AtherInstanceManager atherInstanceManager;
        /// <summary>
        /// Applies a CA to a core's own TLS files and reconnects to the core afterwards, as used in
        /// ApplyCertificateAuthority.
        /// </summary>
        private CoreCertificateService coreCertificates;
        /// <summary>
        /// Pushes the credential keys for one instance to that core; every sync in this controller
        /// goes through its SyncInstanceAsync.
        /// </summary>
        private GrpcCredentialProvisioner provisioner;
        /// <summary>
        /// Supplies the id and URL that are stamped into each CA that CreateCertificateAuthority
        /// makes.
        /// </summary>
        private AdminIdentityService adminIdentity;
        /// <summary>
        /// Claims a core for the master once that core has taken new certificate files.
        /// </summary>
        private CoreControllerService coreController;
        private ILogger<GrpcSecurityController> logger;

        public GrpcSecurityController(
            AppDbContext context,
            AtherInstanceManager atherInstanceManager,
            CoreCertificateService coreCertificates,
            GrpcCredentialProvisioner provisioner,
            AdminIdentityService adminIdentity,
            CoreControllerService coreController,
            ILogger<GrpcSecurityController> logger)
        {
            this.context = context;
            this.atherInstanceManager = atherInstanceManager;
            this.coreCertificates = coreCertificates;
            this.provisioner = provisioner;
            this.adminIdentity = adminIdentity;
            this.coreController = coreController;
            this.logger = logger;
        }

        // ---- The keys Admin presents ------------------------------------

        /// <summary>
        /// Every key: Admin's own for each core, and the keys provisioned on
        /// the cores for each credential, with the owner and role each is
        /// recorded under. Values stay masked until a deliberate reveal.
        /// Instances without a key of Admin's own are not listed for it.
        /// </summary>
        [Authorize(Policy = "Administrators")]
        [HttpGet]
        public async Task<ActionResult<List<CoreApiKeyDto>>> GetCoreApiKeys(
            CancellationToken cancellationToken)
        {
            // Projects only whether GrpcApiKey is set, not its value, so the list query never
            // loads the secret itself. Id!.Value assumes every stored instance has an id.
            var instances = await context.AtherInstance
                .AsNoTracking()
                .Select(i => new
                {
                    Id = i.Id!.Value,
                    Name = i.Name,
                    KeyId = i.GrpcApiKeyId,
                    Configured = i.GrpcApiKey != null
                })
                .ToListAsync(cancellationToken);

            // Built from every instance, including those without a key of their own, so that
            // credential keys on such instances can still show a name.
            var names = instances.ToDictionary(i => i.Id, i => i.Name);

            // The "admin-" prefix on the id is what RevealCoreApiKey parses back; instance 7 gives
            // "admin-7".
            var keys = instances
                .Where(i => i.Configured)
                .Select(i => new CoreApiKeyDto
                {
                    Id = $"admin-{i.Id}",
                    InstanceId = i.Id,
                    InstanceName = i.Name,
                    Owner = "Ather Admin",
                    Role = GrpcAuthRole.Admin.ToString(),
                    Source = "Admin",
                    KeyId = i.KeyId,
                    MaskedKey = Masked(i.KeyId)
                })
                .ToList();

            // Joins each access row to its credential. The cast to long? lets the non-nullable
            // foreign key match the nullable credential Id. Only rows that hold a provisioned
            // ApiKey are returned, and rows of revoked credentials are kept so they can be shown
            // as such.
            var credentialKeys = await (
                from access in context.GrpcCredentialAccess.AsNoTracking()
                join credential in context.GrpcCredential.AsNoTracking()
                    on (long?)access.GrpcCredentialModelId equals credential.Id
                where access.ApiKey != null
                select new
                {
                    access.Id,
                    access.AtherInstanceModelId,
                    credential.OwnerKind,
                    credential.OwnerName,
                    credential.Role,
                    access.ApiKeyId,
                    access.ProvisionedUnixMs,
                    access.LastError,
                    credential.RevokedUnixMs
                })
                .ToListAsync(cancellationToken);

            // An instance missing from names falls back to its id as text. A group owner "Ops" is
            // shown as "Ops (group)", and the source reads "Revoked credential" once RevokedUnixMs
            // is set.
            keys.AddRange(credentialKeys.Select(r => new CoreApiKeyDto
            {
                Id = $"credential-{r.Id}",
                InstanceId = r.AtherInstanceModelId,
                InstanceName = names.GetValueOrDefault(r.AtherInstanceModelId)
                    ?? r.AtherInstanceModelId.ToString(),
                Owner = r.OwnerKind == GrpcCredentialOwnerKind.AdminUser
                    ? r.OwnerName : r.OwnerName + " (group)",
                Role = r.Role.ToString(),
                Source = r.RevokedUnixMs.HasValue ? "Revoked credential" : "Credential",
                KeyId = r.ApiKeyId,
                MaskedKey = Masked(r.ApiKeyId),
                ProvisionedUnixMs = r.ProvisionedUnixMs,
                LastError = r.LastError
            }));

            // Both groups of keys are merged into one list, sorted by instance name and then by
            // owner.
            return keys
                .OrderBy(r => r.InstanceName)
                .ThenBy(r => r.Owner)
                .ToList();
        }

        /// <summary>
        /// Returns the unmasked key for an id from GetCoreApiKeys. "admin-7" reads instance 7's own
        /// key and "credential-12" reads access row 12's key; any other shape, or a suffix that is
        /// not a number, gets 400.
        /// </summary>
        [Authorize(Policy = "Administrators")]
        [HttpPost("{id}")]
        public async Task<ActionResult<SecretValueDto>> RevealCoreApiKey(string id, CancellationToken cancellationToken)
        {
            string? value;
            string what;

            // The slice takes everything after the prefix, so "admin-7" parses to 7.
            if(id.StartsWith("admin-", StringComparison.Ordinal)
                && long.TryParse(id["admin-".Length..], out var instanceId))
            {
                value = await context.AtherInstance
                    .AsNoTracking()
                    .Where(i => i.Id == instanceId)
                    .Select(i => i.GrpcApiKey)
                    .FirstOrDefaultAsync(cancellationToken);
                what = $"Admin's API key for core {instanceId}";
            }
            else if(id.StartsWith("credential-", StringComparison.Ordinal)
                && long.TryParse(id["credential-".Length..], out var accessId))
            {
                value = await context.GrpcCredentialAccess
                    .AsNoTracking()
                    .Where(a => a.Id == accessId)
                    .Select(a => a.ApiKey)
                    .FirstOrDefaultAsync(cancellationToken);
                what = $"core API key {accessId}";
            }
            else
                return BadRequest("Unknown key.");

            // A null from FirstOrDefaultAsync covers both an id that matched no row and a row with
            // no key stored; both give 404.
            if(string.IsNullOrEmpty(value))
                return NotFound();

            // Every successful reveal is logged as a warning before the value is returned. The
            // event monitor is resolved from request services only if it is registered; when it is
            // not, the log entry is the only record.
            logger.LogWarning("{User} viewed {What}", User.Identity?.Name, what);
            if(HttpContext?.RequestServices?.GetService(typeof(SystemEventMonitor)) is SystemEventMonitor monitor)
                await monitor.RecordAdminEvent(
                    SystemEventSeverity.Warning, SystemEventCategory.Security,
                    what + " was shown", "By " + User.Identity?.Name, cancellationToken);

            return new SecretValueDto { Value = value };
        }

        /// <summary>
        /// Shows the key id and hides the rest behind a fixed twelve asterisks; "k1" gives
        /// "ak_k1.************" and a null or empty id gives "ak_?.************".
        /// </summary>
        private static string Masked(string? keyId)
            => "ak_" + (string.IsNullOrEmpty(keyId) ? "?" : keyId) + "." + new string('*', 12);

        // ---- Certificate authorities ------------------------------------

        [Authorize(Policy = CaRead)]
        [HttpGet]
        public async Task<ActionResult<List<CertificateAuthorityDto>>> GetCertificateAuthorities(
            CancellationToken cancellationToken)
        {
            // Counts instances per CA; instances without a CA are left out of the grouping.
            var instanceCounts = await context.AtherInstance.AsNoTracking()
                .Where(i => i.CertificateAuthorityId != null)
                .GroupBy(i => i.CertificateAuthorityId!.Value)
                .Select(g => new { Key = g.Key, Count = g.Count() })
                .ToDictionaryAsync(g => g.Key, g => g.Count, cancellationToken);

            // Counts only credentials that are not revoked, so a CA's credential count drops once
            // its credentials are retired.
            var credentialCounts = await context.GrpcCredential.AsNoTracking()
                .Where(c => c.CertificateAuthorityId != null && c.RevokedUnixMs == null)
                .GroupBy(c => c.CertificateAuthorityId!.Value)
                .Select(g => new { Key = g.Key, Count = g.Count() })
                .ToDictionaryAsync(g => g.Key, g => g.Count, cancellationToken);

            // The CAs are loaded first and mapped in memory. A CA with no rows in either count
            // gets 0 from GetValueOrDefault.
            return (await context.CertificateAuthority.AsNoTracking()
                    .OrderBy(c => c.Name)
                    .ToListAsync(cancellationToken))
                .Select(ca => ca.ToDto(
                    instanceCounts.GetValueOrDefault(ca.Id!.Value),
                    credentialCounts.GetValueOrDefault(ca.Id!.Value)))
                .ToList();
        }

        /// <summary>
        /// Makes a new certificate authority, stamped with Admin's identity.
        /// </summary>
        [Authorize(Policy = CaWrite)]
        [HttpPost]
        public async Task<ActionResult<GrpcSecurityActionResultDto>> CreateCertificateAuthority(
            [FromBody] CreateCertificateAuthorityDto request,
            CancellationToken cancellationToken)
        {
            // A blank or all-space name is refused. A validity of 0 is accepted, since the error
            // text treats it as a CA that never expires; only negative values are refused.
            var name = request.Name.Trim();
            if(name.Length == 0 || request.ValidityDays < 0)
                return new GrpcSecurityActionResultDto
                {
                    Error = "Give the CA a name and a validity of 0 (forever) or more days."
                };

            // The admin's id and URL are read here so that CreateCa can stamp them into the new
            // CA.
            var admin = await adminIdentity.GetAsync(cancellationToken);
            var issued = CertificateIssuer.CreateCa(name, request.ValidityDays,
                new AdminCaStamp(admin.Id, admin.Url));

            // The newly made CA always has its private key, so it can issue credentials.
            await AddCa(name, issued.CertificatePem, issued.PrivateKeyPem,
                issued.Facts, request.MakeDefault, cancellationToken);

            logger.LogInformation("Created CA {Name}", name);
            return new GrpcSecurityActionResultDto { Success = true };
        }

        /// <summary>
        /// Adds an existing CA's certificate and, where it is given, its private
        /// key. Without the key the CA is only trusted, not issued from.
        /// </summary>
        [Authorize(Policy = CaWrite)]
        [HttpPost]
        public async Task<ActionResult<GrpcSecurityActionResultDto>> UploadCertificateAuthority(
            [FromBody] UploadCertificateAuthorityDto request,
            CancellationToken cancellationToken)
        {
            // The name is trimmed before both the check and the save.
            var name = request.Name.Trim();
            if(name.Length == 0)
                return new GrpcSecurityActionResultDto { Error = "Give the CA a name." };

            // A blank key becomes null, which stores the CA as trusted only.
            var key = string.IsNullOrWhiteSpace(request.PrivateKeyPem)
                ? null : request.PrivateKeyPem.Trim();

            CertificateFacts facts;
            try
            {
                // DescribePair throws on input it cannot read. The catch turns that into a
                // message, worded by whether a key was supplied.
                facts = CertificateIssuer.DescribePair(request.CertificatePem, key);
            }
            catch (Exception)
            {
                return new GrpcSecurityActionResultDto
                {
                    Error = key == null
                        ? "That isn't a PEM certificate."
                        : "The certificate isn't valid PEM, or the private key doesn't belong to it."
                };
            }

            // A certificate whose basic constraints do not mark it as a CA is refused before
            // anything is saved.
            if(!facts.IsCa)
                return new GrpcSecurityActionResultDto
                {
                    Error = "That certificate isn't a CA (its basic constraints don't allow issuing)."
                };

            // The certificate is trimmed for storage; the facts come from the untrimmed text that
            // was described above.
            await AddCa(name, request.CertificatePem.Trim(), key, facts,
                request.MakeDefault, cancellationToken);

            logger.LogInformation("Uploaded CA {Name} ({Kind})", name,
                key == null ? "trust only" : "with key");
            return new GrpcSecurityActionResultDto { Success = true };
        }

        [Authorize(Policy = CaWrite)]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<GrpcSecurityActionResultDto>> SetDefaultCertificateAuthority(
            long id, CancellationToken cancellationToken)
        {
            // The existence check gives 404 for an unknown id. Without it, SetDefault would just
            // clear the flag on every CA.
            var exists = await context.CertificateAuthority.AnyAsync(c => c.Id == id, cancellationToken);
            if(!exists)
                return NotFound();

            await SetDefault(id, cancellationToken);
            return new GrpcSecurityActionResultDto { Success = true };
        }

        [Authorize(Policy = CaWrite)]
        [HttpPost]
        public async Task<ActionResult<GrpcSecurityActionResultDto>> ClearDefaultCertificateAuthority(
            CancellationToken cancellationToken)
        {
            // Passing null to SetDefault leaves no CA marked as default.
            await SetDefault(null, cancellationToken);
            return new GrpcSecurityActionResultDto { Success = true };
        }

        /// <summary>
        /// Renews each chosen core's own TLS certificate from a CA, so the master
        /// and the cores trust the same one. This is the key rollover path:
        /// create a new CA, apply it across the cluster, then make it the
        /// default. Each core that takes the new files is claimed by the master.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost]
        public async Task<ActionResult<List<ApplyCertificateAuthorityResultDto>>> ApplyCertificateAuthority(
            [FromBody] ApplyCertificateAuthorityDto request,
            CancellationToken cancellationToken)
        {
            // A named CA that does not exist gives 404. A null CertificateAuthorityId skips this
            // check and is passed on to ApplyCaAsync as it is, and to SetDefault when MakeDefault
            // is set.
            if(request.CertificateAuthorityId is long caId
                && !await context.CertificateAuthority.AnyAsync(c => c.Id == caId, cancellationToken))
                return NotFound();

            // Looks up the names of the requested instances that exist; unknown ids simply get no
            // entry.
            var names = await context.AtherInstance
                .AsNoTracking()
                .Where(i => request.InstanceIds.Contains(i.Id!.Value))
                .ToDictionaryAsync(i => i.Id!.Value, i => i.Name, cancellationToken);

            // Removes duplicate ids and ids with no instance, and keeps the request order; [3, 3,
            // 9] with 9 unknown gives [3].
            var targets = request.InstanceIds.Distinct().Where(names.ContainsKey).ToList();

            // Without a named CA, a core whose replicated settings are locked is
            // refused up front; when every target is locked nothing changes.
            var locked = new Dictionary<long, string>();
            // The empty collection expression makes the lock check run only when no CA is named.
            foreach(var instanceId in request.CertificateAuthorityId == null ? targets : [])
            {
                // A non-null string from the lock check is the reason the instance is locked; null
                // means the instance may be changed.
                var error = await RedundancyClusterService.ReplicatedSettingLockAsync(
                    context, instanceId, cancellationToken);
                if(error != null)
                    locked[instanceId] = error;
            }
            // Gives 409 with the first target's message only when every target is locked. An empty
            // target list passes this check and returns an empty list, after the default has been
            // set if MakeDefault was asked for.
            if(targets.Count > 0 && locked.Count == targets.Count)
                return Conflict(locked[targets[0]]);

            // The default is recorded before any core is changed
            if(request.MakeDefault)
                await SetDefault(request.CertificateAuthorityId, cancellationToken);

            // One result is returned per target, in target order, whether or not that target was
            // changed.
            var results = new List<ApplyCertificateAuthorityResultDto>();
            foreach(var instanceId in targets)
            {
                // A locked instance is reported as a failure without being touched.
                if(locked.TryGetValue(instanceId, out var error))
                {
                    results.Add(new ApplyCertificateAuthorityResultDto
                    {
                        InstanceId = instanceId,
                        InstanceName = names[instanceId],
                        Result = new CertificateActionResultDto { Success = false, Error = error }
                    });
                    continue;
                }

                // A failed result is recorded and the loop goes on to the next core. An exception
                // from these calls is not caught here and ends the request.
                var result = await coreCertificates.ApplyCaAsync(instanceId,
                    request.CertificateAuthorityId, request.ValidityDays,
                    request.DnsNames, request.IpAddresses, cancellationToken);

                // Once the core has the new files, the master claims it, and the live connection
                // then follows the new trust
                if(result.Success)
                {
                    // Claiming comes before reconnecting, as the comment above describes.
                    await coreController.ClaimAsync(instanceId, false, cancellationToken);
                    await coreCertificates.ReconnectAsync(instanceId, cancellationToken);
                }

                results.Add(new ApplyCertificateAuthorityResultDto
                {
                    InstanceId = instanceId,
                    InstanceName = names[instanceId],
                    Result = result
                });
            }

            return results;
        }

        // ---- Saving and marking defaults --------------------------------

        private async Task AddCa(string name, string certificatePem, string? privateKeyPem,
            CertificateFacts facts, bool makeDefault, CancellationToken cancellationToken)
        {
            // Fingerprint, subject and expiry come from the facts that CreateCa or DescribePair
            // computed. The private key is null for a CA that is trusted only.
            var ca = new CertificateAuthorityModel
            {
                Name = name,
                CertificatePem = certificatePem,
                PrivateKeyPem = privateKeyPem,
                Subject = facts.Subject,
                Sha256Fingerprint = facts.Sha256Fingerprint,
                NotAfterUnixMs = facts.NotAfterUnixMs,
                CreatedUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
            };

            // The save comes first so the generated ca.Id exists before SetDefault compares
            // against it.
            context.CertificateAuthority.Add(ca);
            await context.SaveChangesAsync(cancellationToken);

            // With no default yet, this one becomes it.
            if(makeDefault || !await context.CertificateAuthority.AnyAsync(c => c.IsDefault, cancellationToken))
                await SetDefault(ca.Id, cancellationToken);
        }

        /// <summary>
        /// Loads every CA as a tracked entity and sets IsDefault on it, so afterwards only the
        /// matching row, or none when id is null, is flagged. With CAs 1, 2 and 3 and id 2, only 2
        /// stays true.
        /// </summary>
        private async Task SetDefault(long? id, CancellationToken cancellationToken)
        {
            var all = await context.CertificateAuthority.ToListAsync(cancellationToken);
            foreach(var ca in all)
                ca.IsDefault = ca.Id == id;

            // A single save writes the flag on every row together.
            await context.SaveChangesAsync(cancellationToken);
        }

        // ---- gRPC credentials -------------------------------------------
        //
        // One credential per owner, each with a single role. The matrix says
        // which cores each may be used against.

        /// <summary>
        /// The presented half of each credential, so the UI can show who is
        /// allowed and tell a user owner from a group. The private keys
        /// never leave the database through this route.
        /// </summary>
        [Authorize(Policy = CredentialRead)]
        [HttpGet]
        public async Task<ActionResult<List<GrpcCredentialDto>>> GetCredentials(CancellationToken cancellationToken)
        {
            // Revoked credentials are included here, so the list shows retired ones as well.
            var credentials = await CredentialDtos(true, cancellationToken);
            return credentials;
        }

        [Authorize(Policy = CredentialWrite)]
        [HttpPost]
        public async Task<ActionResult<GrpcCredentialResultDto>> CreateCredential(
            [FromBody] CreateGrpcCredentialDto request, CancellationToken cancellationToken)
        {
            // Owner and role are checked before any CA is looked up or anything is issued.
            var ownerError = await CheckOwner(request.OwnerKind, request.OwnerName, request.Role, cancellationToken);
            if(ownerError != null)
                return new GrpcCredentialResultDto { Error = ownerError };

            // The CA to sign it is named, else the default
            var ca = request.CertificateAuthorityId is long caId
                ? await context.CertificateAuthority.AsNoTracking()
                    .FirstOrDefaultAsync(c => c.Id == caId, cancellationToken)
                : await context.CertificateAuthority.AsNoTracking()
                    .FirstOrDefaultAsync(c => c.IsDefault, cancellationToken);

            // There is no CA to use if the named id does not exist, or if no CA is marked as
            // default.
            if(ca == null)
                return new GrpcCredentialResultDto
                {
                    Error = "There's no CA to issue it from. Create one, or make one " +
                        "the default, under Certificates."
                };

            // Issuing takes the CA's private key, so a CA that is only trusted
            // can't be used
            if(!ca.AdminIsCa)
                return new GrpcCredentialResultDto
                {
                    Error = "Admin doesn't hold the key for " + ca.Name +
                        ". Upload a certificate it issued instead."
                };

            // The subject name and the URN both use the trimmed owner name. Group "Ops Team" gives
            // the URN "urn:ather:group:Ops%20Team", because EscapeDataString encodes the space.
            var name = request.OwnerName.Trim();
            var what = request.OwnerKind == GrpcCredentialOwnerKind.AdminUser ? "user" : "group";
            var issued = CertificateIssuer.IssueClient(ca.CertificatePem, ca.PrivateKeyPem,
                name, "urn:ather:" + what + ":" + Uri.EscapeDataString(name),
                request.ValidityDays);

            // Source is set to Generated, and the signing CA's id is recorded.
            return await AddCredential(new GrpcCredentialModel
            {
                OwnerKind = request.OwnerKind,
                OwnerName = name,
                Role = request.Role,
                Source = GrpcCredentialSource.Generated,
                CertificateAuthorityId = ca.Id,
                CertificatePem = issued.CertificatePem,
                PrivateKeyPem = issued.PrivateKeyPem
            }, issued.Facts, cancellationToken);
        }

        /// <summary>
        /// Takes a certificate and its key that someone else issued, so the
        /// credential can be presented even though Admin never held the CA.
        /// </summary>
        [Authorize(Policy = CredentialWrite)]
        [HttpPost]
        public async Task<ActionResult<GrpcCredentialResultDto>> UploadCredential(
            [FromBody] UploadGrpcCredentialDto request, CancellationToken cancellationToken)
        {
            // The same owner and role checks as CreateCredential, run before the key or the
            // certificate is examined.
            var ownerError = await CheckOwner(request.OwnerKind, request.OwnerName, request.Role, cancellationToken);
            if(ownerError != null)
                return new GrpcCredentialResultDto { Error = ownerError };

            // A presented credential without a key can't be used, so it's refused
            // rather than being saved to fail later
            if(string.IsNullOrWhiteSpace(request.PrivateKeyPem))
                return new GrpcCredentialResultDto { Error = "Include the certificate's private key." };

            CertificateFacts facts;
            try
            {
                // Checks that the certificate parses and that the key belongs to it; any exception
                // becomes the one error message below.
                facts = CertificateIssuer.DescribePair(request.CertificatePem, request.PrivateKeyPem);
            }
            catch (Exception)
            {
                return new GrpcCredentialResultDto
                {
                    Error = "The certificate isn't valid PEM, or the private key doesn't belong to it."
                };
            }

            // Recorded against the CA that signed it, where Admin has one
            var authorities = await context.CertificateAuthority.AsNoTracking()
                .ToListAsync(cancellationToken);
            // The first stored CA whose key signed this certificate becomes its issuer. If none
            // did, CertificateAuthorityId stays null and the credential is still saved.
            var issuer = authorities.FirstOrDefault(ca =>
                IssuedBy(request.CertificatePem, ca.CertificatePem));

            return await AddCredential(new GrpcCredentialModel
            {
                OwnerKind = request.OwnerKind,
                OwnerName = request.OwnerName.Trim(),
                Role = request.Role,
                Source = GrpcCredentialSource.Uploaded,
                CertificateAuthorityId = issuer?.Id,
                CertificatePem = request.CertificatePem.Trim(),
                PrivateKeyPem = request.PrivateKeyPem.Trim()
            }, facts, cancellationToken);
        }

        /// <summary>
        /// Retires a credential. The row is kept and marked revoked.
        /// </summary>
        [Authorize(Policy = CredentialWrite)]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<GrpcCredentialResultDto>> RevokeCredential(
            long id, CancellationToken cancellationToken)
        {
            // Loaded as a tracked entity so that setting RevokedUnixMs is saved.
            var credential = await context.GrpcCredential
                .FirstOrDefaultAsync(c => c.Id == id, cancellationToken);

            if(credential == null)
                return NotFound();

            // Revoking a credential that is already revoked changes nothing and still reports
            // success.
            if(!credential.RevokedUnixMs.HasValue)
            {
                credential.RevokedUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                await context.SaveChangesAsync(cancellationToken);
                // The registry reload comes after the save so it reads the revoked state. The
                // cores are synced only after that.
                await GrpcAccessRegistry.ReloadAsync(context, cancellationToken);

                logger.LogInformation("Revoked gRPC credential {Id} of {Owner}",
                    id, credential.OwnerName);

                // Push the change to the cores it had access to
                await SyncInstancesOf(id, cancellationToken);
            }

            return new GrpcCredentialResultDto { Success = true };
        }

        /// <summary>
        /// The certificate a credential presents, as it would be given to the
        /// owner. The private key is not returned here.
        /// </summary>
        [Authorize(Policy = CredentialRead)]
        [HttpGet("{id:long}")]
        public async Task<IActionResult> DownloadCredentialCertificate(long id, CancellationToken cancellationToken)
        {
            // Read-only lookup; only the certificate text leaves through this route.
            var credential = await context.GrpcCredential.AsNoTracking()
                .FirstOrDefaultAsync(c => c.Id == id, cancellationToken);

            // A missing credential and a credential without a certificate both give 404.
            if(credential?.CertificatePem is not string pem)
                return NotFound();

            // Every character that is not a letter or digit becomes an underscore, so owner
            // "j.doe@x" downloads as "j_doe_x.crt".
            var who = new string(credential.OwnerName.Select(ch => char.IsLetterOrDigit(ch) ? ch : '_').ToArray());
            return File(Encoding.UTF8.GetBytes(pem), "application/x-pem-file", who + ".crt");
        }

        private async Task<ActionResult<GrpcCredentialResultDto>> AddCredential(
            GrpcCredentialModel credential, CertificateFacts facts, CancellationToken cancellationToken)
        {
            // Copies the identifying facts of the certificate onto the row before it is saved.
            credential.Subject = facts.Subject;
            credential.SerialNumber = facts.SerialNumber;
            credential.Sha256Fingerprint = facts.Sha256Fingerprint;
            credential.NotAfterUnixMs = facts.NotAfterUnixMs;
            credential.CreatedUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

            // One credential per person and per group: a new one retires the
            // one it replaces.
            var previous = await context.GrpcCredential
                .Where(c => c.OwnerKind == credential.OwnerKind
                    && c.OwnerName == credential.OwnerName
                    && c.RevokedUnixMs == null)
                .ToListAsync(cancellationToken);

            // The previous ids and their grants are read before the save, because the grants are
            // copied onto the new credential afterwards.
            var previousIds = previous.Select(p => p.Id!.Value).ToList();
            var grants = await context.GrpcCredentialAccess.AsNoTracking()
                .Where(a => previousIds.Contains(a.GrpcCredentialModelId))
                .ToListAsync(cancellationToken);

            // The new row and the revocations share one save, and the old rows take the new
            // credential's creation time as their revocation time.
            context.GrpcCredential.Add(credential);
            foreach(var old in previous)
                old.RevokedUnixMs = credential.CreatedUnixMs;
            await context.SaveChangesAsync(cancellationToken);

            // A first credential for the owner is granted on every core; a
            // replacement takes over the grants of the ones it retires.
            if(previous.Count == 0)
            {
                // An owner with no active credential before gets access rows on every instance
                // through GrantAllInstancesAsync.
                await GrpcCredentialProvisioner.GrantAllInstancesAsync(
                    context, credential.Id!.Value, cancellationToken);
            }
            else
            {
                // Writes one row per instance that any old credential had a row for, marked
                // allowed if any of those old rows was. Old A allowed on core 4 and old B denied
                // there gives an allowed row on 4.
                foreach(var instance in grants.GroupBy(a => a.AtherInstanceModelId))
                    context.GrpcCredentialAccess.Add(new GrpcCredentialAccessModel
                    {
                        GrpcCredentialModelId = credential.Id!.Value,
                        AtherInstanceModelId = instance.Key,
                        Allowed = instance.Any(a => a.Allowed)
                    });

                // The second save is needed because credential.Id only exists after the first one.
                await context.SaveChangesAsync(cancellationToken);
            }

            // The reload runs after both saves, so the registry sees the new credential, its
            // grants and the revocations.
            await GrpcAccessRegistry.ReloadAsync(context, cancellationToken);

            logger.LogInformation("Added gRPC credential {Id} for {Kind} {Owner}",
                credential.Id, credential.OwnerKind, credential.OwnerName);

            // Syncs the new credential's instances first, then each instance of every credential
            // it replaced, so the old keys can be updated there. An instance shared by several
            // credentials is synced more than once.
            await SyncInstancesOf(credential.Id!.Value, cancellationToken);
            foreach(var previousId in previousIds)
                await SyncInstancesOf(previousId, cancellationToken);

            // Builds the DTO through the same path as GetCredentials, so the result carries the CA
            // name and the access counts.
            var dto = (await CredentialDtos(true, cancellationToken))
                .FirstOrDefault(c => c.Id == credential.Id);

            return new GrpcCredentialResultDto { Success = true, Credential = dto };
        }

        private async Task<string?> CheckOwner(GrpcCredentialOwnerKind kind, string ownerName,
            GrpcAuthRole role, CancellationToken cancellationToken)
        {
            // Returns null when the owner is acceptable, otherwise the message to show. The name
            // is trimmed here just as the callers trim it before saving.
            var name = ownerName.Trim();
            if(name.Length == 0)
                return "Choose the Admin user or AD group the credential is for.";

            // Unspecified is refused so that every credential carries a real role.
            if(role is GrpcAuthRole.Unspecified)
                return "Choose a role: viewer, operator, engineer or admin.";

            // Looks up the name among Admin users or Admin groups, depending on the owner kind.
            var exists = kind == GrpcCredentialOwnerKind.AdminUser
                ? await context.AdminUser.AnyAsync(l => l.UserName == name, cancellationToken)
                : await context.AdminGroup.AnyAsync(g => g.Name == name, cancellationToken);

            return exists ? null
                : (kind == GrpcCredentialOwnerKind.AdminUser
                    ? "There's no Admin user called " + name + "."
                    : "There's no Admin group called " + name + ".");
        }

        private async Task<List<GrpcCredentialDto>> CredentialDtos(
            bool includeRevoked, CancellationToken cancellationToken)
        {
            // Sorted by owner kind, then owner name, then newest first, so an owner's current
            // credential comes before the ones it replaced.
            var credentials = await context.GrpcCredential
                .AsNoTracking()
                .Where(c => includeRevoked || c.RevokedUnixMs == null)
                .OrderBy(c => c.OwnerKind)
                .ThenBy(c => c.OwnerName)
                .ThenByDescending(c => c.CreatedUnixMs)
                .ToListAsync(cancellationToken);

            // Compared without regard to case, so a credential for "alice" counts as existing when
            // the user is "Alice".
            var users = (await context.AdminUser.AsNoTracking()
                .Select(l => l.UserName)
                .ToListAsync(cancellationToken))
                .ToHashSet(StringComparer.OrdinalIgnoreCase);

            var groups = (await context.AdminGroup.AsNoTracking()
                .Select(g => g.Name)
                .ToListAsync(cancellationToken))
                .ToHashSet(StringComparer.OrdinalIgnoreCase);

            // The issuing CA's name for each, for the display
            var caNames = await context.CertificateAuthority.AsNoTracking()
                .ToDictionaryAsync(c => c.Id!.Value, c => c.Name, cancellationToken);

            // How many cores each is allowed to use, and on how many of those
            // a key has been provisioned
            var access = await context.GrpcCredentialAccess.AsNoTracking()
                .Select(a => new
                {
                    a.GrpcCredentialModelId,
                    a.Allowed,
                    Provisioned = a.ApiKeyId != null
                })
                .ToListAsync(cancellationToken);

            // Each credential's counts come from scanning the in-memory access list, counting
            // allowed rows and rows that have a key id.
            return credentials.Select(c => new GrpcCredentialDto
            {
                Id = c.Id!.Value,
                OwnerKind = c.OwnerKind,
                OwnerName = c.OwnerName,
                // Whether anyone currently has this name
                OwnerExists = c.OwnerKind == GrpcCredentialOwnerKind.AdminUser
                    ? users.Contains(c.OwnerName) : groups.Contains(c.OwnerName),
                Role = c.Role,
                Source = c.Source,
                CertificateAuthorityId = c.CertificateAuthorityId,
                CertificateAuthorityName = c.CertificateAuthorityId is long ca
                    ? caNames.GetValueOrDefault(ca) : null,
                CertificatePem = c.CertificatePem,
                Subject = c.Subject,
                SerialNumber = c.SerialNumber,
                Sha256Fingerprint = c.Sha256Fingerprint,
                NotAfterUnixMs = c.NotAfterUnixMs,
                CreatedUnixMs = c.CreatedUnixMs,
                RevokedUnixMs = c.RevokedUnixMs,
                AllowedInstanceCount = access.Count(a => a.GrpcCredentialModelId == c.Id && a.Allowed),
                ProvisionedInstanceCount = access.Count(a => a.GrpcCredentialModelId == c.Id && a.Provisioned)
            }).ToList();
        }

        /// <summary>
        /// The full matrix: each instance, each active credential, and the
        /// allowance and provisioning state of each pairing.
        /// </summary>
        [Authorize(Policy = CredentialRead)]
        [HttpGet]
        public async Task<ActionResult<GrpcAccessMatrixDto>> GetAccess(CancellationToken cancellationToken)
        {
            // Instances are sorted by name, which sets the column order of the matrix.
            var instances = await context.AtherInstance
                .AsNoTracking()
                .OrderBy(i => i.Name)
                .Select(i => new { Id = i.Id!.Value, i.Name })
                .ToListAsync(cancellationToken);

            // Every access row becomes a cell, whichever credential it belongs to.
            var access = await context.GrpcCredentialAccess.AsNoTracking().ToListAsync(cancellationToken);

            var matrix = new GrpcAccessMatrixDto
            {
                Instances = instances.Select(i =>
                {
                    // An instance with no live client shows as not connected with no auth mode;
                    // the client's mode is cast to the models enum.
                    var client = atherInstanceManager.GetClient(i.Id);
                    return new GrpcAccessInstanceDto
                    {
                        Id = i.Id,
                        Name = i.Name,
                        Connected = client?.IsAlive ?? false,
                        Mode = (ValbeLia.Models.Enums.GrpcAuthMode?)client?.AuthMode
                    };
                }).ToList(),
                Credentials = await CredentialDtos(false, cancellationToken),
                Cells = access.Select(a => new GrpcAccessCellDto
                {
                    CredentialId = a.GrpcCredentialModelId,
                    InstanceId = a.AtherInstanceModelId,
                    Allowed = a.Allowed,
                    Provisioned = a.ApiKeyId != null,
                    LastError = a.LastError
                }).ToList()
            };

            return matrix;
        }

        /// <summary>
        /// Allows or disallows one active credential on one instance, replacing
        /// whatever was there, then syncs that instance.
        /// </summary>
        [Authorize(Policy = CredentialWrite)]
        [HttpPost]
        public async Task<ActionResult<GrpcAccessSyncResultDto>> SetAccess(
            [FromBody] SetGrpcAccessDto request, CancellationToken cancellationToken)
        {
            // Only credentials that are not revoked can be changed here; a revoked credential,
            // like an unknown instance, gives 404.
            var exists = await context.GrpcCredential
                .AnyAsync(c => c.Id == request.CredentialId && c.RevokedUnixMs == null, cancellationToken);

            if(!exists || !await context.AtherInstance
                .AnyAsync(i => i.Id == request.InstanceId, cancellationToken))
                return NotFound();

            // Tracked lookup of the one row for this pairing: the row is updated if it exists and
            // added if it does not.
            var existing = await context.GrpcCredentialAccess
                .FirstOrDefaultAsync(a => a.GrpcCredentialModelId == request.CredentialId
                    && a.AtherInstanceModelId == request.InstanceId, cancellationToken);

            if(existing == null)
            {
                context.GrpcCredentialAccess.Add(new GrpcCredentialAccessModel
                {
                    GrpcCredentialModelId = request.CredentialId,
                    AtherInstanceModelId = request.InstanceId,
                    Allowed = request.Allowed
                });
            }
            else
            {
                existing.Allowed = request.Allowed;
            }

            // The save and then the registry reload happen before the core is synced, so the sync
            // works from the new state.
            await context.SaveChangesAsync(cancellationToken);
            await GrpcAccessRegistry.ReloadAsync(context, cancellationToken);

            // Only the instance that changed is synced. Any exception from the sync is not caught
            // here.
            var result = await provisioner.SyncInstanceAsync(request.InstanceId, cancellationToken);
            return result.ToDto();
        }

        /// <summary>
        /// Re-applies one core's credential grants - the escape hatch when a
        /// core was unreachable and a change didn't land.
        /// </summary>
        [Authorize(Policy = CredentialWrite)]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<GrpcAccessSyncResultDto>> SyncInstanceAccess(
            long id, CancellationToken cancellationToken)
        {
            // An unknown instance gives 404; otherwise its grants are re-applied whether or not
            // anything has changed.
            if(!await context.AtherInstance.AnyAsync(i => i.Id == id, cancellationToken))
                return NotFound();

            var result = await provisioner.SyncInstanceAsync(id, cancellationToken);
            return result.ToDto();
        }

        private async Task SyncInstancesOf(long credentialId, CancellationToken cancellationToken)
        {
            // Every instance that has an access row for the credential, allowed or not, so
            // instances where it is denied are synced too.
            var instanceIds = await context.GrpcCredentialAccess
                .AsNoTracking()
                .Where(a => a.GrpcCredentialModelId == credentialId)
                .Select(a => a.AtherInstanceModelId)
                .ToListAsync(cancellationToken);

            foreach(var instanceId in instanceIds)
            {
                // A failure on one core is logged and the loop moves on to the next, while
                // cancellation is still passed up to the caller.
                try
                {
                    await provisioner.SyncInstanceAsync(instanceId, cancellationToken);
                }
                catch (Exception exc) when (exc is not OperationCanceledException)
                {
                    logger.LogWarning(exc, "Could not sync gRPC credential keys for instance {InstanceId}", instanceId);
                }
            }
        }

        // Whether a certificate was signed with the given CA's key
        private static bool IssuedBy(string certificatePem, string caPem)
        {
            // Any exception, such as a CA row whose PEM does not parse, counts as not issued, so
            // one bad CA cannot break the search in UploadCredential.
            try
            {
                return CertificateIssuer.IssuedBy(certificatePem, caPem);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
