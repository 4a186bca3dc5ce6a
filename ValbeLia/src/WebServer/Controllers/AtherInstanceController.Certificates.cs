/*
 * Admin's endpoints for the trust on an instance's gRPC link: they read, issue, install and forget
 * its TLS certificates, and enroll the API key Admin calls it with. Each write loads the tracked
 * instance row and, except ForgetCoreTrust, the live client from _atherInstanceManager, then calls
 * the core. On success it updates the row's CA PEM, TLS flag, URI or key, saves, and passes the
 * saved values to CoreTrust.Set. The certificate actions and ForgetCoreTrust then also call
 * NotifyWorkers. Reads use no-tracking queries and add Admin's stored view through
 * CertificateDtoExtensions.
 */
using System.Security.Cryptography.X509Certificates;
using Grpc.Core;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Protos;
using ValbeLia.Security;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Filters;

namespace ValbeLia.WebServer.Controllers
{
    /// <summary>
    /// Admin's side of securing an instance's gRPC link — TLS and key enrollment, both behind
    /// <c>AtherInstances_Write</c>.
    /// </summary>
    public partial class AtherInstanceController : ControllerBase
    {
        /// <summary>
        /// Copies the core's NMOS settings onto the instance model. The three ports are copied only
        /// when the source flags them present, so an unset port keeps the instance's earlier value
        /// instead of becoming zero.
        /// </summary>
        private static void ApplyCoreNmosSettings(AtherInstanceModel instance, SystemSettings source)
        {
            instance.NmosEnabled = source.NmosEnabled;
            if (source.HasNmosPort) instance.NmosPort = (int)source.NmosPort;
            if (source.HasNmosEventsPort) instance.NmosEventsPort = (int)source.NmosEventsPort;
            instance.NmosUseTls = source.NmosUseTls;
            instance.NmosAuthRequired = source.NmosAuthRequired;
            instance.NmosControllerEnabled = source.NmosControllerEnabled;
            if (source.HasNmosControllerFacadePort) instance.NmosControllerFacadePort = (int)source.NmosControllerFacadePort;
        }
        /// <summary>
        /// The instance's gRPC TLS state, with Admin's own verdict on it.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet("{id:long}")]
        [GrpcAsAdmin]
        public async Task<ActionResult<CoreCertificateStatusDto>> GetCertificates(long id, CancellationToken cancellationToken)
        {
            // The read is no-tracking because nothing here is saved.
            var instance = await _context.AtherInstance.AsNoTracking()
                .FirstOrDefaultAsync(i => i.Id == id, cancellationToken);
            if (instance is null) return NotFound();

            // CertificateStatus catches its own errors, so an unreachable core still gives 200
            // with Reachable false rather than an error status.
            var status = await CertificateStatus(instance, cancellationToken);
            return Ok(status);
        }

        /// <summary>
        /// Issues — or reissues — the instance's gRPC server certificate. The SANs are the request's, plus
        /// the host of <c>GrpcUri</c>, since that is the name Admin connects by. Adopts the CA the core
        /// returns, so Admin then trusts it from the pin table rather than from the core.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost("{id:long}")]
        [GrpcAsAdmin]
        public async Task<ActionResult<CertificateActionResultDto>> GenerateCertificates(
            long id, [FromBody] GenerateCertificatesDto request, CancellationToken cancellationToken)
        {
            // The row is tracked because its trust fields are changed and saved below.
            var instance = await _context.AtherInstance.FirstOrDefaultAsync(i => i.Id == id, cancellationToken);
            var client = _atherInstanceManager.GetClient(id);
            // Both the stored row and a live client are needed, so an instance that exists but has
            // no client also gets 404.
            if (instance is null || client is null) return NotFound();

            // The SANs are sent split into DNS names and IP addresses. The host of GrpcUri is always added,
            // to whichever list it parses as.
            var names = request.DnsNames.Select(n => n.Trim()).Where(n => n.Length > 0).ToList();
            // Entries are trimmed, and blank ones are dropped, so DnsNames [" host1 ", " "]
            // becomes ["host1"].
            var ips = request.IpAddresses.Select(n => n.Trim()).Where(n => n.Length > 0).ToList();
            // If GrpcUri doesn't parse as an absolute URI, no host is added and only the request's
            // SANs are sent.
            if (Uri.TryCreate(instance.GrpcUri, UriKind.Absolute, out var uri))
            {
                // A host that is a literal IP address goes into the IP list, and any other host
                // goes into the DNS names.
                if (System.Net.IPAddress.TryParse(uri.Host, out _)) ips.Add(uri.Host);
                else names.Add(uri.Host);
            }

            CertificateActionResponse response;
            try
            {
                // Distinct drops a host given both in the request and by GrpcUri. A null common
                // name is sent as an empty string.
                response = await client.GenerateCertificates(
                    request.CommonName?.Trim() ?? "",
                    names.Distinct(), ips.Distinct(),
                    request.ValidityDays, request.NewCa, cancellationToken, true);
            }
            catch (Exception ex)
            {
                // Every exception, cancellation included, is reported as 502 and leaves the row
                // unchanged.
                _logger.LogError(ex, "GenerateCertificates failed for instance {Id}", id);
                return StatusCode(StatusCodes.Status502BadGateway, "Could not reach the instance");
            }

            // Adopt the CA the core returned in the pin table, so Admin trusts this instance's new certificate.
            if (response.Status == AudioActionStatus.Success && !string.IsNullOrEmpty(response.CaCertificatePem))
            {
                // The pinned CA is now the one the core returned, not one of the known CA records,
                // so the link to a record is cleared.
                instance.CertificateAuthorityId = null;
                instance.TlsCaCertificatePem = response.CaCertificatePem;
                // If the response has no certificate status, the current TLS flag is kept.
                instance.GrpcTlsActive = response.CertificateStatus?.GrpcTls ?? instance.GrpcTlsActive;
                // The URI goes through CoreTrust.WithHttps only while TLS is active.
                if (instance.GrpcTlsActive) instance.GrpcUri = CoreTrust.WithHttps(instance.GrpcUri);
                await _context.SaveChangesAsync(cancellationToken);
                // This runs after SaveChangesAsync, so if the save throws, the in-process trust
                // keeps its old values and matches the database.
                CoreTrust.Set(id, instance.GrpcUri, instance.TlsCaCertificatePem, instance.GrpcTlsActive, instance.GrpcApiKey);
                await NotifyWorkers(CrudOperation.Update, instance);
            }

            // The result is also returned when the core reported failure; then the row is
            // unchanged and the DTO is built from the response.
            return Ok(ActionResult(instance, response));
        }

        /// <summary>
        /// Installs an externally-issued certificate — for a deployment that runs the core behind a CA's
        /// certificate rather than a self-generated one. Admin won't send it if it doesn't chain to the CA it
        /// says goes with it: applied, it would make the core refuse Admin's own next connection.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost("{id:long}")]
        [GrpcAsAdmin]
        public async Task<ActionResult<CertificateActionResultDto>> InstallCertificates(
            long id, [FromBody] InstallCertificatesDto request, CancellationToken cancellationToken)
        {
            var instance = await _context.AtherInstance.FirstOrDefaultAsync(i => i.Id == id, cancellationToken);
            var client = _atherInstanceManager.GetClient(id);
            if (instance is null || client is null) return NotFound();

            // Refuse a chain that doesn't link to the CA bundle Admin means to trust it under.
            var trustPem = string.IsNullOrWhiteSpace(request.CaCertificatesPem)
                ? instance.TlsCaCertificatePem : request.CaCertificatesPem;
            // The request's bundle is used if it has one, and the stored pinned CA otherwise. When
            // both are blank, the chain check is skipped and the certificate goes to the core as
            // given.
            if (!string.IsNullOrWhiteSpace(trustPem))
            {
                string? problem;
                try
                {
                    // ChainsTo throws on malformed PEM; that case becomes its own message. Either
                    // problem returns 200 with Success false, and the core is not contacted.
                    problem = ChainsTo(request.CertificateChainPem, trustPem)
                        ? null : "The certificate doesn't chain to the CA bundle Admin would trust it with. Include the CA that issued it.";
                }
                catch (Exception) { problem = "The certificate or CA bundle isn't valid PEM."; }

                if (problem is not null)
                    return Ok(new CertificateActionResultDto { Success = false, Error = problem });
            }

            CertificateActionResponse response;
            try
            {
                // A missing bundle is sent as an empty string, even when trustPem fell back to the
                // stored CA.
                response = await client.InstallCertificates(
                    request.CertificateChainPem, request.PrivateKeyPem, request.CaCertificatesPem ?? "",
                    cancellationToken, true);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged here. Any failure, cancellation included,
                // gives 502 with nothing saved.
                _logger.LogError("InstallCertificates failed for instance {Id}: {Error}", id, ex.Message);
                return StatusCode(StatusCodes.Status502BadGateway, "Could not reach the instance");
            }

            // Link the instance to a known CA that issued the certificate, if there is one; a certificate
            // from an unknown issuer is linked to none.
            if (response.Status == AudioActionStatus.Success)
            {
                // The whole chain PEM goes to the issuer check, not the leaf alone.
                var leafPem = request.CertificateChainPem;
                // Every CA record is loaded, and the first whose certificate issued the chain is
                // linked. With no match, CertificateAuthorityId becomes null.
                var authorities = await _context.CertificateAuthority.AsNoTracking().ToListAsync(cancellationToken);
                instance.CertificateAuthorityId = authorities
                    .FirstOrDefault(ca => IssuedBySafe(leafPem, ca.CertificatePem))?.Id;

                // The certificate was checked against this CA bundle before it was sent, so trust it from here on.
                instance.TlsCaCertificatePem = trustPem;
                // With no certificate status in the response, the TLS flag stays as it was.
                instance.GrpcTlsActive = response.CertificateStatus?.GrpcTls ?? instance.GrpcTlsActive;
                if (instance.GrpcTlsActive) instance.GrpcUri = CoreTrust.WithHttps(instance.GrpcUri);
                await _context.SaveChangesAsync(cancellationToken);
                // This comes after the save, so in-process trust changes only once the row is
                // stored.
                CoreTrust.Set(id, instance.GrpcUri, instance.TlsCaCertificatePem, instance.GrpcTlsActive, instance.GrpcApiKey);
                await NotifyWorkers(CrudOperation.Update, instance);
            }

            return Ok(ActionResult(instance, response));
        }

        /// <summary>
        /// Any exception from parsing either PEM counts as "not issued by". One malformed CA record
        /// then can't abort the search in InstallCertificates.
        /// </summary>
        private static bool IssuedBySafe(string certificatePem, string caPem)
        {
            try { return CertificateIssuer.IssuedBy(certificatePem, caPem); }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Forgets the pinned CA for an instance and turns its TLS flag off.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost("{id:long}")]
        public async Task<IActionResult> ForgetCoreTrust(long id, CancellationToken cancellationToken)
        {
            // No client or core call is needed, so this works while the instance is disconnected.
            var instance = await _context.AtherInstance
                .FirstOrDefaultAsync(i => i.Id == id, cancellationToken);
            if (instance is null) return NotFound();

            // Only the trust fields change; GrpcUri and the API key stay as they are.
            instance.CertificateAuthorityId = null;
            instance.TlsCaCertificatePem = null;
            instance.GrpcTlsActive = false;
            await _context.SaveChangesAsync(cancellationToken);
            // The in-process trust gets no CA and TLS off, and keeps the existing key, matching
            // the saved row.
            CoreTrust.Set(id, instance.GrpcUri, null, false, instance.GrpcApiKey);
            await NotifyWorkers(CrudOperation.Update, instance);

            return NoContent();
        }

        private async Task<CoreCertificateStatusDto> CertificateStatus(AtherInstanceModel instance, CancellationToken cancellationToken)
        {
            CoreCertificateStatusDto status;
            // The row came from a query by Id, so Id is expected to be set here.
            var client = _atherInstanceManager.GetClient(instance.Id!.Value);
            try
            {
                // With no client, the status says the instance isn't connected instead of calling
                // it.
                status = client is null
                    ? new CoreCertificateStatusDto { Reachable = false, Error = "The instance isn't connected" }
                    : CertificateDtoExtensions.ToDto(await client.GetCertificateStatus(cancellationToken));
            }
            catch (Exception ex)
            {
                // Any failure from the core call turns into an unreachable status whose Error is
                // the exception message.
                status = new CoreCertificateStatusDto { Reachable = false, Error = ex.Message };
            }

            // Admin's stored view is added in every case, so an unreachable result still shows
            // what Admin pins.
            AddAdminTrust(status, instance);
            return status;
        }

        /// <summary>
        /// Builds the result from the core's response and the row, whether or not that row was
        /// updated.
        /// </summary>
        private static CertificateActionResultDto ActionResult(AtherInstanceModel instance, CertificateActionResponse response)
        {
            return CertificateDtoExtensions.ToResultDto(response, instance);
        }

        private static void AddAdminTrust(CoreCertificateStatusDto dto, AtherInstanceModel instance)
        {
            CertificateDtoExtensions.AddAdminTrust(dto, instance);
        }

        /// <summary>
        /// Builds a chain from the first PEM certificate, treated as the leaf, to the given CA
        /// bundle only. The system root store is not used, and the other chain certificates serve
        /// as intermediates. Revocation isn't checked, and expired certificates still pass. An
        /// empty chain or a CA bundle LoadCa returns null for gives false. Malformed PEM throws to
        /// the caller.
        /// </summary>
        private static bool ChainsTo(string chainPem, string caPem)
        {
            var chainCertificates = new X509Certificate2Collection();
            chainCertificates.ImportFromPem(chainPem);
            var authorities = CoreTrust.LoadCa(caPem);
            if (chainCertificates.Count == 0 || authorities is null) return false;

            using var chain = new X509Chain();
            chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
            chain.ChainPolicy.CustomTrustStore.AddRange(authorities);
            chain.ChainPolicy.ExtraStore.AddRange(chainCertificates);
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            chain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreNotTimeValid;
            // Build returns true only if the leaf reaches a root in the custom trust store.
            return chain.Build(chainCertificates[0]);
        }

        /// <summary>
        /// The instance's gRPC authentication state, as Admin sees it.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet("{id:long}")]
        [GrpcAsAdmin]
        public async Task<ActionResult<CoreAuthStatusDto>> GetGrpcAuth(long id, CancellationToken cancellationToken)
        {
            var instance = await _context.AtherInstance.AsNoTracking()
                .FirstOrDefaultAsync(i => i.Id == id, cancellationToken);
            if (instance is null) return NotFound();

            var status = await GrpcAuthStatus(instance, cancellationToken);
            return Ok(status);
        }

        /// <summary>
        /// Creates an admin API key on the instance for Admin, stores it, and revokes the key Admin used before.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost("{id:long}")]
        [GrpcAsAdmin]
        public async Task<ActionResult<GrpcAuthActionResultDto>> EnrollGrpcApiKey(long id, CancellationToken cancellationToken)
        {
            // The row is tracked because the key fields are saved below.
            var instance = await _context.AtherInstance.FirstOrDefaultAsync(i => i.Id == id, cancellationToken);
            var client = _atherInstanceManager.GetClient(id);
            if (instance is null || client is null) return NotFound();

            CreateApiKeyResponse created;
            try
            {
                // The key name comes from Admin's own identity, and the key is requested with the
                // Admin role.
                var identity = await adminIdentity.GetAsync(cancellationToken);
                created = await client.CreateApiKey(identity.KeyName, AuthRole.Admin, 0L, cancellationToken);
            }
            catch (RpcException ex)
            {
                // A gRPC error from the core is an answer, not an unreachable core, so it returns
                // 200 with Success false and GrpcAuthError's text. Other exceptions give 502.
                _logger.LogError("CreateApiKey failed for instance {Id}: {Status} {Detail}", id, ex.StatusCode, ex.Status.Detail);
                return Ok(new GrpcAuthActionResultDto { Success = false, Error = GrpcAuthError(ex) });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "CreateApiKey failed for instance {Id}", id);
                return StatusCode(StatusCodes.Status502BadGateway, "Could not reach the instance");
            }

            // A success status without a key value is also a failure, and then nothing is stored.
            if (created.Status != AudioActionStatus.Success || string.IsNullOrEmpty(created.ApiKey))
            {
                return Ok(new GrpcAuthActionResultDto
                {
                    Success = false,
                    Error = string.IsNullOrEmpty(created.Error) ? "The core didn't create a key." : created.Error
                });
            }

            // The old key id is kept before the fields are overwritten, so it can be revoked
            // afterwards.
            var previousKeyId = instance.GrpcApiKeyId;
            instance.GrpcApiKey = created.ApiKey;
            instance.GrpcApiKeyId = created.Info?.Id;
            // The new key is saved and handed to CoreTrust before any revoke, so Admin's next
            // calls use it.
            await _context.SaveChangesAsync(cancellationToken);
            CoreTrust.Set(id, instance.GrpcUri, instance.TlsCaCertificatePem, instance.GrpcTlsActive, instance.GrpcApiKey);
            _logger.LogInformation("Enrolled gRPC API key {KeyId} for Admin on instance {Id}", instance.GrpcApiKeyId, id);

            // The previous key is revoked only once the new one is stored.
            if (!string.IsNullOrEmpty(previousKeyId) && previousKeyId != instance.GrpcApiKeyId)
            {
                try
                {
                    // A failed revoke is only logged. The old key may stay valid on the core, but
                    // Admin no longer uses it.
                    await client.RevokeApiKey(previousKeyId, cancellationToken);
                }
                catch (Exception ex)
                {
                    _logger.LogWarning(ex, "Could not revoke Admin's previous gRPC API key {KeyId} on instance {Id}", previousKeyId, id);
                }
            }

            // The claim runs only when the row has an Id.
            if (instance.Id is long instanceId)
                await _coreController.ClaimAsync(instanceId, false, cancellationToken);

            // Success depends on a fresh status call with the new key. A key that was created but
            // not accepted gives Success false with the status attached.
            var status = await GrpcAuthStatus(instance, cancellationToken);
            return Ok(new GrpcAuthActionResultDto
            {
                Success = status.AdminKeyAccepted,
                Error = status.AdminKeyAccepted ? null : "The key was created, but the core didn't accept it on the next call.",
                Status = status
            });
        }
    }
}
