/*
 * Builds a flat index of services, messages and enums, all keyed by their fully qualified name
 * with a leading dot. The input can be descriptor files, an assembly's generated protobuf classes,
 * or a live core queried over gRPC server reflection. Every factory ends by passing each file to
 * Add, which walks nested messages recursively. Advertised holds service names without the leading
 * dot. The file and assembly factories derive it from Services, while reflection takes it from the
 * server's own list. Only reflection fills Unresolvable.
 */
using System.Reflection;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Grpc.Net.Client;
using Grpc.Reflection.V1Alpha;

namespace ValbeLia.Compatibility;

public sealed class ProtoSchema
{
    /// <summary>
    /// The registry makes the RequiredPermission method option parse as a typed extension, which is
    /// what IsPeerOnly reads.
    /// </summary>
    private static readonly MessageParser<FileDescriptorProto> FileParser = FileDescriptorProto.Parser.WithExtensionRegistry(
        new ExtensionRegistry { Protos.PermissionsExtensions.RequiredPermission });

    public static FileDescriptorProto ParseFile(ByteString bytes) => FileParser.ParseFrom(bytes);

    /// <summary>
    /// When two files define the same name, the file added later wins.
    /// </summary>
    public Dictionary<string, ServiceDescriptorProto> Services { get; } = new();
    public Dictionary<string, DescriptorProto> Messages { get; } = new();
    public Dictionary<string, EnumDescriptorProto> Enums { get; } = new();

    /// <summary>
    /// Each entry has the form "service: StatusCode message", which ProtoContract matches by the
    /// name and colon prefix.
    /// </summary>
    public List<string> Unresolvable { get; } = new();

    public SortedSet<string> Advertised { get; } = new(StringComparer.Ordinal);

    /// <summary>
    /// The private constructor means a schema can only be built through the factories.
    /// </summary>
    private ProtoSchema() { }

    public static ProtoSchema FromFiles(IEnumerable<FileDescriptorProto> files)
    {
        var schema = new ProtoSchema();
        foreach (var file in files)
            schema.Add(file);
        foreach (var fqn in schema.Services.Keys)
            schema.Advertised.Add(fqn.TrimStart('.'));
        return schema;
    }

    public static ProtoSchema FromAssembly(Assembly assembly)
    {
        // Generated C# protobuf code puts each file's descriptor in a static class whose name ends
        // in Reflection, exposed through a static Descriptor property.
        var roots = assembly.GetTypes()
            .Where(t => t.IsClass && t.IsAbstract && t.IsSealed && t.Name.EndsWith("Reflection", StringComparison.Ordinal))
            .Select(t => t.GetProperty("Descriptor", BindingFlags.Static | BindingFlags.Public)?.GetValue(null))
            .OfType<FileDescriptor>();

        var byName = new Dictionary<string, FileDescriptorProto>();
        // This is a depth-first walk over dependencies. Keying by file name parses each shared
        // dependency once and stops circular imports from looping.
        var stack = new Stack<FileDescriptor>(roots);
        while (stack.Count > 0)
        {
            var file = stack.Pop();
            if (byName.ContainsKey(file.Name)) continue;
            byName[file.Name] = FileDescriptorProto.Parser.ParseFrom(file.SerializedData);
            foreach (var dep in file.Dependencies)
                stack.Push(dep);
        }

        var schema = new ProtoSchema();
        foreach (var file in byName.Values)
            schema.Add(file);
        foreach (var fqn in schema.Services.Keys)
            schema.Advertised.Add(fqn.TrimStart('.'));
        return schema;
    }

    public static async Task<ProtoSchema> FromServerReflectionAsync(GrpcChannel channel, CancellationToken cancellationToken)
    {
        var client = new ServerReflection.ServerReflectionClient(channel);
        // One bidirectional stream carries every request, so the 30-second deadline covers the
        // whole exchange, not each request.
        using var call = client.ServerReflectionInfo(deadline: DateTime.UtcNow.AddSeconds(30), cancellationToken: cancellationToken);

        // Each request is paired with the next response. This relies on the server answering one
        // reply per request, in order.
        async Task<ServerReflectionResponse> Send(ServerReflectionRequest request)
        {
            await call.RequestStream.WriteAsync(request, cancellationToken);
            if (!await call.ResponseStream.MoveNext(cancellationToken))
                throw new InvalidOperationException("The core closed the reflection stream.");
            return call.ResponseStream.Current;
        }

        var schema = new ProtoSchema();

        // List what the core serves. Services reflection can't describe go to Unresolvable
        // instead of failing the whole schema.
        var listed = await Send(new ServerReflectionRequest { ListServices = "" });
        // The names arrive without a leading dot, matching the form Advertised uses elsewhere.
        foreach (var s in listed.ListServicesResponse.Service)
            schema.Advertised.Add(s.Name);

        var files = new Dictionary<string, FileDescriptorProto>();
        void CollectFileDescriptors(ServerReflectionResponse response)
        {
            foreach (var bytes in response.FileDescriptorResponse?.FileDescriptorProto ?? Enumerable.Empty<ByteString>())
            {
                var file = ParseFile(bytes);
                // TryAdd keeps the first copy, because a response can repeat files that were
                // already received with an earlier symbol.
                files.TryAdd(file.Name, file);
            }
        }

        // The reflection service itself is left out of the query.
        foreach (var service in schema.Advertised.Where(s => !s.StartsWith("grpc.reflection.", StringComparison.Ordinal)))
        {
            var response = await Send(new ServerReflectionRequest { FileContainingSymbol = service });
            // The raw error code is cast to a gRPC status code so the entry reads as a name, not a
            // number.
            if (response.MessageResponseCase == ServerReflectionResponse.MessageResponseOneofCase.ErrorResponse)
                schema.Unresolvable.Add($"{service}: {(Grpc.Core.StatusCode)response.ErrorResponse.ErrorCode} {response.ErrorResponse.ErrorMessage}");
            else
                CollectFileDescriptors(response);
        }

        // A dependency can itself reference another file, so fetch until nothing is missing.
        string? missing;
        // The missing set is recomputed each round, because newly fetched files can bring new
        // dependencies. The loop ends once every dependency name is a key in files.
        while ((missing = files.Values.SelectMany(f => f.Dependency).FirstOrDefault(d => !files.ContainsKey(d)))
            is not null)
        {
            var response = await Send(new ServerReflectionRequest { FileByFilename = missing });
            if (response.MessageResponseCase == ServerReflectionResponse.MessageResponseOneofCase.ErrorResponse)
                files[missing] = new FileDescriptorProto { Name = missing };
            else
                CollectFileDescriptors(response);
        }

        // Completing the request side tells the server no more requests are coming.
        await call.RequestStream.CompleteAsync();

        foreach (var file in files.Values)
            schema.Add(file);
        return schema;
    }

    private void Add(FileDescriptorProto file)
    {
        // For example, package "a.b" and service "S" give ".a.b.S", and a file with no package
        // gives ".S". This matches the type-name form used in field and method descriptors.
        var prefix = string.IsNullOrEmpty(file.Package) ? "" : "." + file.Package;
        foreach (var service in file.Service)
            Services[prefix + "." + service.Name] = service;
        foreach (var message in file.MessageType)
            AddMessage(prefix, message);
        foreach (var e in file.EnumType)
            Enums[prefix + "." + e.Name] = e;
    }

    private void AddMessage(string scope, DescriptorProto message)
    {
        // Nested names chain from the parent, so Inner inside ".a.Outer" becomes ".a.Outer.Inner",
        // the same form as a field's TypeName.
        var fqn = scope + "." + message.Name;
        Messages[fqn] = message;
        foreach (var nested in message.NestedType)
            AddMessage(fqn, nested);
        foreach (var e in message.EnumType)
            Enums[fqn + "." + e.Name] = e;
    }
}
