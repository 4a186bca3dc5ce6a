#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using grpc = global::Grpc.Core;
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace ValbeLia.Protos {
  [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
  public static class PanelService
  {
    static readonly string __ServiceName = "audio_worker.PanelService";

    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.SetPanelConfigurationRequest> __Marshaller_audio_worker_SetPanelConfigurationRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.SetPanelConfigurationRequest.Parser));
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.SetPanelConfigurationResponse> __Marshaller_audio_worker_SetPanelConfigurationResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.SetPanelConfigurationResponse.Parser));
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.SetPanelConfigurationsRequest> __Marshaller_audio_worker_SetPanelConfigurationsRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.SetPanelConfigurationsRequest.Parser));
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.SetPanelConfigurationsResponse> __Marshaller_audio_worker_SetPanelConfigurationsResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.SetPanelConfigurationsResponse.Parser));
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.GetPanelConfigurationRequest> __Marshaller_audio_worker_GetPanelConfigurationRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.GetPanelConfigurationRequest.Parser));
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.GetPanelConfigurationResponse> __Marshaller_audio_worker_GetPanelConfigurationResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.GetPanelConfigurationResponse.Parser));
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.GetPanelConfigurationByNameRequest> __Marshaller_audio_worker_GetPanelConfigurationByNameRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.GetPanelConfigurationByNameRequest.Parser));
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.GetPanelConfigurationByNameResponse> __Marshaller_audio_worker_GetPanelConfigurationByNameResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.GetPanelConfigurationByNameResponse.Parser));
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.RemovePanelConfigurationsRequest> __Marshaller_audio_worker_RemovePanelConfigurationsRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.RemovePanelConfigurationsRequest.Parser));
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.RemovePanelConfigurationsResponse> __Marshaller_audio_worker_RemovePanelConfigurationsResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.RemovePanelConfigurationsResponse.Parser));
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.GetPanelConfigurationsRequest> __Marshaller_audio_worker_GetPanelConfigurationsRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.GetPanelConfigurationsRequest.Parser));
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.GetPanelConfigurationsResponse> __Marshaller_audio_worker_GetPanelConfigurationsResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.GetPanelConfigurationsResponse.Parser));
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.ChangeKeyStateRequest> __Marshaller_audio_worker_ChangeKeyStateRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.ChangeKeyStateRequest.Parser));
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.ChangeKeyStateResponse> __Marshaller_audio_worker_ChangeKeyStateResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.ChangeKeyStateResponse.Parser));
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.ChangeKeyVolumeRequest> __Marshaller_audio_worker_ChangeKeyVolumeRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.ChangeKeyVolumeRequest.Parser));
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.ChangeKeyVolumeResponse> __Marshaller_audio_worker_ChangeKeyVolumeResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.ChangeKeyVolumeResponse.Parser));
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::Google.Protobuf.WellKnownTypes.Empty> __Marshaller_google_protobuf_Empty = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Protobuf.WellKnownTypes.Empty.Parser));
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.StreamPanelConfigurationRequest> __Marshaller_audio_worker_StreamPanelConfigurationRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.StreamPanelConfigurationRequest.Parser));
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.StreamPanelConfigurationResponse> __Marshaller_audio_worker_StreamPanelConfigurationResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.StreamPanelConfigurationResponse.Parser));
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.StreamPanelKeyChangeRequest> __Marshaller_audio_worker_StreamPanelKeyChangeRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.StreamPanelKeyChangeRequest.Parser));
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.StreamPanelKeyChangeResponse> __Marshaller_audio_worker_StreamPanelKeyChangeResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.StreamPanelKeyChangeResponse.Parser));
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.GetConnectedPanelsRequest> __Marshaller_audio_worker_GetConnectedPanelsRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.GetConnectedPanelsRequest.Parser));
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.GetConnectedPanelsResponse> __Marshaller_audio_worker_GetConnectedPanelsResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.GetConnectedPanelsResponse.Parser));
    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.StreamConnectedPanelsResponse> __Marshaller_audio_worker_StreamConnectedPanelsResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.StreamConnectedPanelsResponse.Parser));

    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ValbeLia.Protos.SetPanelConfigurationRequest, global::ValbeLia.Protos.SetPanelConfigurationResponse> __Method_SetPanelConfiguration = new grpc::Method<global::ValbeLia.Protos.SetPanelConfigurationRequest, global::ValbeLia.Protos.SetPanelConfigurationResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetPanelConfiguration",
        __Marshaller_audio_worker_SetPanelConfigurationRequest,
        __Marshaller_audio_worker_SetPanelConfigurationResponse);

    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ValbeLia.Protos.SetPanelConfigurationsRequest, global::ValbeLia.Protos.SetPanelConfigurationsResponse> __Method_SetPanelConfigurations = new grpc::Method<global::ValbeLia.Protos.SetPanelConfigurationsRequest, global::ValbeLia.Protos.SetPanelConfigurationsResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetPanelConfigurations",
        __Marshaller_audio_worker_SetPanelConfigurationsRequest,
        __Marshaller_audio_worker_SetPanelConfigurationsResponse);

    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ValbeLia.Protos.GetPanelConfigurationRequest, global::ValbeLia.Protos.GetPanelConfigurationResponse> __Method_GetPanelConfiguration = new grpc::Method<global::ValbeLia.Protos.GetPanelConfigurationRequest, global::ValbeLia.Protos.GetPanelConfigurationResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetPanelConfiguration",
        __Marshaller_audio_worker_GetPanelConfigurationRequest,
        __Marshaller_audio_worker_GetPanelConfigurationResponse);

    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ValbeLia.Protos.GetPanelConfigurationByNameRequest, global::ValbeLia.Protos.GetPanelConfigurationByNameResponse> __Method_GetPanelConfigurationByName = new grpc::Method<global::ValbeLia.Protos.GetPanelConfigurationByNameRequest, global::ValbeLia.Protos.GetPanelConfigurationByNameResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetPanelConfigurationByName",
        __Marshaller_audio_worker_GetPanelConfigurationByNameRequest,
        __Marshaller_audio_worker_GetPanelConfigurationByNameResponse);

    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ValbeLia.Protos.RemovePanelConfigurationsRequest, global::ValbeLia.Protos.RemovePanelConfigurationsResponse> __Method_RemovePanelConfigurations = new grpc::Method<global::ValbeLia.Protos.RemovePanelConfigurationsRequest, global::ValbeLia.Protos.RemovePanelConfigurationsResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "RemovePanelConfigurations",
        __Marshaller_audio_worker_RemovePanelConfigurationsRequest,
        __Marshaller_audio_worker_RemovePanelConfigurationsResponse);

    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ValbeLia.Protos.GetPanelConfigurationsRequest, global::ValbeLia.Protos.GetPanelConfigurationsResponse> __Method_GetPanelConfigurations = new grpc::Method<global::ValbeLia.Protos.GetPanelConfigurationsRequest, global::ValbeLia.Protos.GetPanelConfigurationsResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetPanelConfigurations",
        __Marshaller_audio_worker_GetPanelConfigurationsRequest,
        __Marshaller_audio_worker_GetPanelConfigurationsResponse);

    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ValbeLia.Protos.ChangeKeyStateRequest, global::ValbeLia.Protos.ChangeKeyStateResponse> __Method_ChangeKeyState = new grpc::Method<global::ValbeLia.Protos.ChangeKeyStateRequest, global::ValbeLia.Protos.ChangeKeyStateResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ChangeKeyState",
        __Marshaller_audio_worker_ChangeKeyStateRequest,
        __Marshaller_audio_worker_ChangeKeyStateResponse);

    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ValbeLia.Protos.ChangeKeyVolumeRequest, global::ValbeLia.Protos.ChangeKeyVolumeResponse> __Method_ChangeKeyVolume = new grpc::Method<global::ValbeLia.Protos.ChangeKeyVolumeRequest, global::ValbeLia.Protos.ChangeKeyVolumeResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ChangeKeyVolume",
        __Marshaller_audio_worker_ChangeKeyVolumeRequest,
        __Marshaller_audio_worker_ChangeKeyVolumeResponse);

    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::ValbeLia.Protos.GetPanelConfigurationResponse> __Method_GetMyPanelConfiguration = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::ValbeLia.Protos.GetPanelConfigurationResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetMyPanelConfiguration",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_audio_worker_GetPanelConfigurationResponse);

    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ValbeLia.Protos.StreamPanelConfigurationRequest, global::ValbeLia.Protos.StreamPanelConfigurationResponse> __Method_StreamPanelConfiguration = new grpc::Method<global::ValbeLia.Protos.StreamPanelConfigurationRequest, global::ValbeLia.Protos.StreamPanelConfigurationResponse>(
        grpc::MethodType.ServerStreaming,
        __ServiceName,
        "StreamPanelConfiguration",
        __Marshaller_audio_worker_StreamPanelConfigurationRequest,
        __Marshaller_audio_worker_StreamPanelConfigurationResponse);

    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ValbeLia.Protos.StreamPanelKeyChangeRequest, global::ValbeLia.Protos.StreamPanelKeyChangeResponse> __Method_StreamKeyChanges = new grpc::Method<global::ValbeLia.Protos.StreamPanelKeyChangeRequest, global::ValbeLia.Protos.StreamPanelKeyChangeResponse>(
        grpc::MethodType.ServerStreaming,
        __ServiceName,
        "StreamKeyChanges",
        __Marshaller_audio_worker_StreamPanelKeyChangeRequest,
        __Marshaller_audio_worker_StreamPanelKeyChangeResponse);

    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ValbeLia.Protos.GetConnectedPanelsRequest, global::ValbeLia.Protos.GetConnectedPanelsResponse> __Method_GetConnectedPanels = new grpc::Method<global::ValbeLia.Protos.GetConnectedPanelsRequest, global::ValbeLia.Protos.GetConnectedPanelsResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetConnectedPanels",
        __Marshaller_audio_worker_GetConnectedPanelsRequest,
        __Marshaller_audio_worker_GetConnectedPanelsResponse);

    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::ValbeLia.Protos.StreamConnectedPanelsResponse> __Method_StreamConnectedPanels = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::ValbeLia.Protos.StreamConnectedPanelsResponse>(
        grpc::MethodType.ServerStreaming,
        __ServiceName,
        "StreamConnectedPanels",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_audio_worker_StreamConnectedPanelsResponse);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      get { return global::ValbeLia.Protos.PanelReflection.Descriptor.Services[0]; }
    }

    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static void __Helper_SerializeMessage(global::Google.Protobuf.IMessage message, grpc::SerializationContext context)
    {
      if (message is global::Google.Protobuf.IBufferMessage)
      {
        context.SetPayloadLength(message.CalculateSize());
        global::Google.Protobuf.MessageExtensions.WriteTo(message, context.GetBufferWriter());
        context.Complete();
        return;
      }
      context.Complete(global::Google.Protobuf.MessageExtensions.ToByteArray(message));
    }

    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static T __Helper_DeserializeMessage<T>(grpc::DeserializationContext context, global::Google.Protobuf.MessageParser<T> parser) where T : global::Google.Protobuf.IMessage<T>
    {
      if (__Helper_MessageCache<T>.IsBufferMessage)
      {
        return parser.ParseFrom(context.PayloadAsReadOnlySequence());
      }
      return parser.ParseFrom(context.PayloadAsNewBuffer());
    }

    [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static class __Helper_MessageCache<T>
    {
      public static readonly bool IsBufferMessage = global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::Google.Protobuf.IBufferMessage)).IsAssignableFrom(typeof(T));
    }

    /// <summary>Client for PanelService</summary>
    public class PanelServiceClient : grpc::ClientBase<PanelServiceClient>
    {
      /// <summary>Creates a new client for PanelService</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public PanelServiceClient(grpc::ChannelBase channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for PanelService that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public PanelServiceClient(grpc::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      protected PanelServiceClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      protected PanelServiceClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.SetPanelConfigurationResponse SetPanelConfiguration(global::ValbeLia.Protos.SetPanelConfigurationRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SetPanelConfiguration(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.SetPanelConfigurationResponse SetPanelConfiguration(global::ValbeLia.Protos.SetPanelConfigurationRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_SetPanelConfiguration, null, options, request);
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.SetPanelConfigurationResponse> SetPanelConfigurationAsync(global::ValbeLia.Protos.SetPanelConfigurationRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SetPanelConfigurationAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.SetPanelConfigurationResponse> SetPanelConfigurationAsync(global::ValbeLia.Protos.SetPanelConfigurationRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_SetPanelConfiguration, null, options, request);
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.SetPanelConfigurationsResponse SetPanelConfigurations(global::ValbeLia.Protos.SetPanelConfigurationsRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SetPanelConfigurations(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.SetPanelConfigurationsResponse SetPanelConfigurations(global::ValbeLia.Protos.SetPanelConfigurationsRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_SetPanelConfigurations, null, options, request);
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.SetPanelConfigurationsResponse> SetPanelConfigurationsAsync(global::ValbeLia.Protos.SetPanelConfigurationsRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SetPanelConfigurationsAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.SetPanelConfigurationsResponse> SetPanelConfigurationsAsync(global::ValbeLia.Protos.SetPanelConfigurationsRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_SetPanelConfigurations, null, options, request);
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.GetPanelConfigurationResponse GetPanelConfiguration(global::ValbeLia.Protos.GetPanelConfigurationRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetPanelConfiguration(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.GetPanelConfigurationResponse GetPanelConfiguration(global::ValbeLia.Protos.GetPanelConfigurationRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_GetPanelConfiguration, null, options, request);
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.GetPanelConfigurationResponse> GetPanelConfigurationAsync(global::ValbeLia.Protos.GetPanelConfigurationRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetPanelConfigurationAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.GetPanelConfigurationResponse> GetPanelConfigurationAsync(global::ValbeLia.Protos.GetPanelConfigurationRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_GetPanelConfiguration, null, options, request);
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.GetPanelConfigurationByNameResponse GetPanelConfigurationByName(global::ValbeLia.Protos.GetPanelConfigurationByNameRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetPanelConfigurationByName(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.GetPanelConfigurationByNameResponse GetPanelConfigurationByName(global::ValbeLia.Protos.GetPanelConfigurationByNameRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_GetPanelConfigurationByName, null, options, request);
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.GetPanelConfigurationByNameResponse> GetPanelConfigurationByNameAsync(global::ValbeLia.Protos.GetPanelConfigurationByNameRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetPanelConfigurationByNameAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.GetPanelConfigurationByNameResponse> GetPanelConfigurationByNameAsync(global::ValbeLia.Protos.GetPanelConfigurationByNameRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_GetPanelConfigurationByName, null, options, request);
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.RemovePanelConfigurationsResponse RemovePanelConfigurations(global::ValbeLia.Protos.RemovePanelConfigurationsRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return RemovePanelConfigurations(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.RemovePanelConfigurationsResponse RemovePanelConfigurations(global::ValbeLia.Protos.RemovePanelConfigurationsRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_RemovePanelConfigurations, null, options, request);
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.RemovePanelConfigurationsResponse> RemovePanelConfigurationsAsync(global::ValbeLia.Protos.RemovePanelConfigurationsRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return RemovePanelConfigurationsAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.RemovePanelConfigurationsResponse> RemovePanelConfigurationsAsync(global::ValbeLia.Protos.RemovePanelConfigurationsRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_RemovePanelConfigurations, null, options, request);
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.GetPanelConfigurationsResponse GetPanelConfigurations(global::ValbeLia.Protos.GetPanelConfigurationsRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetPanelConfigurations(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.GetPanelConfigurationsResponse GetPanelConfigurations(global::ValbeLia.Protos.GetPanelConfigurationsRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_GetPanelConfigurations, null, options, request);
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.GetPanelConfigurationsResponse> GetPanelConfigurationsAsync(global::ValbeLia.Protos.GetPanelConfigurationsRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetPanelConfigurationsAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.GetPanelConfigurationsResponse> GetPanelConfigurationsAsync(global::ValbeLia.Protos.GetPanelConfigurationsRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_GetPanelConfigurations, null, options, request);
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.ChangeKeyStateResponse ChangeKeyState(global::ValbeLia.Protos.ChangeKeyStateRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return ChangeKeyState(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.ChangeKeyStateResponse ChangeKeyState(global::ValbeLia.Protos.ChangeKeyStateRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_ChangeKeyState, null, options, request);
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.ChangeKeyStateResponse> ChangeKeyStateAsync(global::ValbeLia.Protos.ChangeKeyStateRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return ChangeKeyStateAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.ChangeKeyStateResponse> ChangeKeyStateAsync(global::ValbeLia.Protos.ChangeKeyStateRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_ChangeKeyState, null, options, request);
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.ChangeKeyVolumeResponse ChangeKeyVolume(global::ValbeLia.Protos.ChangeKeyVolumeRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return ChangeKeyVolume(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.ChangeKeyVolumeResponse ChangeKeyVolume(global::ValbeLia.Protos.ChangeKeyVolumeRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_ChangeKeyVolume, null, options, request);
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.ChangeKeyVolumeResponse> ChangeKeyVolumeAsync(global::ValbeLia.Protos.ChangeKeyVolumeRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return ChangeKeyVolumeAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.ChangeKeyVolumeResponse> ChangeKeyVolumeAsync(global::ValbeLia.Protos.ChangeKeyVolumeRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_ChangeKeyVolume, null, options, request);
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.GetPanelConfigurationResponse GetMyPanelConfiguration(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetMyPanelConfiguration(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.GetPanelConfigurationResponse GetMyPanelConfiguration(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_GetMyPanelConfiguration, null, options, request);
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.GetPanelConfigurationResponse> GetMyPanelConfigurationAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetMyPanelConfigurationAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.GetPanelConfigurationResponse> GetMyPanelConfigurationAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_GetMyPanelConfiguration, null, options, request);
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncServerStreamingCall<global::ValbeLia.Protos.StreamPanelConfigurationResponse> StreamPanelConfiguration(global::ValbeLia.Protos.StreamPanelConfigurationRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return StreamPanelConfiguration(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncServerStreamingCall<global::ValbeLia.Protos.StreamPanelConfigurationResponse> StreamPanelConfiguration(global::ValbeLia.Protos.StreamPanelConfigurationRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncServerStreamingCall(__Method_StreamPanelConfiguration, null, options, request);
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncServerStreamingCall<global::ValbeLia.Protos.StreamPanelKeyChangeResponse> StreamKeyChanges(global::ValbeLia.Protos.StreamPanelKeyChangeRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return StreamKeyChanges(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncServerStreamingCall<global::ValbeLia.Protos.StreamPanelKeyChangeResponse> StreamKeyChanges(global::ValbeLia.Protos.StreamPanelKeyChangeRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncServerStreamingCall(__Method_StreamKeyChanges, null, options, request);
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.GetConnectedPanelsResponse GetConnectedPanels(global::ValbeLia.Protos.GetConnectedPanelsRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetConnectedPanels(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.GetConnectedPanelsResponse GetConnectedPanels(global::ValbeLia.Protos.GetConnectedPanelsRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_GetConnectedPanels, null, options, request);
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.GetConnectedPanelsResponse> GetConnectedPanelsAsync(global::ValbeLia.Protos.GetConnectedPanelsRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetConnectedPanelsAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.GetConnectedPanelsResponse> GetConnectedPanelsAsync(global::ValbeLia.Protos.GetConnectedPanelsRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_GetConnectedPanels, null, options, request);
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncServerStreamingCall<global::ValbeLia.Protos.StreamConnectedPanelsResponse> StreamConnectedPanels(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return StreamConnectedPanels(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncServerStreamingCall<global::ValbeLia.Protos.StreamConnectedPanelsResponse> StreamConnectedPanels(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncServerStreamingCall(__Method_StreamConnectedPanels, null, options, request);
      }
      /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      protected override PanelServiceClient NewInstance(ClientBaseConfiguration configuration)
      {
        return new PanelServiceClient(configuration);
      }
    }

  }
}
#endregion
