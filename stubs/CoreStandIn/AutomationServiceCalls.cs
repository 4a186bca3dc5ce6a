// CoreStandIn: the automation calls of the stand-in core beside the rule lists - a rule switched
// on or off, a rule run by hand (counted and reported on the event stream; its actions are not
// carried out, as the stand-in acts on nothing), and a gRPC server described through its server
// reflection, as a gRPC request action would need it (an auth profile's login is not run). See
// Program.cs.
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Grpc.Net.Client;
using Grpc.Reflection.V1Alpha;
using ValbeLia.Protos;

namespace CoreStandIn;

public sealed partial class AutomationServiceImpl
{
    private const int MaxFieldDepth = 4;

    private static ControlState Control(ServerCallContext context) => context.GetHttpContext().RequestServices.GetRequiredService<ControlState>();

    public override Task<SetAutomationRuleEnabledResponse> SetAutomationRuleEnabled(SetAutomationRuleEnabledRequest request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            var rule = state.Configuration.AutomationRules.FirstOrDefault(r => r.RuleId == request.RuleId);
            if (rule is not null) rule.Enabled = request.Enabled;
            return Task.FromResult(new SetAutomationRuleEnabledResponse { UserData = request.UserData, Status = Status(rule is not null) });
        }
    }

    /// <summary>Runs the rule by hand whether or not it is on; it succeeds only when it has no action left undone.</summary>
    public override Task<TriggerAutomationRuleResponse> TriggerAutomationRule(TriggerAutomationRuleRequest request, ServerCallContext context)
    {
        AutomationEvent fired;
        lock (state.Gate)
        {
            var rule = state.Configuration.AutomationRules.FirstOrDefault(r => r.RuleId == request.RuleId);
            if (rule is null)
                return Task.FromResult(new TriggerAutomationRuleResponse { UserData = request.UserData, Status = AutomationActionStatus.Fail });
            rule.TriggerCount++;
            rule.LastTriggeredTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            // The rule's actions are never carried out here, unlike in the core this stands in
            // for. So the event reports success only for a rule with no actions, and lists each
            // action as not carried out.
            fired = new AutomationEvent
            {
                RuleId = rule.RuleId, RuleName = rule.RuleName, Timestamp = rule.LastTriggeredTimestamp, Success = rule.Actions.Count == 0,
                ConditionDetails = $"Triggered by hand ({(rule.Enabled ? "on" : "off")})",
                ActionResults = { rule.Actions.Select(a => $"{a.Type}: not carried out, the stand-in core acts on nothing") },
            };
        }
        var control = Control(context);
        control.Tell(control.AutomationFollowers, fired);
        return Task.FromResult(new TriggerAutomationRuleResponse { UserData = request.UserData, Status = AutomationActionStatus.Success });
    }

    public override async Task StreamAutomationEvents(Empty request, IServerStreamWriter<StreamAutomationEventsResponse> responseStream, ServerCallContext context)
    {
        var control = Control(context);
        var (next, stop) = control.Follow(control.AutomationFollowers);
        try
        {
            await foreach (var fired in next.ReadAllAsync(context.CancellationToken))
                await responseStream.WriteAsync(new StreamAutomationEventsResponse { Event = fired }, context.CancellationToken);
        }
        catch (OperationCanceledException)
        {
        }
        finally
        {
            stop();
        }
    }

    /// <summary>The services a gRPC server lists, and with a service named, its methods and their request fields.</summary>
    public override async Task<DescribeGrpcServerResponse> DescribeGrpcServer(DescribeGrpcServerRequest request, ServerCallContext context)
    {
        var response = new DescribeGrpcServerResponse { UserData = request.UserData, Status = AutomationActionStatus.Fail };
        var connection = request.Connection ?? new GrpcConnection();
        if (connection.Target.Length == 0)
        {
            response.Message = "Name the server to describe.";
            return response;
        }
        var address = connection.Target.Contains("://") ? connection.Target : (connection.UseTls ? "https://" : "http://") + connection.Target;
        using var handler = new SocketsHttpHandler();
        if (connection.SkipTlsVerify) handler.SslOptions.RemoteCertificateValidationCallback = (_, _, _, _) => true;
        var headers = new Metadata();
        foreach (var (name, value) in connection.Metadata) headers.Add(name, value);
        try
        {
            using var channel = GrpcChannel.ForAddress(address, new GrpcChannelOptions { HttpHandler = handler });
            using var call = new ServerReflection.ServerReflectionClient(channel).ServerReflectionInfo(headers,
                DateTime.UtcNow.AddMilliseconds(connection.TimeoutMs > 0 ? connection.TimeoutMs : 5000), context.CancellationToken);
            async Task<ServerReflectionResponse> Ask(ServerReflectionRequest asked)
            {
                await call.RequestStream.WriteAsync(asked);
                if (!await call.ResponseStream.MoveNext(context.CancellationToken))
                    throw new RpcException(new Grpc.Core.Status(StatusCode.Unavailable, "The server ended its reflection stream."));
                if (call.ResponseStream.Current.ErrorResponse is { } error)
                    throw new RpcException(new Grpc.Core.Status((StatusCode)error.ErrorCode, error.ErrorMessage));
                return call.ResponseStream.Current;
            }

            response.Services.AddRange((await Ask(new ServerReflectionRequest { ListServices = "" })).ListServicesResponse.Service.Select(s => s.Name));
            if (request.Service.Length > 0)
            {
                var files = new Dictionary<string, FileDescriptorProto>();
                var answer = await Ask(new ServerReflectionRequest { FileContainingSymbol = request.Service });
                while (true)
                {
                    foreach (var proto in answer.FileDescriptorResponse.FileDescriptorProto.Select(FileDescriptorProto.Parser.ParseFrom))
                        files.TryAdd(proto.Name, proto);
                    var missing = files.Values.SelectMany(f => f.Dependency).FirstOrDefault(d => !files.ContainsKey(d));
                    if (missing is null) break;
                    answer = await Ask(new ServerReflectionRequest { FileByFilename = missing });
                }
                var ordered = new List<FileDescriptorProto>();
                void Add(FileDescriptorProto file)
                {
                    if (ordered.Contains(file)) return;
                    foreach (var dependency in file.Dependency) Add(files[dependency]);
                    ordered.Add(file);
                }
                foreach (var file in files.Values) Add(file);
                var service = FileDescriptor.BuildFromByteStrings(ordered.Select(f => f.ToByteString()))
                    .SelectMany(f => f.Services).First(s => s.FullName == request.Service);
                response.Service = service.FullName;
                response.Methods.AddRange(service.Methods.Select(m => new GrpcMethodInfo
                {
                    Name = m.Name, InputType = m.InputType.FullName, OutputType = m.OutputType.FullName,
                    ClientStreaming = m.IsClientStreaming, ServerStreaming = m.IsServerStreaming, RequestFields = { Fields(m.InputType, "", 0) },
                }));
                response.DescriptorSet = new FileDescriptorSet { File = { ordered } }.ToByteString();
            }
            await call.RequestStream.CompleteAsync();
            response.Status = AutomationActionStatus.Success;
        }
        catch (RpcException e)
        {
            response.Message = $"{e.StatusCode}: {e.Status.Detail}";
        }
        return response;
    }

    private static IEnumerable<GrpcFieldInfo> Fields(MessageDescriptor message, string prefix, int depth)
    {
        foreach (var field in message.Fields.InDeclarationOrder())
        {
            var info = new GrpcFieldInfo
            {
                Path = prefix + field.Name, Name = field.Name, Kind = KindOf(field.FieldType), Repeated = field.IsRepeated, Depth = depth, MapEntry = field.IsMap,
                TypeName = field.FieldType == FieldType.Message ? field.MessageType.FullName : field.FieldType == FieldType.Enum ? field.EnumType.FullName : "",
            };
            if (field.FieldType == FieldType.Enum) info.EnumValues.AddRange(field.EnumType.Values.Select(v => v.Name));
            yield return info;
            if (field.FieldType == FieldType.Message && !field.IsRepeated && depth + 1 < MaxFieldDepth)
                foreach (var inner in Fields(field.MessageType, info.Path + ".", depth + 1))
                    yield return inner;
        }
    }

    private static GrpcFieldKind KindOf(FieldType type) => type switch
    {
        FieldType.String => GrpcFieldKind.String,
        FieldType.Bytes => GrpcFieldKind.Bytes,
        FieldType.Bool => GrpcFieldKind.Bool,
        FieldType.Int32 or FieldType.SInt32 or FieldType.SFixed32 => GrpcFieldKind.Int32,
        FieldType.Int64 or FieldType.SInt64 or FieldType.SFixed64 => GrpcFieldKind.Int64,
        FieldType.UInt32 or FieldType.Fixed32 => GrpcFieldKind.Uint32,
        FieldType.UInt64 or FieldType.Fixed64 => GrpcFieldKind.Uint64,
        FieldType.Float => GrpcFieldKind.Float,
        FieldType.Double => GrpcFieldKind.Double,
        FieldType.Enum => GrpcFieldKind.Enum,
        FieldType.Message or FieldType.Group => GrpcFieldKind.Message,
        _ => GrpcFieldKind.Unknown,
    };
}
