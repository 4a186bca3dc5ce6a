/*
 * Describes the client side of the gRPC service "audio_worker.ArcherFirmwareService": one Protobuf
 * marshaller for each of the six request and response types, three method descriptors built from
 * those marshallers, and a client class that hands the descriptors to its CallInvoker.
 * GetFirmwareStatus and InstallFirmware are unary calls, each with a blocking and an async form.
 * UploadFirmware is client-streaming: the caller writes any number of UploadFirmwareRequest
 * messages and receives one UploadFirmwareResponse. All of this is static read-only state shared
 * by every client instance. Static fields initialize in the order they appear, so the service name
 * and marshallers must stay above the method descriptors that read them.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using grpc = global::Grpc.Core;
using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;

namespace ValbeLia.Protos {
  public static class ArcherFirmwareService
  {
    /// <summary>
    /// Joined with a method name to form the call path, e.g.
    /// "/audio_worker.ArcherFirmwareService/GetFirmwareStatus". It must match the name the server
    /// registers, or the server answers every call as unimplemented.
    /// </summary>
    static readonly string __ServiceName = "audio_worker.ArcherFirmwareService";

    /// <summary>
    /// Serializer shared by every marshaller below. A message that implements IBufferMessage is
    /// written straight into the context's buffer writer; any other message is first copied into a
    /// byte array.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static void __Helper_SerializeMessage(pb::IMessage message, grpc::SerializationContext context)
    {
      if (message is pb::IBufferMessage)
      {
        // The order is fixed: declare the length, write the bytes, then call the argument-less
        // Complete() that marks the written bytes as the whole payload.
        context.SetPayloadLength(message.CalculateSize());
        pb::MessageExtensions.WriteTo(message, context.GetBufferWriter());
        context.Complete();
        return;
      }
      // Fallback path: ToByteArray builds the whole message in a new array, which Complete takes
      // as the payload in one step.
      context.Complete(pb::MessageExtensions.ToByteArray(message));
    }

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static class __Helper_MessageCache<T>
    {
      /// <summary>
      /// Each closed type T gets its own copy of this static field, so the reflection check runs
      /// once per message type rather than on every call.
      /// </summary>
      public static readonly bool IsBufferMessage = global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(pb::IBufferMessage)).IsAssignableFrom(typeof(T));
    }

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static T __Helper_DeserializeMessage<T>(grpc::DeserializationContext context, pb::MessageParser<T> parser) where T : pb::IMessage<T>
    {
      // Buffer-capable parsers read the payload as a ReadOnlySequence without copying it; other
      // parsers need the contiguous array from PayloadAsNewBuffer.
      if (__Helper_MessageCache<T>.IsBufferMessage)
      {
        return parser.ParseFrom(context.PayloadAsReadOnlySequence());
      }
      return parser.ParseFrom(context.PayloadAsNewBuffer());
    }

    /// <summary>
    /// Each marshaller pairs the shared serializer with the parser for one message type, so a
    /// descriptor given the wrong marshaller would parse bytes as the wrong message.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.GetFirmwareStatusRequest> __Marshaller_audio_worker_GetFirmwareStatusRequest = grpc::Marshallers.Create<global::ValbeLia.Protos.GetFirmwareStatusRequest>(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.GetFirmwareStatusRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.GetFirmwareStatusResponse> __Marshaller_audio_worker_GetFirmwareStatusResponse = grpc::Marshallers.Create<global::ValbeLia.Protos.GetFirmwareStatusResponse>(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.GetFirmwareStatusResponse.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.UploadFirmwareRequest> __Marshaller_audio_worker_UploadFirmwareRequest = grpc::Marshallers.Create<global::ValbeLia.Protos.UploadFirmwareRequest>(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.UploadFirmwareRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.UploadFirmwareResponse> __Marshaller_audio_worker_UploadFirmwareResponse = grpc::Marshallers.Create<global::ValbeLia.Protos.UploadFirmwareResponse>(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.UploadFirmwareResponse.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.InstallFirmwareRequest> __Marshaller_audio_worker_InstallFirmwareRequest = grpc::Marshallers.Create<global::ValbeLia.Protos.InstallFirmwareRequest>(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.InstallFirmwareRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.InstallFirmwareResponse> __Marshaller_audio_worker_InstallFirmwareResponse = grpc::Marshallers.Create<global::ValbeLia.Protos.InstallFirmwareResponse>(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.InstallFirmwareResponse.Parser));

    /// <summary>
    /// Unary: one request, one response. The descriptor ties the service name, the method name and
    /// the two marshallers together, and it is what the client passes to its CallInvoker.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ValbeLia.Protos.GetFirmwareStatusRequest, global::ValbeLia.Protos.GetFirmwareStatusResponse> __Method_GetFirmwareStatus = new grpc::Method<global::ValbeLia.Protos.GetFirmwareStatusRequest, global::ValbeLia.Protos.GetFirmwareStatusResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetFirmwareStatus",
        __Marshaller_audio_worker_GetFirmwareStatusRequest,
        __Marshaller_audio_worker_GetFirmwareStatusResponse);

    /// <summary>
    /// ClientStreaming: the client sends a stream of requests and the server replies once, so the
    /// client methods for this call take no request argument.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ValbeLia.Protos.UploadFirmwareRequest, global::ValbeLia.Protos.UploadFirmwareResponse> __Method_UploadFirmware = new grpc::Method<global::ValbeLia.Protos.UploadFirmwareRequest, global::ValbeLia.Protos.UploadFirmwareResponse>(
        grpc::MethodType.ClientStreaming,
        __ServiceName,
        "UploadFirmware",
        __Marshaller_audio_worker_UploadFirmwareRequest,
        __Marshaller_audio_worker_UploadFirmwareResponse);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ValbeLia.Protos.InstallFirmwareRequest, global::ValbeLia.Protos.InstallFirmwareResponse> __Method_InstallFirmware = new grpc::Method<global::ValbeLia.Protos.InstallFirmwareRequest, global::ValbeLia.Protos.InstallFirmwareResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "InstallFirmware",
        __Marshaller_audio_worker_InstallFirmwareRequest,
        __Marshaller_audio_worker_InstallFirmwareResponse);

    /// <summary>Service descriptor</summary>
    public static pbr::ServiceDescriptor Descriptor
    {
      // Index 4 selects the fifth service declared in the ArcherReflection file descriptor. The
      // index is positional, so it depends on the order of services in that descriptor.
      get { return global::ValbeLia.Protos.ArcherReflection.Descriptor.Services[4]; }
    }

    /// <summary>Client for ArcherFirmwareService</summary>
    public class ArcherFirmwareServiceClient : grpc::ClientBase<ArcherFirmwareServiceClient>
    {
      /// <summary>
      /// Usual constructor: calls go over the given channel through the invoker that the channel
      /// creates.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public ArcherFirmwareServiceClient(grpc::ChannelBase channel) : base(channel)
      {
      }
      /// <summary>
      /// Takes a ready CallInvoker, e.g. one wrapped with interceptors, instead of a channel.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public ArcherFirmwareServiceClient(grpc::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>
      /// Parameterless constructor, reachable only from subclasses.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      protected ArcherFirmwareServiceClient() : base()
      {
      }
      /// <summary>
      /// Used by NewInstance when the base class makes a reconfigured copy of the client.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      protected ArcherFirmwareServiceClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      /// <summary>
      /// Convenience overload: bundles the headers, deadline and cancellation token into
      /// CallOptions and delegates to the overload below. A null deadline means the call has no
      /// deadline.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.GetFirmwareStatusResponse GetFirmwareStatus(global::ValbeLia.Protos.GetFirmwareStatusRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetFirmwareStatus(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.GetFirmwareStatusResponse GetFirmwareStatus(global::ValbeLia.Protos.GetFirmwareStatusRequest request, grpc::CallOptions options)
      {
        // Blocks the calling thread until the response arrives, and a failed call surfaces as an
        // RpcException. The null argument is the host, so the channel's default target is used.
        return CallInvoker.BlockingUnaryCall(__Method_GetFirmwareStatus, null, options, request);
      }
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.GetFirmwareStatusResponse> GetFirmwareStatusAsync(global::ValbeLia.Protos.GetFirmwareStatusRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetFirmwareStatusAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.GetFirmwareStatusResponse> GetFirmwareStatusAsync(global::ValbeLia.Protos.GetFirmwareStatusRequest request, grpc::CallOptions options)
      {
        // Returns at once. Awaiting the returned AsyncUnaryCall yields the response, and the call
        // also exposes the response headers and status.
        return CallInvoker.AsyncUnaryCall(__Method_GetFirmwareStatus, null, options, request);
      }
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncClientStreamingCall<global::ValbeLia.Protos.UploadFirmwareRequest, global::ValbeLia.Protos.UploadFirmwareResponse> UploadFirmware(grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // No request parameter: messages are written to the returned call's RequestStream after
        // this returns.
        return UploadFirmware(new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncClientStreamingCall<global::ValbeLia.Protos.UploadFirmwareRequest, global::ValbeLia.Protos.UploadFirmwareResponse> UploadFirmware(grpc::CallOptions options)
      {
        // The caller writes each request with RequestStream.WriteAsync, then calls
        // RequestStream.CompleteAsync before awaiting ResponseAsync. Without that last step the
        // server keeps waiting for more requests.
        return CallInvoker.AsyncClientStreamingCall(__Method_UploadFirmware, null, options);
      }
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.InstallFirmwareResponse InstallFirmware(global::ValbeLia.Protos.InstallFirmwareRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Same shape as GetFirmwareStatus: the options are bundled and passed to the blocking
        // overload.
        return InstallFirmware(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.InstallFirmwareResponse InstallFirmware(global::ValbeLia.Protos.InstallFirmwareRequest request, grpc::CallOptions options)
      {
        // Blocks until the server answers the install request, the call fails, the deadline passes
        // or the token cancels.
        return CallInvoker.BlockingUnaryCall(__Method_InstallFirmware, null, options, request);
      }
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.InstallFirmwareResponse> InstallFirmwareAsync(global::ValbeLia.Protos.InstallFirmwareRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return InstallFirmwareAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.InstallFirmwareResponse> InstallFirmwareAsync(global::ValbeLia.Protos.InstallFirmwareRequest request, grpc::CallOptions options)
      {
        // Async form of InstallFirmware; the response comes from awaiting the returned call.
        return CallInvoker.AsyncUnaryCall(__Method_InstallFirmware, null, options, request);
      }
      /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      protected override ArcherFirmwareServiceClient NewInstance(ClientBaseConfiguration configuration)
      {
        // ClientBase calls this to build copies with changed settings, such as those made by
        // WithHost, so each copy keeps the concrete client type.
        return new ArcherFirmwareServiceClient(configuration);
      }
    }
  }
}

#endregion Designer generated code
