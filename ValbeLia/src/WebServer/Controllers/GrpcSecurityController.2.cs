/*
 * Manages gRPC security over HTTP: the certificate authorities, the client credentials issued or
 * uploaded for Admin users and AD groups, and a matrix of which credential may drive which
 * instance. Every change is saved through the one EF Core context, then GrpcAccessRegistry is
 * reloaded from the database, and only after that are the affected instances reconciled through
 * GrpcCredentialProvisioner. AddCa and SetDefault keep at most one CA marked default.
 * AddCredential keeps one live credential per owner by revoking the ones it replaces and copying
 * their access rows. Validation failures come back as result DTOs with Error set, while unknown
 * ids give 404.
 */
using System.Security.Cryptography.X509Certificates;
using Google.Protobuf;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Security;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Filters;

namespace ValbeLia.WebServer.Controllers;

/// <summary>
/// gRPC security: the CAs Admin trusts (and the default one it issues from),
/// the <see cref="GrpcCredentialModel">credentials</see> Admin has issued, and which of them may drive
/// which instance.
/// </summary>
[ApiController]
[Route("api/[controller]/[Action]")]
[GrpcAsAdmin]
public class GrpcSecurityController : ControllerBase
{
    /// <summary>
    /// These are authorization policy names: CA actions use the system-settings policies and
    /// credential actions use the user-settings ones.
    /// </summary>
    private const string CaRead = "SystemSettings_Read";
    private const string CaWrite = "SystemSettings_Write";

    // A credential is someone's login, so they're managed where logins are.
    private const string CredentialRead = "UserSettings_Read";
    private const string CredentialWrite = "UserSettings_Write";

    /// <summary>
    /// The controller's helpers all share this context, so entities loaded tracked in one step are
    /// written by whichever SaveChangesAsync runs next.
    /// </summary>
    private AppDbContext _dataBase;
    private AtherInstanceManager _atherInstanceManager;
    private CoreCertificateService _coreCertificates;
    private GrpcCredentialProvisioner _provisioner;
    private AdminIdentityService _adminIdentity;
    private CoreControllerService _coreController;
    private ILogger<GrpcSecurityController> _logger;

    /// <summary>
    /// Only stores the injected services; nothing is queried until an action runs.
    /// </summary>
    public GrpcSecurityController(
        AppDbContext context,
        AtherInstanceManager atherInstanceManager,
        CoreCertificateService coreCertificates,
        GrpcCredentialProvisioner provisioner,
        AdminIdentityService adminIdentity,
        CoreControllerService coreController,
        ILogger<GrpcSecurityController> logger)
    {
        _dataBase = context;
        _atherInstanceManager = atherInstanceManager;
        _coreCertificates = coreCertificates;
        _provisioner = provisioner;
        _adminIdentity = adminIdentity;
        _coreController = coreController;
        _logger = logger;
    }

    #region Certificate authorities

    /// <summary>Every CA Admin trusts, ordered by name.</summary>
    [Authorize(Policy = CaRead)]
    [HttpGet]
    public async Task<ActionResult<List<CertificateAuthorityDto>>> GetCertificateAuthorities(
        CancellationToken cancellationToken)
    {
        // Counts instances per CA in one grouped query. Instances with no CA are filtered out
        // first, so reading CertificateAuthorityId.Value in the key cannot hit a null.
        var instanceCounts = await _dataBase.AtherInstance.AsNoTracking()
            .Where(i => i.CertificateAuthorityId != null)
            .GroupBy(i => i.CertificateAuthorityId!.Value)
            .Select(g => new { CaId = g.Key, Count = g.Count() })
            .ToDictionaryAsync(g => g.CaId, g => g.Count, cancellationToken);

        // Only live credentials count toward a CA's usage; revoked ones are ignored even though
        // they keep their CA link.
        var credentialCounts = await _dataBase.GrpcCredential.AsNoTracking()
            .Where(c => c.CertificateAuthorityId != null && c.RevokedUnixMs == null)
            .GroupBy(c => c.CertificateAuthorityId!.Value)
            .Select(g => new { CaId = g.Key, Count = g.Count() })
            .ToDictionaryAsync(g => g.CaId, g => g.Count, cancellationToken);

        var cas = await _dataBase.CertificateAuthority.AsNoTracking()
            .OrderBy(c => c.Name)
            .ToListAsync(cancellationToken);

        // GetValueOrDefault gives 0 for a CA missing from a dictionary. For example, a CA that
        // nothing references shows 0 instances and 0 credentials.
        return cas.Select(ca => ca.ToDto(instanceCounts.GetValueOrDefault(ca.Id!.Value),
            credentialCounts.GetValueOrDefault(ca.Id!.Value))).ToList();
    }

    /// <summary>
    /// Creates a self-signed CA.
    /// Leaving the validity at 0 makes it forever.
    /// </summary>
    [Authorize(Policy = CaWrite)]
    [HttpPost]
    public async Task<ActionResult<GrpcSecurityActionResultDto>> CreateCertificateAuthority(
        [FromBody] CreateCertificateAuthorityDto request, CancellationToken cancellationToken)
    {
        // The name is trimmed first so that a name of only spaces fails the length check.
        var name = request.Name.Trim();
        // Negative validity is rejected, while 0 passes and means the CA never expires.
        if (name.Length == 0 || request.ValidityDays < 0)
        {
            // A validation failure still returns 200, with Error set and Success left unset, so
            // callers must check the DTO rather than the status code.
            return new GrpcSecurityActionResultDto
            {
                Error = "Give the CA a name and a validity of 0 (forever) or more days."
            };
        }

        // The admin identity's Id and Url are handed to the issuer as an AdminCaStamp for the new
        // CA.
        var admin = await _adminIdentity.GetAsync(cancellationToken);
        var ca = CertificateIssuer.CreateCa(name, request.ValidityDays,
            new AdminCaStamp(admin.Id, admin.Url));

        // The generated certificate and key are stored as the issuer produced them. AddCa may also
        // make this CA the default.
        await AddCa(name, ca.CertificatePem, ca.PrivateKeyPem, ca.Facts, request.MakeDefault, cancellationToken);

        _logger.LogInformation("Created CA {Name}", name);
        return new GrpcSecurityActionResultDto { Success = true };
    }

    /// <summary>Adds a CA given as PEM, with its private key when Admin is to issue from it.</summary>
    [Authorize(Policy = CaWrite)]
    [HttpPost]
    public async Task<ActionResult<GrpcSecurityActionResultDto>> UploadCertificateAuthority(
        [FromBody] UploadCertificateAuthorityDto request, CancellationToken cancellationToken)
    {
        var name = request.Name.Trim();
        if (name.Length == 0)
            return new GrpcSecurityActionResultDto { Error = "Give the CA a name." };

        // A blank or whitespace key counts as no key, so the CA is stored with a null key and kept
        // for trust only.
        var key = string.IsNullOrWhiteSpace(request.PrivateKeyPem) ? null : request.PrivateKeyPem.Trim();
        CertificateFacts facts;
        try
        {
            // Any exception from parsing is turned into a user-facing error. The message depends
            // on whether a key was given, because only then can a mismatch between key and
            // certificate be the cause.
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

        // A certificate whose basic constraints don't mark it as a CA is refused before anything
        // is stored.
        if (!facts.IsCa)
            return new GrpcSecurityActionResultDto { Error = "That certificate isn't a CA (its basic constraints don't allow issuing)." };

        // The trimmed PEM is stored, although the facts were read from the untrimmed text.
        await AddCa(name, request.CertificatePem.Trim(), key, facts, request.MakeDefault, cancellationToken);

        _logger.LogInformation("Uploaded CA {Name} ({Kind})", name, key == null ? "trust only" : "with key");
        return new GrpcSecurityActionResultDto { Success = true };
    }

    /// <summary>Makes a CA the default - the one credentials are issued from when none is named.</summary>
    [Authorize(Policy = CaWrite)]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<GrpcSecurityActionResultDto>> SetDefaultCertificateAuthority(long id,
        CancellationToken cancellationToken)
    {
        // Checking existence first matters: SetDefault with an unknown id would set every row to
        // false and leave no default at all, instead of returning 404.
        var exists = await _dataBase.CertificateAuthority.AnyAsync(c => c.Id == id, cancellationToken);
        if (!exists)
            return NotFound();

        await SetDefault(id, cancellationToken);
        return new GrpcSecurityActionResultDto { Success = true };
    }

    /// <summary>Leaves no CA as the default.</summary>
    [Authorize(Policy = CaWrite)]
    [HttpPost]
    public async Task<ActionResult<GrpcSecurityActionResultDto>> ClearDefaultCertificateAuthority(
        CancellationToken cancellationToken)
    {
        // With a null id, each row's comparison against null is false, so every CA ends up not
        // default.
        await SetDefault(null, cancellationToken);
        return new GrpcSecurityActionResultDto { Success = true };
    }

    /// <summary>Drops a CA.</summary>
    [Authorize(Policy = CaWrite)]
    [HttpDelete("{id:long}")]
    public async Task<ActionResult<GrpcSecurityActionResultDto>> DeleteCertificateAuthority(long id,
        CancellationToken cancellationToken)
    {
        // Loaded tracked so that Remove can delete this instance.
        var ca = await _dataBase.CertificateAuthority.FirstOrDefaultAsync(c => c.Id == id, cancellationToken);
        if (ca == null)
            return NotFound();

        // Deleting the default CA promotes no other CA. The next CA added through AddCa becomes
        // the default because none is marked.
        _dataBase.CertificateAuthority.Remove(ca);
        await _dataBase.SaveChangesAsync(cancellationToken);

        _logger.LogInformation("Deleted CA {Name}", ca.Name);
        return new GrpcSecurityActionResultDto { Success = true };
    }

    /// <summary>
    /// Issues every named instance a server certificate from the chosen CA, and claims each
    /// instance that took it.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost]
    public async Task<ActionResult<List<ApplyCertificateAuthorityResultDto>>> ApplyCertificateAuthority(
        [FromBody] ApplyCertificateAuthorityDto request, CancellationToken cancellationToken)
    {
        // A null CertificateAuthorityId skips this check and is passed on as it is. With
        // MakeDefault set, that null clears the default through SetDefault.
        if (request.CertificateAuthorityId is { } caId &&
            !await _dataBase.CertificateAuthority.AnyAsync(c => c.Id == caId, cancellationToken))
        {
            return NotFound();
        }

        // The default is changed before any certificate is issued, so it stays changed even if
        // every instance then fails.
        if (request.MakeDefault)
            await SetDefault(request.CertificateAuthorityId, cancellationToken);

        // This dictionary serves two purposes: it filters out ids that don't exist and it supplies
        // each instance's name for the results.
        var names = await _dataBase.AtherInstance.AsNoTracking()
            .Where(i => request.InstanceIds.Contains(i.Id!.Value))
            .ToDictionaryAsync(i => i.Id!.Value, i => i.Name, cancellationToken);

        var results = new List<ApplyCertificateAuthorityResultDto>();
        // Distinct stops a repeated id from being issued twice, and unknown ids are dropped
        // without any result. For example, ids [3, 3, 9] with no instance 9 make a single call,
        // for instance 3.
        foreach (var instanceId in request.InstanceIds.Distinct().Where(names.ContainsKey))
        {
            // Instances are handled one at a time, in request order.
            var result = await _coreCertificates.ApplyCaAsync(instanceId, request.CertificateAuthorityId,
                request.ValidityDays, request.DnsNames, request.IpAddresses, cancellationToken);
            // An instance is claimed only after its certificate was applied successfully.
            if (result.Success)
                await _coreController.ClaimAsync(instanceId, false, cancellationToken);
            // Every processed instance gets a result, whether it failed or succeeded, so one
            // failure doesn't stop the others.
            results.Add(new ApplyCertificateAuthorityResultDto
            {
                InstanceId = instanceId,
                InstanceName = names[instanceId],
                Result = result
            });
        }
        return results;
    }

    /// <summary>
    /// Stores a CA, and makes it the default if asked - or if there's no default yet.
    /// </summary>
    private async Task AddCa(string name, string certificatePem, string? privateKeyPem, CertificateFacts facts,
        bool makeDefault, CancellationToken cancellationToken)
    {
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

        _dataBase.CertificateAuthority.Add(ca);
        // Saving first assigns ca.Id, which SetDefault needs to mark this row.
        await _dataBase.SaveChangesAsync(cancellationToken);

        // The new CA becomes the default when asked, or when no row is default. That happens for
        // the very first CA, and after the default CA has been deleted or cleared.
        if (makeDefault || !await _dataBase.CertificateAuthority.AnyAsync(c => c.IsDefault, cancellationToken))
            await SetDefault(ca.Id, cancellationToken);
    }

    /// <summary>
    /// Makes one CA the default - or none.
    /// Only one row is default at a time, so flip them all at once.
    /// </summary>
    private async Task SetDefault(long? id, CancellationToken cancellationToken)
    {
        // All CAs are loaded tracked and re-flagged in memory, then written together in a single
        // SaveChangesAsync. For example, with rows 1 (default), 2 and 3 and id = 3, row 1 becomes
        // false and row 3 becomes true.
        var all = await _dataBase.CertificateAuthority.ToListAsync(cancellationToken);
        foreach (var ca in all)
        {
            ca.IsDefault = ca.Id == id;
        }

        await _dataBase.SaveChangesAsync(cancellationToken);
    }

    #endregion

    #region Credentials

    /// <summary>Every credential Admin has issued, revoked ones included.</summary>
    [Authorize(Policy = CredentialRead)]
    [HttpGet]
    public async Task<ActionResult<List<GrpcCredentialDto>>> GetCredentials(CancellationToken cancellationToken)
    {
        // Passes true, so revoked credentials are listed too, unlike the access matrix.
        return await CredentialDtos(true, cancellationToken);
    }

    /// <summary>
    /// Issues a client certificate for an Admin user or an AD group, from the given CA or else
    /// the default one.
    /// </summary>
    [Authorize(Policy = CredentialWrite)]
    [HttpPost]
    public async Task<ActionResult<GrpcCredentialResultDto>> CreateCredential(
        [FromBody] CreateGrpcCredentialDto request, CancellationToken cancellationToken)
    {
        // The owner and role are validated before any CA is looked up.
        var ownerError = await CheckOwner(request.OwnerKind, request.OwnerName, request.Role, cancellationToken);
        if (ownerError != null)
            return new GrpcCredentialResultDto { Error = ownerError };

        // A named CA that doesn't exist gives the same "no CA" error as having no default; there
        // is no fallback from a named CA to the default one.
        var ca = request.CertificateAuthorityId is { } caId
            ? await _dataBase.CertificateAuthority.AsNoTracking().FirstOrDefaultAsync(c => c.Id == caId, cancellationToken)
            : await _dataBase.CertificateAuthority.AsNoTracking().FirstOrDefaultAsync(c => c.IsDefault, cancellationToken);

        if (ca == null)
            return new GrpcCredentialResultDto { Error = "There's no CA to issue it from. Create one, or make one the default, under Certificates." };

        // If Admin doesn't hold this CA's key, it can't sign with it, so the user is pointed to
        // uploading a certificate instead.
        if (!ca.AdminIsCa)
        {
            return new GrpcCredentialResultDto
            {
                Error = $"Admin doesn't hold the key for {ca.Name}. Upload a certificate it issued instead."
            };
        }

        var ownerName = request.OwnerName.Trim();
        // Any owner kind other than User is written as "group" in the certificate's URN.
        var kind = request.OwnerKind == GrpcCredentialOwnerKind.User ? "user" : "group";

        // The owner name is escaped inside the URN: for example, the group "Ops Team" becomes
        // urn:ather:group:Ops%20Team, while the plain name is passed separately.
        var issued = CertificateIssuer.IssueClient(ca.CertificatePem, ca.PrivateKeyPem!, ownerName,
            $"urn:ather:{kind}:{Uri.EscapeDataString(ownerName)}",
            request.ValidityDays);

        // The generated private key is stored with the certificate, so Admin keeps both halves of
        // a credential it issued.
        var credential = new GrpcCredentialModel
        {
            OwnerKind = request.OwnerKind,
            OwnerName = ownerName,
            Role = request.Role,
            Source = GrpcCredentialSource.Generated,
            CertificateAuthorityId = ca.Id,
            CertificatePem = issued.CertificatePem,
            PrivateKeyPem = issued.PrivateKeyPem
        };

        return await AddCredential(credential, issued.Facts, cancellationToken);
    }

    /// <summary>
    /// Adds a credential whose certificate and key were issued elsewhere, linked to the CA that
    /// issued it when Admin knows that CA.
    /// </summary>
    [Authorize(Policy = CredentialWrite)]
    [HttpPost]
    public async Task<ActionResult<GrpcCredentialResultDto>> UploadCredential(
        [FromBody] UploadGrpcCredentialDto request, CancellationToken cancellationToken)
    {
        var ownerError = await CheckOwner(request.OwnerKind, request.OwnerName, request.Role, cancellationToken);
        if (ownerError != null)
            return new GrpcCredentialResultDto { Error = ownerError };

        // Unlike a CA upload, a credential upload must include its private key.
        if (string.IsNullOrWhiteSpace(request.PrivateKeyPem))
        {
            return new GrpcCredentialResultDto
            {
                Error = "Include the certificate's private key."
            };
        }

        CertificateFacts facts;
        try
        {
            // Parse or pairing failures of any kind give the same single message.
            facts = CertificateIssuer.DescribePair(request.CertificatePem, request.PrivateKeyPem);
        }
        catch (Exception)
        {
            return new GrpcCredentialResultDto
            {
                Error = "The certificate isn't valid PEM, or the private key doesn't belong to it."
            };
        }

        // Match against every CA, not only the ones Admin holds the key for.
        var cas = await _dataBase.CertificateAuthority.AsNoTracking().ToListAsync(cancellationToken);
        // The first stored CA that verifies as the issuer is linked. The IssuedBy wrapper turns
        // parse errors into false, so one malformed stored CA can't fail the upload. With no
        // match, the credential is stored without a CA.
        var issuer = cas.FirstOrDefault(ca => IssuedBy(request.CertificatePem, ca.CertificatePem));

        // The trimmed PEMs are stored, although the checks above ran on the untrimmed request
        // text.
        var credential = new GrpcCredentialModel
        {
            OwnerKind = request.OwnerKind,
            OwnerName = request.OwnerName.Trim(),
            Role = request.Role,
            Source = GrpcCredentialSource.Uploaded,
            CertificateAuthorityId = issuer?.Id,
            CertificatePem = request.CertificatePem.Trim(),
            PrivateKeyPem = request.PrivateKeyPem.Trim()
        };

        return await AddCredential(credential, facts, cancellationToken);
    }

    /// <summary>
    /// Stores a credential, revoking the owner's live one it replaces and carrying that one's
    /// access over, then syncs the instances of both.
    /// </summary>
    private async Task<ActionResult<GrpcCredentialResultDto>> AddCredential(GrpcCredentialModel credential,
        CertificateFacts facts, CancellationToken cancellationToken)
    {
        // The facts are copied onto the row so that listings can show them without parsing the
        // PEM.
        credential.Subject = facts.Subject;
        credential.SerialNumber = facts.SerialNumber;
        credential.Sha256Fingerprint = facts.Sha256Fingerprint;
        credential.NotAfterUnixMs = facts.NotAfterUnixMs;
        credential.CreatedUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        // One live credential per owner: a new one replaces the old.
        var previous = await _dataBase.GrpcCredential
            .Where(c => c.OwnerKind == credential.OwnerKind && c.OwnerName == credential.OwnerName
                        && c.RevokedUnixMs == null)
            .ToListAsync(cancellationToken);

        // The ids are captured now so that the instances of the replaced credentials can still be
        // synced after revocation.
        var previousIds = previous.Select(p => p.Id!.Value).ToList();

        // The old access rows are read untracked, before the new credential exists, so that they
        // can be copied afterwards.
        var hadAccess = await _dataBase.GrpcCredentialAccess.AsNoTracking()
            .Where(a => previousIds.Contains(a.GrpcCredentialModelId))
            .ToListAsync(cancellationToken);

        // Adding the new credential and revoking the old ones are saved together. Each revoked row
        // gets exactly the new credential's CreatedUnixMs as its revocation time.
        _dataBase.GrpcCredential.Add(credential);
        foreach (var p in previous)
        {
            p.RevokedUnixMs = credential.CreatedUnixMs;
        }

        // This save assigns credential.Id, which the access rows below need.
        await _dataBase.SaveChangesAsync(cancellationToken);

        // An owner with no live credential gets access to every instance. An owner whose replaced
        // credentials had no access rows gets no rows at all.
        if (previous.Count == 0)
        {
            // First credential for this owner: grant it every instance.
            await GrpcCredentialProvisioner.GrantAllInstancesAsync(_dataBase, credential.Id!.Value, cancellationToken);
        }
        else
        {
            // Carry the access over per instance: allowed where any of the replaced
            // credentials was allowed.
            foreach (var carried in hadAccess.GroupBy(a => a.AtherInstanceModelId))
            {
                // Access is merged per instance with "any allowed". For example, if old credential
                // A was allowed on instance 5 and old credential B was denied there, the new row
                // for 5 is allowed. ApiKeyId and LastError are not copied, so they start unset.
                _dataBase.GrpcCredentialAccess.Add(new GrpcCredentialAccessModel
                {
                    GrpcCredentialModelId = credential.Id!.Value,
                    AtherInstanceModelId = carried.Key,
                    Allowed = carried.Any(a => a.Allowed)
                });
            }

            // A second save is needed because these rows reference the Id from the first save.
            await _dataBase.SaveChangesAsync(cancellationToken);
        }

        _logger.LogInformation("Added gRPC credential {Id} for {Kind} {Owner}", credential.Id,
            credential.OwnerKind, credential.OwnerName);

        // The registry is reloaded after every database write and before any sync, so the
        // in-memory access state matches the rows being pushed out.
        await GrpcAccessRegistry.ReloadAsync(_dataBase, cancellationToken);

        // Instances reachable from the new credential are synced first, then those of each revoked
        // one. An instance shared by both is synced more than once, and sync failures are logged
        // rather than failing the request.
        await SyncInstancesOf(credential.Id!.Value, cancellationToken);
        foreach (var id in previousIds)
        {
            await SyncInstancesOf(id, cancellationToken);
        }

        // The full list is rebuilt and filtered down to this credential, so the DTO carries the
        // same derived counts and owner flags as the list endpoint.
        var dto = (await CredentialDtos(true, cancellationToken))
            .FirstOrDefault(c => c.Id == credential.Id);

        return new GrpcCredentialResultDto { Success = true, Credential = dto };
    }

    /// <summary>
    /// Revokes a credential and pushes its removal out - a revoked certificate has to stop being
    /// trusted everywhere, not just refused by Admin.
    /// </summary>
    [Authorize(Policy = CredentialWrite)]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<GrpcCredentialResultDto>> RevokeCredential(long id, CancellationToken cancellationToken)
    {
        var credential = await _dataBase.GrpcCredential.FirstOrDefaultAsync(c => c.Id == id, cancellationToken);
        if (credential == null)
            return NotFound();

        // Revoking an already revoked credential changes nothing and still reports success, so a
        // repeated call is harmless.
        if (credential.RevokedUnixMs == null)
        {
            credential.RevokedUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            await _dataBase.SaveChangesAsync(cancellationToken);

            await GrpcAccessRegistry.ReloadAsync(_dataBase, cancellationToken);
            _logger.LogInformation("Revoked gRPC credential {Id} of {Owner}", id, credential.OwnerName);

            // This syncs every instance holding a row for the credential, whether allowed or not.
            await SyncInstancesOf(id, cancellationToken);
        }

        return new GrpcCredentialResultDto { Success = true };
    }

    /// <summary>
    /// Downloads a credential's certificate, without its key, as a .crt file.
    /// </summary>
    [Authorize(Policy = CredentialRead)]
    [HttpGet("{id:long}")]
    public async Task<IActionResult> DownloadCredentialCertificate(long id, CancellationToken cancellationToken)
    {
        var credential = await _dataBase.GrpcCredential.AsNoTracking()
            .FirstOrDefaultAsync(c => c.Id == id, cancellationToken);

        // The null-conditional check covers both an unknown id and a credential stored without a
        // certificate; either gives 404.
        if (credential?.CertificatePem == null)
            return NotFound();

        // Every character that isn't a letter or digit becomes an underscore for the file name.
        // For example, "Ops Team.1" becomes Ops_Team_1.crt.
        var name = new string(credential.OwnerName.Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());
        // Only the certificate PEM is sent, as UTF-8; the stored private key never leaves through
        // this endpoint.
        return File(System.Text.Encoding.UTF8.GetBytes(credential.CertificatePem), "application/x-pem-file",
            $"{name}.crt");
    }

    #endregion

    #region Access

    /// <summary>
    /// The matrix between credentials and instances, with each instance's connection state and
    /// auth mode.
    /// </summary>
    [Authorize(Policy = CredentialRead)]
    [HttpGet]
    public async Task<ActionResult<GrpcAccessMatrixDto>> GetAccess(CancellationToken cancellationToken)
    {
        // Only the id and name are projected; the live state comes from the instance manager
        // below.
        var instances = await _dataBase.AtherInstance.AsNoTracking()
            .OrderBy(i => i.Name)
            .Select(i => new { Id = i.Id!.Value, i.Name })
            .ToListAsync(cancellationToken);

        // All access rows are returned, including those of revoked credentials, while the
        // credential list below holds only live ones. Provisioned means the row has an ApiKeyId.
        var cells = await _dataBase.GrpcCredentialAccess.AsNoTracking().ToListAsync(cancellationToken);

        return new GrpcAccessMatrixDto
        {
            Instances = instances.Select(i =>
            {
                // With no client, the instance shows as not connected and with a null mode. The
                // client's AuthMode is cast to the model enum.
                var client = _atherInstanceManager.GetClient(i.Id);
                return new GrpcAccessInstanceDto
                {
                    Id = i.Id,
                    Name = i.Name,
                    Connected = client?.IsAlive ?? false,
                    Mode = (ValbeLia.Models.Enums.GrpcAuthMode?)client?.AuthMode
                };
            }).ToList(),
            Credentials = await CredentialDtos(false, cancellationToken),
            Cells = cells.Select(a => new GrpcAccessCellDto
            {
                CredentialId = a.GrpcCredentialModelId,
                InstanceId = a.AtherInstanceModelId,
                Allowed = a.Allowed,
                Provisioned = a.ApiKeyId != null,
                LastError = a.LastError
            }).ToList()
        };
    }

    /// <summary>
    /// Sets whether a credential may drive an instance, then reconciles the instance's credential
    /// entries - granting or withdrawing is both just the desired-state rows changing.
    /// </summary>
    [Authorize(Policy = CredentialWrite)]
    [HttpPost]
    public async Task<ActionResult<GrpcAccessSyncResultDto>> SetAccess([FromBody] SetGrpcAccessDto request,
        CancellationToken cancellationToken)
    {
        // A revoked credential counts as missing. Thanks to the && short-circuit, the instance
        // query runs only when the credential exists.
        var credentialExists = await _dataBase.GrpcCredential
            .AnyAsync(c => c.Id == request.CredentialId && c.RevokedUnixMs == null, cancellationToken);
        var instanceExists = credentialExists &&
            await _dataBase.AtherInstance.AnyAsync(i => i.Id == request.InstanceId, cancellationToken);

        if (!credentialExists || !instanceExists)
            return NotFound();

        // This is an upsert: it adds a row for a pair that has none, otherwise only flips Allowed.
        var row = await _dataBase.GrpcCredentialAccess.FirstOrDefaultAsync(a =>
            a.GrpcCredentialModelId == request.CredentialId && a.AtherInstanceModelId == request.InstanceId, cancellationToken);

        if (row == null)
        {
            _dataBase.GrpcCredentialAccess.Add(new GrpcCredentialAccessModel
            {
                GrpcCredentialModelId = request.CredentialId,
                AtherInstanceModelId = request.InstanceId,
                Allowed = request.Allowed
            });
        }
        else
        {
            row.Allowed = request.Allowed;
        }

        // Save, then reload the registry, then sync; syncing before the reload would push state
        // that doesn't match the saved rows.
        await _dataBase.SaveChangesAsync(cancellationToken);
        await GrpcAccessRegistry.ReloadAsync(_dataBase, cancellationToken);

        // Only the one affected instance is reconciled, and exceptions from the sync propagate
        // here, unlike in SyncInstancesOf.
        var result = await _provisioner.SyncInstanceAsync(request.InstanceId, cancellationToken);
        return result.ToDto();
    }

    /// <summary>Reconciles one instance by hand - for retrying after it's been offline or restarted.</summary>
    [Authorize(Policy = CredentialWrite)]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<GrpcAccessSyncResultDto>> SyncInstanceAccess(long id, CancellationToken cancellationToken)
    {
        // Checked first so that an unknown id gives 404 instead of reaching the provisioner.
        var exists = await _dataBase.AtherInstance.AnyAsync(i => i.Id == id, cancellationToken);
        if (!exists)
            return NotFound();

        var result = await _provisioner.SyncInstanceAsync(id, cancellationToken);
        return result.ToDto();
    }

    /// <summary>
    /// Syncs every instance that has an access row for the credential, allowed or denied, so a
    /// withdrawal reaches an instance just as a grant does.
    /// </summary>
    private async Task SyncInstancesOf(long credentialId, CancellationToken cancellationToken)
    {
        var instanceIds = await _dataBase.GrpcCredentialAccess.AsNoTracking()
            .Where(a => a.GrpcCredentialModelId == credentialId)
            .Select(a => a.AtherInstanceModelId)
            .ToListAsync(cancellationToken);

        foreach (var instanceId in instanceIds)
        {
            // Instances are synced one by one. The filter lets cancellation propagate while any
            // other failure is logged and the loop moves on to the next instance.
            try
            {
                await _provisioner.SyncInstanceAsync(instanceId, cancellationToken);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                _logger.LogWarning(ex, "Could not sync gRPC credential keys for instance {InstanceId}", instanceId);
            }
        }
    }

    #endregion

    #region Shared

    /// <summary>Why a credential can't be issued for this owner, or null when it can.</summary>
    private async Task<string?> CheckOwner(GrpcCredentialOwnerKind kind, string ownerName, GrpcAuthRole role,
        CancellationToken cancellationToken)
    {
        // The trimmed name is used for both the empty check and the existence lookup.
        var name = ownerName.Trim();
        if (name.Length == 0)
            return "Choose the Admin user or AD group the credential is for.";

        // None and Unset are both rejected, so only a real role can be stored.
        if (role is GrpcAuthRole.None or GrpcAuthRole.Unset)
            return "Choose a role: viewer, operator, engineer or admin.";

        // Any kind other than User is looked up as an AD group.
        var exists = kind == GrpcCredentialOwnerKind.User
            ? await _dataBase.Login.AnyAsync(l => l.UserName == name, cancellationToken)
            : await _dataBase.ActiveDirectoryGroup.AnyAsync(g => g.GroupName == name, cancellationToken);

        return exists ? null
            : kind == GrpcCredentialOwnerKind.User
                ? $"There's no Admin user called {name}."
                : $"There's no AD Allowed Group called {name}.";
    }

    /// <summary>
    /// The credentials as DTOs, with whether each owner still exists and on how many instances
    /// each one is allowed and provisioned.
    /// </summary>
    private async Task<List<GrpcCredentialDto>> CredentialDtos(bool includeRevoked, CancellationToken cancellationToken)
    {
        // Results are ordered by owner kind, then owner name, newest first, so an owner's
        // replacement credential comes before the ones it revoked.
        var credentials = await _dataBase.GrpcCredential.AsNoTracking()
            .Where(c => includeRevoked || c.RevokedUnixMs == null)
            .OrderBy(c => c.OwnerKind).ThenBy(c => c.OwnerName).ThenByDescending(c => c.CreatedUnixMs)
            .ToListAsync(cancellationToken);

        var caNames = await _dataBase.CertificateAuthority.AsNoTracking()
            .ToDictionaryAsync(c => c.Id!.Value, c => c.Name, cancellationToken);

        // Owner existence is matched case-insensitively in memory, so a user called "Alice"
        // satisfies a credential issued to "alice".
        var users = (await _dataBase.Login.AsNoTracking().Select(l => l.UserName).ToListAsync(cancellationToken))
            .ToHashSet(StringComparer.OrdinalIgnoreCase);
        var groups = (await _dataBase.ActiveDirectoryGroup.AsNoTracking().Select(g => g.GroupName)
            .ToListAsync(cancellationToken)).ToHashSet(StringComparer.OrdinalIgnoreCase);

        // All access rows are loaded once and counted in memory for each credential, rather than
        // queried per credential.
        var access = await _dataBase.GrpcCredentialAccess.AsNoTracking()
            .Select(a => new { a.GrpcCredentialModelId, a.Allowed, a.ApiKeyId })
            .ToListAsync(cancellationToken);

        // A CA id that isn't in caNames gives a null name. For example, rows (allowed, key),
        // (allowed, no key) and (denied, key) give AllowedInstanceCount 2 and
        // ProvisionedInstanceCount 2.
        return credentials.Select(c => new GrpcCredentialDto
        {
            Id = c.Id!.Value,
            OwnerKind = c.OwnerKind,
            OwnerName = c.OwnerName,
            OwnerExists = c.OwnerKind == GrpcCredentialOwnerKind.User
                ? users.Contains(c.OwnerName)
                : groups.Contains(c.OwnerName),
            Role = c.Role,
            Source = c.Source,
            CertificateAuthorityId = c.CertificateAuthorityId,
            CertificateAuthorityName = c.CertificateAuthorityId is { } caId ? caNames.GetValueOrDefault(caId) : null,
            CertificatePem = c.CertificatePem,
            Subject = c.Subject,
            SerialNumber = c.SerialNumber,
            Sha256Fingerprint = c.Sha256Fingerprint,
            NotAfterUnixMs = c.NotAfterUnixMs,
            CreatedUnixMs = c.CreatedUnixMs,
            RevokedUnixMs = c.RevokedUnixMs,
            AllowedInstanceCount = access.Count(a => a.GrpcCredentialModelId == c.Id && a.Allowed),
            ProvisionedInstanceCount = access.Count(a => a.GrpcCredentialModelId == c.Id && a.ApiKeyId != null)
        }).ToList();
    }

    /// <summary>Whether <paramref name="certificatePem"/> was issued by the CA in <paramref name="caPem"/>.</summary>
    private static bool IssuedBy(string certificatePem, string caPem)
    {
        try
        {
            // Any exception from parsing either PEM counts as not issued by this CA.
            return CertificateIssuer.IssuedBy(certificatePem, caPem);
        }
        catch (Exception)
        {
            return false;
        }
    }

    #endregion
}
