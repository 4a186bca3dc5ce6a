/*
 * Checks whether a core answers at an address by calling GetAuthStatus on AuthService. It reports
 * whether the core was reached, whether TLS was used, whether the certificate chained to the given
 * CA, and the auth status or an error. ProbeAsync chooses which transports to try and in what
 * order, and builds a fresh channel for each attempt with CreateChannel. The certificate callback
 * reports what happened in the handshake by setting two locals through onChain and onRefused.
 */
using Grpc.Core;
using Grpc.Net.Client;
using ValbeLia.Protos;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace ValbeLia.Security;

public static class CoreProbe
{
    public sealed record Result(bool Reached, bool Tls, bool Verified, AuthStatus? Status, string? Error);

    public static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(5);

    public static async Task<Result> ProbeAsync(string address, string? caPem, string? apiKey,
        TimeSpan timeout, CancellationToken cancellationToken)
    {
        if (!Uri.TryCreate(address, UriKind.Absolute, out var uri) ||
            uri.Scheme is not ("http" or "https"))
            return new Result(false, false, false, null, "The address isn't an http:// or https:// address.");

        var ca = CoreTrust.LoadCa(caPem);
        var transports = uri.Scheme == Uri.UriSchemeHttps ? new[] { true }
            : apiKey != null ? new[] { true, false } : new[] { false, true };
        string? finalError = null;

        foreach (var tls in transports)
        {
            // Both flags are reset on each attempt, set during the handshake, and read after the
            // call returns or throws.
            var chainVerified = false;
            var refusedCertificate = false;
            try
            {
                using var channel = CreateChannel(uri, tls, ca, apiKey, timeout,
                    onChain: verified => chainVerified = verified,
                    onRefused: () => refusedCertificate = true);

                var status = await new AuthService.AuthServiceClient(channel).GetAuthStatusAsync(new(),
                    deadline: DateTime.UtcNow + timeout, cancellationToken: cancellationToken);
                // On plaintext the callback never runs, so chainVerified stays false and Verified
                // is false.
                return new Result(true, tls, tls && chainVerified, status, null);
            }
            catch (RpcException ex)
            {
                finalError = refusedCertificate
                    ? "The core's certificate doesn't come from the CA Admin trusts for it, so Admin didn't send the key."
                    : ex.StatusCode == StatusCode.Unimplemented
                        ? "The core doesn't support gRPC authentication. Update the core."
                        : ex.Status.Detail;
                // A refused certificate ends the loop, so the other transport is never tried.
                if (refusedCertificate)
                    break;
            }
            catch (Exception ex) when (ex is HttpRequestException or InvalidOperationException)
            {
                // Wrong scheme for this address — try the other one before giving up.
                finalError = ex.Message;
            }
        }

        // This is reached only when every attempt failed, and the error is the last one recorded.
        return new Result(false, false, false, null, finalError ?? "Admin couldn't reach the core.");
    }

    private static GrpcChannel CreateChannel(Uri uri, bool tls, X509Certificate2Collection? ca,
        string? apiKey, TimeSpan timeout, Action<bool> onChain, Action onRefused)
    {
        // The scheme is rewritten for each attempt, so an http address can be tried over TLS.
        var target = new UriBuilder(uri) { Scheme = tls ? Uri.UriSchemeHttps : Uri.UriSchemeHttp }.Uri;
        var handler = new SocketsHttpHandler { ConnectTimeout = timeout };

        if (tls)
        {
            handler.SslOptions = new SslClientAuthenticationOptions
            {
                RemoteCertificateValidationCallback = (_, certificate, _, errors) =>
                {
                    // With no CA this is false, even for a certificate the system accepts.
                    var verified = ca != null && CoreTrust.ChainsTo(ca, certificate, errors);
                    onChain(verified);
                    // With a key at hand, a certificate that doesn't chain to the CA (or, with
                    // no CA, that the system doesn't accept) is refused here, so the key is
                    // never sent over that connection.
                    var trusted = apiKey == null || (ca == null ? errors == SslPolicyErrors.None : verified);
                    if (!trusted)
                        onRefused();
                    return trusted;
                }
            };
        }

        CallCredentials? key = apiKey == null ? null : CallCredentials.FromInterceptor((_, metadata) =>
        {
            // The interceptor runs for each call, so the header goes on every request sent over
            // this channel.
            metadata.Add("authorization", $"Bearer {apiKey}");
            return Task.CompletedTask;
        });
        // ForAddress refuses call credentials on a plaintext channel unless the options
        // allow it, hence the flag.
        var transport = tls ? ChannelCredentials.SecureSsl : ChannelCredentials.Insecure;
        return GrpcChannel.ForAddress(target, new GrpcChannelOptions
        {
            HttpHandler = handler,
            Credentials = key == null ? transport : ChannelCredentials.Create(transport, key),
            UnsafeUseInsecureChannelCallCredentials = !tls
        });
    }
}
