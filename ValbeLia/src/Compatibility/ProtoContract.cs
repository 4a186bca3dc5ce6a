/*
 * Checks whether a core's gRPC schema still serves everything a service's schema expects, and
 * reports each difference as a ContractFinding that is either Breaking or Drift. Compare works in
 * three phases that share one work list. It first matches services and RPCs by name. It then walks
 * every message reachable from those RPCs breadth-first, queuing nested message types as it meets
 * them. Last, it checks the enums collected along the way. Fields and enum values are paired by
 * number, so a name change is only cosmetic. IsPeerOnly keeps RPCs meant only for the other end
 * out of the "only on core" drift, and Format renders the findings as text grouped by severity.
 */
using Google.Protobuf.Reflection;
using ValbeLia.Protos;

namespace ValbeLia.Compatibility;

public static class ProtoContract
{
    /// <summary>
    /// Only types reachable from the service's RPCs are compared, so anything the core defines but
    /// the service never uses produces no finding here. Findings come out in phase order: services
    /// and RPCs, then messages in queue order, then enums.
    /// </summary>
    public static IReadOnlyList<ContractFinding> Compare(ProtoSchema service, ProtoSchema core)
    {
        var findings = new List<ContractFinding>();
        // The queue may hold a name more than once; visitedMessages drops repeats at dequeue time,
        // which also stops self-referencing messages from looping forever.
        var messages = new Queue<string>();
        // A set, because many fields can share one enum; enums are checked only after every
        // message is walked, so all of them are known by then.
        var enums = new HashSet<string>();
        var visitedMessages = new HashSet<string>();

        // Keys carry a leading dot (".pkg.Svc"), and ordinal ordering keeps the report stable from
        // run to run.
        foreach (var (fqn, ours) in service.Services.OrderBy(s => s.Key, StringComparer.Ordinal))
        {
            var plain = fqn.TrimStart('.');
            if (!core.Services.TryGetValue(fqn, out var theirs))
            {
                // ProtoSchema writes Unresolvable entries as "name: status message". Matching on
                // name plus colon keeps "a.B" from matching an entry for "a.BC". A service that
                // reflection failed to describe is only Drift, because it was never compared.
                var why = core.Unresolvable.FirstOrDefault(u => u.StartsWith(plain + ":", StringComparison.Ordinal));
                if (why is not null)
                    findings.Add(new ContractFinding(ContractSeverity.Drift, ContractChange.Cosmetic, ContractElement.Service,
                        plain, plain, $"the core lists this service but reflection could not describe it ({why}), so it was not compared"));
                else
                    findings.Add(new ContractFinding(ContractSeverity.Breaking, ContractChange.MissingOnCore, ContractElement.Service,
                        plain, plain, "the core does not serve this service"));
                continue;
            }

            foreach (var method in ours.Method)
            {
                var path = plain + "/" + method.Name;
                // RPCs are paired by name only; a renamed RPC shows up as missing on one side and
                // extra on the other.
                var peer = theirs.Method.FirstOrDefault(m => m.Name == method.Name);
                if (peer is null)
                {
                    findings.Add(new ContractFinding(ContractSeverity.Breaking, ContractChange.MissingOnCore,
                        ContractElement.Method, path, path, "the core does not have this RPC"));
                    continue;
                }
                // Input and output types are fully qualified names with a leading dot, compared as
                // plain strings.
                if (peer.InputType != method.InputType || peer.OutputType != method.OutputType)
                    findings.Add(new ContractFinding(ContractSeverity.Breaking, ContractChange.Mismatch,
                        ContractElement.Method, path, path,
                        $"signature differs: service ({method.InputType}) -> {method.OutputType}, core ({peer.InputType}) -> {peer.OutputType}"));
                if (peer.ClientStreaming != method.ClientStreaming || peer.ServerStreaming != method.ServerStreaming)
                    findings.Add(new ContractFinding(ContractSeverity.Breaking, ContractChange.Mismatch,
                        ContractElement.Method, path, path, $"streaming differs: service {Streaming(method)}, core {Streaming(peer)}"));
                // Both types are queued even when the signature differs, so their fields are still
                // checked under the service's type names.
                messages.Enqueue(method.InputType);
                messages.Enqueue(method.OutputType);
            }
            // RPCs only the core has are Drift, not Breaking, and peer-only ones are left out
            // entirely.
            foreach (var peer in theirs.Method.Where(m => ours.Method.All(o => o.Name != m.Name) && !IsPeerOnly(m)))
            {
                var path = plain + "/" + peer.Name;
                findings.Add(new ContractFinding(ContractSeverity.Drift, ContractChange.OnlyOnCore,
                    ContractElement.Method, path, path, "only the core has this RPC"));
            }
        }

        while (messages.TryDequeue(out var name))
        {
            // A name the service schema can't resolve is skipped silently, and so is any name
            // already handled.
            if (!visitedMessages.Add(name) || !service.Messages.TryGetValue(name, out var ours)) continue;
            var scope = name.TrimStart('.');
            if (!core.Messages.TryGetValue(name, out var theirs))
            {
                findings.Add(new ContractFinding(ContractSeverity.Breaking, ContractChange.MissingOnCore,
                    ContractElement.Message, scope, scope, "the core has no message of this name"));
                continue;
            }
            foreach (var field in ours.Field)
            {
                var path = scope + "." + field.Name;
                var where = $"{scope}.{field.Name} (= {field.Number})";
                // The protobuf wire format identifies fields by number, so pairing by number shows
                // what actually happens to data on the wire.
                var peer = theirs.Field.FirstOrDefault(f => f.Number == field.Number);
                if (peer is null)
                {
                    findings.Add(new ContractFinding(ContractSeverity.Breaking, ContractChange.MissingOnCore,
                        ContractElement.Field, path, where, "the core has no field with this number: what the service sends in it is dropped, and it never arrives"));
                }
                else
                {
                    // Both parts are needed. TypeName is empty for scalars, so int32 against int64
                    // differs only in Type, while two message fields differ only in TypeName.
                    if (peer.Type != field.Type || peer.TypeName != field.TypeName)
                        findings.Add(new ContractFinding(ContractSeverity.Breaking, ContractChange.Mismatch,
                            ContractElement.Field, path, where, $"type differs: service {TypeOf(field)}, core {TypeOf(peer)}"));
                    // A label change, for example repeated against optional, changes how the
                    // values are encoded and read.
                    if (peer.Label != field.Label)
                        findings.Add(new ContractFinding(ContractSeverity.Breaking, ContractChange.Mismatch,
                            ContractElement.Field, path, where, $"label differs: service {field.Label}, core {peer.Label}"));
                    if (peer.Name != field.Name)
                        findings.Add(new ContractFinding(ContractSeverity.Drift, ContractChange.Cosmetic,
                            ContractElement.Field, path, where, $"the core calls this field '{peer.Name}'"));
                    // A proto3 optional change alters only presence tracking, not the wire
                    // encoding, so it counts as Drift.
                    if (peer.Proto3Optional != field.Proto3Optional)
                        findings.Add(new ContractFinding(ContractSeverity.Drift, ContractChange.Cosmetic,
                            ContractElement.Field, path, where, $"presence differs: service {(field.Proto3Optional ? "optional" : "implicit")}, core {(peer.Proto3Optional ? "optional" : "implicit")}"));
                }
                // Nested types are queued by the service's type name whether or not a peer field
                // was found. This is also how the entry messages behind map fields get visited.
                if (field.Type == FieldDescriptorProto.Types.Type.Message)
                    messages.Enqueue(field.TypeName);
                else if (field.Type == FieldDescriptorProto.Types.Type.Enum)
                    enums.Add(field.TypeName);
            }
            // Core-only fields are matched by number, so a field the core merely renamed is never
            // reported here.
            foreach (var peer in theirs.Field.Where(f => ours.Field.All(o => o.Number != f.Number)))
            {
                var path = scope + "." + peer.Name;
                findings.Add(new ContractFinding(ContractSeverity.Drift, ContractChange.OnlyOnCore, ContractElement.Field,
                    path, $"{scope}.{peer.Name} (= {peer.Number})",
                    "only the core has this field: the service never sends it and ignores it when it arrives"));
            }
        }

        // Ordinal order makes enum findings deterministic, because a HashSet has no stable
        // enumeration order.
        foreach (var name in enums.Order(StringComparer.Ordinal))
        {
            var scope = name.TrimStart('.');
            // An enum the service schema doesn't define can't be compared and is skipped.
            if (!service.Enums.TryGetValue(name, out var ours)) continue;
            if (!core.Enums.TryGetValue(name, out var theirs))
            {
                findings.Add(new ContractFinding(ContractSeverity.Breaking, ContractChange.MissingOnCore,
                    ContractElement.Enum, scope, scope, "the core has no enum of this name"));
                continue;
            }
            foreach (var value in ours.Value)
            {
                var path = scope + "." + value.Name;
                var where = $"{scope}.{value.Name} (= {value.Number})";
                // Values are paired by number because that is what travels on the wire; the name
                // is only cosmetic.
                var peer = theirs.Value.FirstOrDefault(v => v.Number == value.Number);
                if (peer is null)
                    findings.Add(new ContractFinding(ContractSeverity.Breaking, ContractChange.MissingOnCore,
                        ContractElement.EnumValue, path, where, "the core has no value with this number"));
                else if (peer.Name != value.Name)
                    findings.Add(new ContractFinding(ContractSeverity.Drift, ContractChange.Cosmetic,
                        ContractElement.EnumValue, path, where, $"the core calls this value '{peer.Name}'"));
            }
            foreach (var peer in theirs.Value.Where(v => ours.Value.All(o => o.Number != v.Number)))
                findings.Add(new ContractFinding(ContractSeverity.Drift, ContractChange.OnlyOnCore, ContractElement.EnumValue,
                    scope + "." + peer.Name, $"{scope}.{peer.Name} (= {peer.Number})", "only the core has this value: the service can't name it when the core sends it"));
        }

        return findings;
    }

    /// <summary>Services only the Core offers, leaving out reflection and services made
    /// only of Peer RPCs. They're surface the web panel could use, so they are reported
    /// apart from the contract comparison.</summary>
    public static IReadOnlyList<ContractFinding> CoreOnlyServices(ProtoSchema service, ProtoSchema core) =>
        core.Advertised.Except(service.Advertised, StringComparer.Ordinal)
            .Where(s => !s.StartsWith("grpc.reflection.", StringComparison.Ordinal))
            .Where(s => !core.Services.TryGetValue("." + s, out var def) || !IsPeerOnly(def))
            .Order(StringComparer.Ordinal)
            .Select(s => new ContractFinding(ContractSeverity.Drift, ContractChange.OnlyOnCore, ContractElement.Service,
                s, s, "only the core has this service"))
            .ToList();

    /// <summary>An RPC whose required permissions are all Peer exists only to be called
    /// by the other end.</summary>
    public static bool IsPeerOnly(MethodDescriptorProto method)
    {
        // Options may be null, which makes required null and the result false. An RPC with no
        // permissions at all is not peer-only.
        var required = method.Options?.GetExtension(PermissionsExtensions.RequiredPermission);
        // At least one permission must be present, and every permission must be Peer.
        return required is { Count: > 0 } && required.All(p => p == Permission.Peer);
    }

    /// <summary>
    /// The Count check stops a service with no methods from counting as peer-only, since All over
    /// an empty list is true.
    /// </summary>
    public static bool IsPeerOnly(ServiceDescriptorProto service) =>
        service.Method.Count > 0 && service.Method.All(IsPeerOnly);

    public static string Format(IEnumerable<ContractFinding> findings)
    {
        var builder = new System.Text.StringBuilder();
        // Groups appear in the numeric order of the severity enum, and findings within a group are
        // sorted by Where.
        foreach (var group in findings.GroupBy(f => f.Severity).OrderBy(g => g.Key))
        {
            builder.AppendLine($"{group.Key} ({group.Count()}):");
            foreach (var finding in group.OrderBy(f => f.Where, StringComparer.Ordinal))
                builder.AppendLine($"  {finding}");
        }
        return builder.ToString();
    }

    private static string Streaming(MethodDescriptorProto method) =>
        (method.ClientStreaming, method.ServerStreaming) switch
        {
            (false, false) => "unary",
            (false, true) => "server streaming",
            (true, false) => "client streaming",
            (true, true) => "bidirectional",
        };

    /// <summary>
    /// Message and enum fields show the type name without its leading dot. Scalars show the
    /// lower-cased enum name, for example Int32 becomes "int32".
    /// </summary>
    private static string TypeOf(FieldDescriptorProto field) => field.Type switch
    {
        FieldDescriptorProto.Types.Type.Message or FieldDescriptorProto.Types.Type.Enum => field.TypeName.TrimStart('.'),
        _ => field.Type.ToString().ToLowerInvariant(),
    };
}
