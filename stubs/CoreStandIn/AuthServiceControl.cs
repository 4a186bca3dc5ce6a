// CoreStandIn: the gRPC access control of the stand-in core - its auth mode, the caller a call's
// API key names, the Admin recorded as its controller, revoked certificate serials, stream partner
// certificates and the streaming calls open on it, all held in memory. In mode REQUIRED a call
// without a held key is refused and a key's role must grant the method's required_permission; in
// PERMISSIVE such calls are only counted. See Program.cs.
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Grpc.Core.Interceptors;
using ValbeLia.Protos;

namespace CoreStandIn;

public sealed class AuthState
{
    public object Gate { get; } = new();
    public GrpcAuthMode Mode { get; set; }
    public ControllerInfo? Controller { get; set; }
    public List<RevokedCertificate> RevokedCertificates { get; } = new();
    public List<StreamPartnerCertificate> StreamPartners { get; } = new();

    /// <summary>The whole key handed out for each API key id, to know the caller that presents it.</summary>
    public Dictionary<string, string> KeyOf { get; } = new();

    public ulong WouldRefuse { get; set; }
    public ulong BadCredentials { get; set; }
    public Dictionary<ulong, ActiveRpcStream> Streams { get; } = new();
    public ulong NextStreamId { get; set; }

    /// <summary>The permissions each method of the contract asks for, by its path ("/package.Service/Method").</summary>
    public static readonly IReadOnlyDictionary<string, Permission[]> Required = typeof(AuthService).Assembly.GetTypes()
        .Select(t => t.GetProperty("Descriptor", BindingFlags.Public | BindingFlags.Static)?.GetValue(null))
        .OfType<FileDescriptor>()
        .SelectMany(f => f.Services).SelectMany(s => s.Methods)
        .ToDictionary(m => $"/{m.Service.FullName}/{m.Name}", RequiredOf);

    /// <summary>
    /// Read from the options' own bytes: where another assembly built from the same contract
    /// registered the extension first (the tests load the server beside the stand-in), its typed
    /// read refuses the other assembly's enum.
    /// </summary>
    private static Permission[] RequiredOf(MethodDescriptor method)
    {
        var field = PermissionsExtensions.RequiredPermission.FieldNumber;
        var required = new Google.Protobuf.Collections.RepeatedField<Permission>();
        var input = new CodedInputStream(method.GetOptions()?.ToByteArray() ?? []);
        for (uint tag; (tag = input.ReadTag()) != 0;)
            if (WireFormat.GetTagFieldNumber(tag) == field)
                required.AddEntriesFrom(input, FieldCodec.ForEnum(tag, p => (int)p, p => (Permission)p));
            else
                input.SkipLastField();
        return required.ToArray();
    }

    /// <summary>
    /// What a role may do: the roles climb viewer, operator, engineer, admin as the permissions
    /// climb view, operate, configure, administer; a peer key does peer calls only.
    /// </summary>
    public static bool Grants(AuthRole role, Permission permission) => permission switch
    {
        Permission.Public => true,
        Permission.Peer => role is AuthRole.Peer or AuthRole.Admin,
        Permission.Unspecified => role != AuthRole.Unspecified,
        _ => role != AuthRole.Peer && (int)role >= (int)permission,
    };

    /// <summary>The held, unexpired key among the "Bearer" keys of the call's authorization header.</summary>
    public (AuthPrincipal? Caller, bool BadKey) CallerOf(ServerCallContext context, CoreState state)
    {
        var keys = (context.RequestHeaders.GetValue("authorization") ?? "").Split(',')
            .Select(k => k.Trim()).Where(k => k.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            .Select(k => k["Bearer ".Length..].Trim()).ToList();
        var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        lock (state.Gate)
            lock (Gate)
                foreach (var key in keys)
                {
                    var info = state.ApiKeys.FirstOrDefault(k => KeyOf.GetValueOrDefault(k.Id) == key && (k.ExpiresUnixMs == 0 || k.ExpiresUnixMs > now));
                    if (info is null) continue;
                    info.LastUsedUnixMs = now;
                    return (new AuthPrincipal { Kind = AuthPrincipalKind.ApiKey, Id = info.Id, Name = info.Name, Role = info.Role }, false);
                }
        return (null, keys.Count > 0);
    }
}

/// <summary>Checks each call against the auth mode and keeps the streaming calls while they run.</summary>
public sealed class AuthInterceptor(AuthState auth, CoreState state) : Interceptor
{
    public override Task<TResponse> UnaryServerHandler<TRequest, TResponse>(TRequest request, ServerCallContext context,
        UnaryServerMethod<TRequest, TResponse> continuation)
    {
        Admit(context);
        return continuation(request, context);
    }

    public override async Task ServerStreamingServerHandler<TRequest, TResponse>(TRequest request, IServerStreamWriter<TResponse> responseStream,
        ServerCallContext context, ServerStreamingServerMethod<TRequest, TResponse> continuation)
    {
        var stream = Open(Admit(context), context, RpcStreamType.ServerStreaming);
        try { await continuation(request, new CountingWriter<TResponse>(responseStream, stream), context); }
        finally { Close(stream); }
    }

    public override async Task<TResponse> ClientStreamingServerHandler<TRequest, TResponse>(IAsyncStreamReader<TRequest> requestStream,
        ServerCallContext context, ClientStreamingServerMethod<TRequest, TResponse> continuation)
    {
        var stream = Open(Admit(context), context, RpcStreamType.ClientStreaming);
        try { return await continuation(new CountingReader<TRequest>(requestStream, stream), context); }
        finally { Close(stream); }
    }

    public override async Task DuplexStreamingServerHandler<TRequest, TResponse>(IAsyncStreamReader<TRequest> requestStream,
        IServerStreamWriter<TResponse> responseStream, ServerCallContext context, DuplexStreamingServerMethod<TRequest, TResponse> continuation)
    {
        var stream = Open(Admit(context), context, RpcStreamType.BidiStreaming);
        try { await continuation(new CountingReader<TRequest>(requestStream, stream), new CountingWriter<TResponse>(responseStream, stream), context); }
        finally { Close(stream); }
    }

    /// <summary>The caller (kept for the call), or the refusal the mode asks for.</summary>
    private AuthPrincipal Admit(ServerCallContext context)
    {
        var (caller, badKey) = auth.CallerOf(context, state);
        var principal = caller ?? new AuthPrincipal { Kind = AuthPrincipalKind.Anonymous };
        context.UserState["caller"] = principal;
        var required = AuthState.Required.GetValueOrDefault(context.Method) ?? [];
        var granted = required.Contains(Permission.Public)
            || (caller is not null && (required.Length == 0 || required.Any(p => AuthState.Grants(caller.Role, p))));
        lock (auth.Gate)
        {
            if (badKey) auth.BadCredentials++;
            if (granted || auth.Mode == GrpcAuthMode.Off) return principal;
            if (auth.Mode == GrpcAuthMode.Permissive) { auth.WouldRefuse++; return principal; }
        }
        throw caller is null
            ? new RpcException(new Status(StatusCode.Unauthenticated, "This core requires an API key."))
            : new RpcException(new Status(StatusCode.PermissionDenied, $"The key's role {caller.Role} may not call {context.Method}."));
    }

    private ActiveRpcStream Open(AuthPrincipal caller, ServerCallContext context, RpcStreamType type)
    {
        var connection = context.GetHttpContext().Connection;
        var stream = new ActiveRpcStream
        {
            Method = context.Method, Type = type, Peer = context.Peer, Transport = context.GetHttpContext().Request.IsHttps ? "h2" : "h2c",
            Address = connection.RemoteIpAddress?.ToString() ?? "", Port = (uint)connection.RemotePort, Caller = caller,
            StartedUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
        };
        lock (auth.Gate) auth.Streams[stream.Id = ++auth.NextStreamId] = stream;
        return stream;
    }

    private void Close(ActiveRpcStream stream)
    {
        lock (auth.Gate) auth.Streams.Remove(stream.Id);
    }

    private sealed class CountingWriter<T>(IServerStreamWriter<T> inner, ActiveRpcStream stream) : IServerStreamWriter<T>
    {
        public WriteOptions? WriteOptions { get => inner.WriteOptions; set => inner.WriteOptions = value; }

        public Task WriteAsync(T message) => WriteAsync(message, CancellationToken.None);

        public async Task WriteAsync(T message, CancellationToken cancellationToken)
        {
            await inner.WriteAsync(message, cancellationToken);
            stream.MessagesSent++;
        }
    }

    private sealed class CountingReader<T>(IAsyncStreamReader<T> inner, ActiveRpcStream stream) : IAsyncStreamReader<T>
    {
        public T Current => inner.Current;

        public async Task<bool> MoveNext(CancellationToken cancellationToken)
        {
            var more = await inner.MoveNext(cancellationToken);
            if (more) stream.MessagesReceived++;
            return more;
        }
    }
}

public sealed partial class AuthServiceImpl
{
    private static AuthPrincipal Caller(ServerCallContext context) =>
        context.UserState.TryGetValue("caller", out var caller) ? (AuthPrincipal)caller : new AuthPrincipal();

    public override Task<AuthStatus> GetAuthStatus(Empty request, ServerCallContext context)
    {
        var caller = Caller(context);
        var status = new AuthStatus
        {
            CoreId = state.CoreId, Tls = false, Caller = caller,
            CallerPermissions = { System.Enum.GetValues<Permission>().Where(p => p != Permission.Unspecified && caller.Kind != AuthPrincipalKind.Anonymous && AuthState.Grants(caller.Role, p)) },
        };
        lock (state.Gate) status.ActiveApiKeys = state.ApiKeys.Count;
        lock (auth.Gate)
        {
            status.Mode = auth.Mode;
            status.WouldRefuseCount = auth.WouldRefuse;
            status.BadCredentialCount = auth.BadCredentials;
            status.Controller = auth.Controller?.Clone();
        }
        return Task.FromResult(status);
    }

    public override Task<SetAuthModeResponse> SetAuthMode(SetAuthModeRequest request, ServerCallContext context)
    {
        lock (auth.Gate) auth.Mode = request.Mode;
        return Task.FromResult(new SetAuthModeResponse { UserData = request.UserData, Status = AudioActionStatus.Success });
    }

    /// <summary>Records the Admin that controls this core, replacing the one recorded before.</summary>
    public override Task<SetControllerResponse> SetController(SetControllerRequest request, ServerCallContext context)
    {
        if (string.IsNullOrEmpty(request.Controller?.AdminId))
            return Task.FromResult(new SetControllerResponse { UserData = request.UserData, Status = AudioActionStatus.Fail, Error = "The controller has no admin id." });
        var caller = Caller(context);
        var controller = request.Controller.Clone();
        controller.SetUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        controller.SetBy = caller.Kind == AuthPrincipalKind.Anonymous ? "anonymous" : caller.Name;
        lock (auth.Gate) auth.Controller = controller;
        return Task.FromResult(new SetControllerResponse { UserData = request.UserData, Status = AudioActionStatus.Success, Controller = controller.Clone() });
    }

    public override Task<ClearControllerResponse> ClearController(ClearControllerRequest request, ServerCallContext context)
    {
        lock (auth.Gate) auth.Controller = null;
        return Task.FromResult(new ClearControllerResponse { UserData = request.UserData, Status = AudioActionStatus.Success });
    }

    public override Task<ListActiveRpcStreamsResponse> ListActiveRpcStreams(Empty request, ServerCallContext context)
    {
        lock (auth.Gate)
            return Task.FromResult(new ListActiveRpcStreamsResponse { Streams = { auth.Streams.Values.Select(s => s.Clone()) }, SampledUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() });
    }

    /// <summary>A serial revoked again keeps its first revocation time and takes the new note.</summary>
    public override Task<RevokeCertificateResponse> RevokeCertificate(RevokeCertificateRequest request, ServerCallContext context)
    {
        var serial = request.Serial.Trim().ToUpperInvariant();
        if (serial.Length == 0 || !serial.All(Uri.IsHexDigit))
            return Task.FromResult(new RevokeCertificateResponse { UserData = request.UserData, Status = AudioActionStatus.Fail, Error = "A serial number is hex digits." });
        lock (auth.Gate)
        {
            var held = auth.RevokedCertificates.FirstOrDefault(c => c.Serial == serial);
            if (held is null) auth.RevokedCertificates.Add(new RevokedCertificate { Serial = serial, Note = request.Note, RevokedUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() });
            else held.Note = request.Note;
        }
        return Task.FromResult(new RevokeCertificateResponse { UserData = request.UserData, Status = AudioActionStatus.Success });
    }

    public override Task<ListRevokedCertificatesResponse> ListRevokedCertificates(Empty request, ServerCallContext context)
    {
        lock (auth.Gate) return Task.FromResult(new ListRevokedCertificatesResponse { Certificates = { auth.RevokedCertificates.Select(c => c.Clone()) } });
    }

    public override Task<ListStreamPartnersResponse> ListStreamPartners(Empty request, ServerCallContext context)
    {
        lock (auth.Gate) return Task.FromResult(new ListStreamPartnersResponse { Partners = { auth.StreamPartners.Select(p => p.Clone()) } });
    }

    /// <summary>Replaces the partner set with the certificates sent; one that can't be read leaves the set as it was.</summary>
    public override Task<SetStreamPartnersResponse> SetStreamPartners(SetStreamPartnersRequest request, ServerCallContext context)
    {
        var partners = new List<StreamPartnerCertificate>();
        foreach (var pem in request.CertificatePems)
        {
            try
            {
                using var certificate = X509Certificate2.CreateFromPem(pem);
                partners.Add(new StreamPartnerCertificate
                {
                    Fingerprint = string.Join(':', Convert.ToHexString(certificate.GetCertHash(HashAlgorithmName.SHA256)).Chunk(2).Select(c => new string(c))),
                    Subject = certificate.Subject, NotAfter = certificate.NotAfter.ToUniversalTime().ToString("O"), Pem = pem,
                });
            }
            catch (CryptographicException e)
            {
                return Task.FromResult(new SetStreamPartnersResponse { UserData = request.UserData, Status = AudioActionStatus.Fail,
                    Error = $"Certificate {partners.Count + 1} can't be read: {e.Message}" });
            }
        }
        var response = new SetStreamPartnersResponse { UserData = request.UserData, Status = AudioActionStatus.Success };
        lock (auth.Gate)
        {
            auth.StreamPartners.Clear();
            auth.StreamPartners.AddRange(partners);
            response.Partners.AddRange(partners.Select(p => p.Clone()));
        }
        return Task.FromResult(response);
    }
}
