/*
 * Gives callers a typed client for seventeen unary RPCs on the service named
 * audio_worker.WebUserService. The RPCs cover web users, roles, monitor tokens, directory
 * settings, panel sessions and key states, and peer text and mic-kill delivery. Each client call
 * packs its options, then hands a static Method descriptor and the request to the base class's
 * CallInvoker, which returns either the response or an awaitable call. Every Method pairs the
 * service name with two static marshallers, and those marshallers route all encoding through one
 * serialize helper and one deserialize helper. These static read-only fields are shared by all
 * client instances and are initialized in textual order, so each must stay above anything that
 * reads it.
 */
#pragma warning disable 0414, 1591, 8981

#region Designer generated code

using grpc = global::Grpc.Core;

namespace ValbeLia.Protos {
  /// <summary>
  /// admin 用户/角色 + peer 下发文字 RPC
  /// </summary>
  public static class WebUserService
  {
    /// <summary>
    /// Fully qualified service name, package then service, used as the path prefix of every call:
    /// CreateUser goes out as /audio_worker.WebUserService/CreateUser. It must match the server's
    /// definition exactly, including case, or the server cannot route the call and answers with an
    /// unimplemented status. Static field initializers run top to bottom, so this field has to stay
    /// above every Method field that reads it; moved below them, those descriptors would capture
    /// null.
    /// </summary>
    static readonly string __ServiceName = "audio_worker.WebUserService";

    /// <summary>
    /// Serializer shared by every marshaller in this class. It takes the message as the base
    /// IMessage, so one method serves all thirty message types without generics. It writes into the
    /// SerializationContext that the transport supplies for one outgoing message, and each path
    /// through it ends with a Complete call on that context before returning.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static void __Helper_SerializeMessage(global::Google.Protobuf.IMessage message, grpc::SerializationContext context)
    {
      // The type test is made on the runtime object for each call. Messages that can write into a
      // buffer writer take the direct path below, and anything else falls through to the
      // byte-array path at the end.
      if (message is global::Google.Protobuf.IBufferMessage)
      {
        // Giving the exact size before the writer is requested lets the transport reserve a single
        // buffer of that length up front. For example, if CalculateSize returns 42, the context is
        // told 42 and then receives 42 bytes. The size and the bytes written next must describe
        // the same message state, so the request object should not be changed by other code while
        // the call is being sent.
        context.SetPayloadLength(message.CalculateSize());
        // Encodes straight into the transport's buffer writer, so no intermediate byte array is
        // built for buffer-capable messages.
        global::Google.Protobuf.MessageExtensions.WriteTo(message, context.GetBufferWriter());
        // The parameterless Complete tells the context that the payload is already in the buffer
        // writer and that nothing else will be added.
        context.Complete();
        // Returning here keeps the fallback below from running. Without it, the message would be
        // encoded a second time and Complete would be called twice on the same context.
        return;
      }
      // Fallback for messages without buffer support. The whole message is first encoded into a
      // new byte array, and that array is then handed over in one Complete call, which costs one
      // extra copy compared with the branch above.
      context.Complete(global::Google.Protobuf.MessageExtensions.ToByteArray(message));
    }

    /// <summary>
    /// Per-type cache for one reflection check. Static fields of a generic class exist once per
    /// closed type argument, so __Helper_MessageCache&lt;CreateWebUserResponse&gt; and
    /// __Helper_MessageCache&lt;Empty&gt; each hold their own flag. Each flag is computed the first
    /// time its type is used and is read without reflection on every later call.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static class __Helper_MessageCache<T>
    {
      /// <summary>
      /// True when T implements IBufferMessage. The test is made on the compile-time type T, unlike
      /// the serializer, which tests the runtime object of each message.
      /// </summary>
      public static readonly bool IsBufferMessage = global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::Google.Protobuf.IBufferMessage)).IsAssignableFrom(typeof(T));
    }

    /// <summary>
    /// Parser shared by the deserialize lambda of every marshaller, with the concrete parser passed
    /// in, for example CreateWebUserResponse.Parser. The IMessage&lt;T&gt; constraint ties the
    /// parser's output type to T, so each lambda gets back its own message type without a cast.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static T __Helper_DeserializeMessage<T>(grpc::DeserializationContext context, global::Google.Protobuf.MessageParser<T> parser) where T : global::Google.Protobuf.IMessage<T>
    {
      // Reads the cached flag instead of repeating reflection for each message. For a given T,
      // only the first call pays for the type check.
      if (__Helper_MessageCache<T>.IsBufferMessage)
      {
        // Parses directly from the received payload segments as a ReadOnlySequence, so the
        // segments are not first copied into one contiguous array.
        return parser.ParseFrom(context.PayloadAsReadOnlySequence());
      }
      // Fallback for message types without buffer support. The payload is first copied into a
      // freshly allocated byte array and then parsed. If the payload is malformed, ParseFrom
      // throws instead of returning a partly filled message.
      return parser.ParseFrom(context.PayloadAsNewBuffer());
    }

    /// <summary>
    /// A marshaller binds the two helpers to one message type. Serialization uses the shared helper
    /// as it is, and deserialization is a lambda that passes that type's static Parser. This field
    /// and its neighbours are built once, when the class is first touched, and are then reused by
    /// every client instance and every call. Each Marshaller&lt;T&gt; is typed by its message, so
    /// the request and the response of an RPC need separate marshallers unless they share a type.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.CreateWebUserRequest> __Marshaller_audio_worker_CreateWebUserRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.CreateWebUserRequest.Parser));
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.CreateWebUserResponse> __Marshaller_audio_worker_CreateWebUserResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.CreateWebUserResponse.Parser));
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.DeleteWebUserRequest> __Marshaller_audio_worker_DeleteWebUserRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.DeleteWebUserRequest.Parser));
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.DeleteWebUserResponse> __Marshaller_audio_worker_DeleteWebUserResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.DeleteWebUserResponse.Parser));
    /// <summary>
    /// Single marshaller for the Empty message from the protobuf well-known types. GetUsers,
    /// GetRoles, GetDirectoryConfig and GetPanelSessions all use it as their request marshaller,
    /// since those calls take no input. Callers still pass an instance such as new Empty(), and it
    /// encodes to zero bytes.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::Google.Protobuf.WellKnownTypes.Empty> __Marshaller_google_protobuf_Empty = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Protobuf.WellKnownTypes.Empty.Parser));
    /// <summary>
    /// Reply marshaller for GetUsers. This response type has no request counterpart among the
    /// marshallers, because the matching request is the shared Empty.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.GetWebUsersResponse> __Marshaller_audio_worker_GetWebUsersResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.GetWebUsersResponse.Parser));
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.ResetWebUserRequest> __Marshaller_audio_worker_ResetWebUserRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.ResetWebUserRequest.Parser));
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.ResetWebUserResponse> __Marshaller_audio_worker_ResetWebUserResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.ResetWebUserResponse.Parser));
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.UpdateWebUserRequest> __Marshaller_audio_worker_UpdateWebUserRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.UpdateWebUserRequest.Parser));
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.UpdateWebUserResponse> __Marshaller_audio_worker_UpdateWebUserResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.UpdateWebUserResponse.Parser));
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.SetWebRolesRequest> __Marshaller_audio_worker_SetWebRolesRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.SetWebRolesRequest.Parser));
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.SetWebRolesResponse> __Marshaller_audio_worker_SetWebRolesResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.SetWebRolesResponse.Parser));
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.RemoveWebRolesRequest> __Marshaller_audio_worker_RemoveWebRolesRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.RemoveWebRolesRequest.Parser));
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.RemoveWebRolesResponse> __Marshaller_audio_worker_RemoveWebRolesResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.RemoveWebRolesResponse.Parser));
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.GetWebRolesResponse> __Marshaller_audio_worker_GetWebRolesResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.GetWebRolesResponse.Parser));
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.CreateMonitorTokenRequest> __Marshaller_audio_worker_CreateMonitorTokenRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.CreateMonitorTokenRequest.Parser));
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.CreateMonitorTokenResponse> __Marshaller_audio_worker_CreateMonitorTokenResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.CreateMonitorTokenResponse.Parser));
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.SetDirectoryConfigRequest> __Marshaller_audio_worker_SetDirectoryConfigRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.SetDirectoryConfigRequest.Parser));
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.SetDirectoryConfigResponse> __Marshaller_audio_worker_SetDirectoryConfigResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.SetDirectoryConfigResponse.Parser));
    /// <summary>
    /// DirectoryConfig is a response type without a Response suffix: GetDirectoryConfig returns it
    /// directly, while writes go through SetDirectoryConfigRequest. Renaming or replacing this type
    /// means updating both this marshaller and __Method_GetDirectoryConfig, which reads it.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.DirectoryConfig> __Marshaller_audio_worker_DirectoryConfig = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.DirectoryConfig.Parser));
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.TestDirectorySignInRequest> __Marshaller_audio_worker_TestDirectorySignInRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.TestDirectorySignInRequest.Parser));
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.TestDirectorySignInResponse> __Marshaller_audio_worker_TestDirectorySignInResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.TestDirectorySignInResponse.Parser));
    /// <summary>
    /// Reply marshaller for GetPanelSessions. Its type name includes Web while the RPC name does
    /// not, so tracing this call by name alone can miss it.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.GetWebPanelSessionsResponse> __Marshaller_audio_worker_GetWebPanelSessionsResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.GetWebPanelSessionsResponse.Parser));
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.GetPanelKeyStatesRequest> __Marshaller_audio_worker_GetPanelKeyStatesRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.GetPanelKeyStatesRequest.Parser));
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.GetPanelKeyStatesResponse> __Marshaller_audio_worker_GetPanelKeyStatesResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.GetPanelKeyStatesResponse.Parser));
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.DeliverPeerTextRequest> __Marshaller_audio_worker_DeliverPeerTextRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.DeliverPeerTextRequest.Parser));
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.DeliverPeerTextResponse> __Marshaller_audio_worker_DeliverPeerTextResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.DeliverPeerTextResponse.Parser));
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.RemoteMicKillRequest> __Marshaller_audio_worker_RemoteMicKillRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.RemoteMicKillRequest.Parser));
    /// <summary>
    /// Response marshaller shared by two descriptors: RemoteMicKill and DeliverPeerRmk both decode
    /// their replies as RemoteMicKillResponse. Any change to that message's fields therefore
    /// affects both calls.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.RemoteMicKillResponse> __Marshaller_audio_worker_RemoteMicKillResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.RemoteMicKillResponse.Parser));
    /// <summary>
    /// Request marshaller for DeliverPeerRmk. It is the only marshaller for that RPC, because its
    /// descriptor reuses the RemoteMicKillResponse marshaller above for the reply. It is also the
    /// last marshaller declared, so a marshaller added for a new descriptor must be placed above
    /// that descriptor's field.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ValbeLia.Protos.DeliverPeerRmkRequest> __Marshaller_audio_worker_DeliverPeerRmkRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ValbeLia.Protos.DeliverPeerRmkRequest.Parser));

    /// <summary>
    /// A Method descriptor joins the call type, the service name, the RPC name and the two
    /// marshallers. Every descriptor here is Unary, meaning one request and one response with no
    /// streaming. The quoted RPC name is what travels on the wire, so the server matches the text
    /// "CreateUser" and not the C# field name. This field reads __ServiceName and both marshallers
    /// while static fields are being initialized, which is why it sits below them.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ValbeLia.Protos.CreateWebUserRequest, global::ValbeLia.Protos.CreateWebUserResponse> __Method_CreateUser = new grpc::Method<global::ValbeLia.Protos.CreateWebUserRequest, global::ValbeLia.Protos.CreateWebUserResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "CreateUser",
        __Marshaller_audio_worker_CreateWebUserRequest,
        __Marshaller_audio_worker_CreateWebUserResponse);

    /// <summary>
    /// DeleteUser pairs DeleteWebUserRequest with DeleteWebUserResponse. Like every descriptor, it
    /// is created once and shared by all concurrent calls on any client instance.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ValbeLia.Protos.DeleteWebUserRequest, global::ValbeLia.Protos.DeleteWebUserResponse> __Method_DeleteUser = new grpc::Method<global::ValbeLia.Protos.DeleteWebUserRequest, global::ValbeLia.Protos.DeleteWebUserResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "DeleteUser",
        __Marshaller_audio_worker_DeleteWebUserRequest,
        __Marshaller_audio_worker_DeleteWebUserResponse);

    /// <summary>
    /// GetUsers sends no fields at all. The whole result comes back in one GetWebUsersResponse
    /// rather than as a stream of individual entries.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::ValbeLia.Protos.GetWebUsersResponse> __Method_GetUsers = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::ValbeLia.Protos.GetWebUsersResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetUsers",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_audio_worker_GetWebUsersResponse);

    /// <summary>
    /// The RPC name has to keep matching the server's method name exactly, including case;
    /// ResetUser and resetUser would be different methods.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ValbeLia.Protos.ResetWebUserRequest, global::ValbeLia.Protos.ResetWebUserResponse> __Method_ResetUser = new grpc::Method<global::ValbeLia.Protos.ResetWebUserRequest, global::ValbeLia.Protos.ResetWebUserResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ResetUser",
        __Marshaller_audio_worker_ResetWebUserRequest,
        __Marshaller_audio_worker_ResetWebUserResponse);

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ValbeLia.Protos.UpdateWebUserRequest, global::ValbeLia.Protos.UpdateWebUserResponse> __Method_UpdateUser = new grpc::Method<global::ValbeLia.Protos.UpdateWebUserRequest, global::ValbeLia.Protos.UpdateWebUserResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "UpdateUser",
        __Marshaller_audio_worker_UpdateWebUserRequest,
        __Marshaller_audio_worker_UpdateWebUserResponse);

    /// <summary>
    /// SetRoles and RemoveRoles each have their own request and response types, so an argument
    /// meant for one cannot be passed to the other without a compile error.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ValbeLia.Protos.SetWebRolesRequest, global::ValbeLia.Protos.SetWebRolesResponse> __Method_SetRoles = new grpc::Method<global::ValbeLia.Protos.SetWebRolesRequest, global::ValbeLia.Protos.SetWebRolesResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetRoles",
        __Marshaller_audio_worker_SetWebRolesRequest,
        __Marshaller_audio_worker_SetWebRolesResponse);

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ValbeLia.Protos.RemoveWebRolesRequest, global::ValbeLia.Protos.RemoveWebRolesResponse> __Method_RemoveRoles = new grpc::Method<global::ValbeLia.Protos.RemoveWebRolesRequest, global::ValbeLia.Protos.RemoveWebRolesResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "RemoveRoles",
        __Marshaller_audio_worker_RemoveWebRolesRequest,
        __Marshaller_audio_worker_RemoveWebRolesResponse);

    /// <summary>
    /// GetRoles is the role counterpart of GetUsers: it takes Empty through the shared marshaller
    /// and returns GetWebRolesResponse.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::ValbeLia.Protos.GetWebRolesResponse> __Method_GetRoles = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::ValbeLia.Protos.GetWebRolesResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetRoles",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_audio_worker_GetWebRolesResponse);

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ValbeLia.Protos.CreateMonitorTokenRequest, global::ValbeLia.Protos.CreateMonitorTokenResponse> __Method_CreateMonitorToken = new grpc::Method<global::ValbeLia.Protos.CreateMonitorTokenRequest, global::ValbeLia.Protos.CreateMonitorTokenResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "CreateMonitorToken",
        __Marshaller_audio_worker_CreateMonitorTokenRequest,
        __Marshaller_audio_worker_CreateMonitorTokenResponse);

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ValbeLia.Protos.SetDirectoryConfigRequest, global::ValbeLia.Protos.SetDirectoryConfigResponse> __Method_SetDirectoryConfig = new grpc::Method<global::ValbeLia.Protos.SetDirectoryConfigRequest, global::ValbeLia.Protos.SetDirectoryConfigResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetDirectoryConfig",
        __Marshaller_audio_worker_SetDirectoryConfigRequest,
        __Marshaller_audio_worker_SetDirectoryConfigResponse);

    /// <summary>
    /// GetDirectoryConfig returns DirectoryConfig itself, while SetDirectoryConfig, in the
    /// descriptor above, answers with SetDirectoryConfigResponse. Reading and writing the settings
    /// therefore use different message shapes.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::ValbeLia.Protos.DirectoryConfig> __Method_GetDirectoryConfig = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::ValbeLia.Protos.DirectoryConfig>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetDirectoryConfig",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_audio_worker_DirectoryConfig);

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ValbeLia.Protos.TestDirectorySignInRequest, global::ValbeLia.Protos.TestDirectorySignInResponse> __Method_TestDirectorySignIn = new grpc::Method<global::ValbeLia.Protos.TestDirectorySignInRequest, global::ValbeLia.Protos.TestDirectorySignInResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "TestDirectorySignIn",
        __Marshaller_audio_worker_TestDirectorySignInRequest,
        __Marshaller_audio_worker_TestDirectorySignInResponse);

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::ValbeLia.Protos.GetWebPanelSessionsResponse> __Method_GetPanelSessions = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::ValbeLia.Protos.GetWebPanelSessionsResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetPanelSessions",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_audio_worker_GetWebPanelSessionsResponse);

    /// <summary>
    /// Unlike GetPanelSessions, GetPanelKeyStates takes its own request message,
    /// GetPanelKeyStatesRequest, rather than Empty.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ValbeLia.Protos.GetPanelKeyStatesRequest, global::ValbeLia.Protos.GetPanelKeyStatesResponse> __Method_GetPanelKeyStates = new grpc::Method<global::ValbeLia.Protos.GetPanelKeyStatesRequest, global::ValbeLia.Protos.GetPanelKeyStatesResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetPanelKeyStates",
        __Marshaller_audio_worker_GetPanelKeyStatesRequest,
        __Marshaller_audio_worker_GetPanelKeyStatesResponse);

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ValbeLia.Protos.DeliverPeerTextRequest, global::ValbeLia.Protos.DeliverPeerTextResponse> __Method_DeliverPeerText = new grpc::Method<global::ValbeLia.Protos.DeliverPeerTextRequest, global::ValbeLia.Protos.DeliverPeerTextResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "DeliverPeerText",
        __Marshaller_audio_worker_DeliverPeerTextRequest,
        __Marshaller_audio_worker_DeliverPeerTextResponse);

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ValbeLia.Protos.RemoteMicKillRequest, global::ValbeLia.Protos.RemoteMicKillResponse> __Method_RemoteMicKill = new grpc::Method<global::ValbeLia.Protos.RemoteMicKillRequest, global::ValbeLia.Protos.RemoteMicKillResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "RemoteMicKill",
        __Marshaller_audio_worker_RemoteMicKillRequest,
        __Marshaller_audio_worker_RemoteMicKillResponse);

    /// <summary>
    /// DeliverPeerRmk has its own request type but replies with RemoteMicKillResponse, through the
    /// marshaller it shares with RemoteMicKill. Code that handles the reply of one of these calls
    /// can handle the other as well.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ValbeLia.Protos.DeliverPeerRmkRequest, global::ValbeLia.Protos.RemoteMicKillResponse> __Method_DeliverPeerRmk = new grpc::Method<global::ValbeLia.Protos.DeliverPeerRmkRequest, global::ValbeLia.Protos.RemoteMicKillResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "DeliverPeerRmk",
        __Marshaller_audio_worker_DeliverPeerRmkRequest,
        __Marshaller_audio_worker_RemoteMicKillResponse);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      // Finds the service by position, as index 0 of the Services list in the WebUserReflection
      // file descriptor, and repeats the lookup on every read. If another service were declared
      // ahead of this one in that file, this index would return the wrong service.
      get { return global::ValbeLia.Protos.WebUserReflection.Descriptor.Services[0]; }
    }

    /// <summary>Client for WebUserService</summary>
    public class WebUserServiceClient : grpc::ClientBase<WebUserServiceClient>
    {
      /// <summary>Creates a new client for WebUserService</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public WebUserServiceClient(grpc::ChannelBase channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for WebUserService that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public WebUserServiceClient(grpc::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      protected WebUserServiceClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      protected WebUserServiceClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      /// <summary>
      /// Each RPC gets four client methods: a blocking one and an async one, each in a convenience
      /// form that takes headers, deadline and cancellation token, and in a form that takes
      /// ready-made CallOptions. The convenience form only packs its arguments and delegates, so
      /// the real behaviour lives in the CallOptions form. All four are virtual, so a test double
      /// can override just the ones a test needs.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.CreateWebUserResponse CreateUser(global::ValbeLia.Protos.CreateWebUserRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Packs the optional arguments into CallOptions. Null headers send no extra metadata, a
        // null deadline sets no time limit, and the default token never cancels. The deadline is
        // an absolute UTC time and not a duration, for example DateTime.UtcNow.AddSeconds(5).
        return CreateUser(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.CreateWebUserResponse CreateUser(global::ValbeLia.Protos.CreateWebUserRequest request, grpc::CallOptions options)
      {
        // Blocks the calling thread until the call ends. The null argument is the host, so the
        // channel's own target is used. A non-OK status is thrown as RpcException rather than
        // returned, so callers that need the status code must catch it. Blocking from a UI or
        // request-handling thread ties that thread up for the whole round trip.
        return CallInvoker.BlockingUnaryCall(__Method_CreateUser, null, options, request);
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.CreateWebUserResponse> CreateUserAsync(global::ValbeLia.Protos.CreateWebUserRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // The async convenience form returns as soon as the call has started, before any response
        // arrives. Packing the arguments is the only work it does synchronously.
        return CreateUserAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.CreateWebUserResponse> CreateUserAsync(global::ValbeLia.Protos.CreateWebUserRequest request, grpc::CallOptions options)
      {
        // Starts the call without blocking and returns an AsyncUnaryCall. Awaiting it yields the
        // CreateWebUserResponse or throws RpcException on failure. The same object exposes the
        // response headers, and the status and trailers once the call is finished. Disposing it
        // before completion cancels the call.
        return CallInvoker.AsyncUnaryCall(__Method_CreateUser, null, options, request);
      }

      /// <summary>
      /// DeleteUser follows the same four-method shape, bound to __Method_DeleteUser. A deadline
      /// only stops this side from waiting. After a DeadlineExceeded error the server may already
      /// have done the delete, so a blind retry can repeat work.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.DeleteWebUserResponse DeleteUser(global::ValbeLia.Protos.DeleteWebUserRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return DeleteUser(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.DeleteWebUserResponse DeleteUser(global::ValbeLia.Protos.DeleteWebUserRequest request, grpc::CallOptions options)
      {
        // Same invoker path as every blocking call here; only the descriptor differs, and it alone
        // decides which marshallers encode the DeleteWebUserRequest and decode the reply.
        return CallInvoker.BlockingUnaryCall(__Method_DeleteUser, null, options, request);
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.DeleteWebUserResponse> DeleteUserAsync(global::ValbeLia.Protos.DeleteWebUserRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return DeleteUserAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.DeleteWebUserResponse> DeleteUserAsync(global::ValbeLia.Protos.DeleteWebUserRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_DeleteUser, null, options, request);
      }

      /// <summary>
      /// GetUsers takes an Empty request. A caller passes new Empty(), and the four overloads
      /// otherwise behave like those of CreateUser.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.GetWebUsersResponse GetUsers(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetUsers(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.GetWebUsersResponse GetUsers(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        // The blocking GetUsers returns the entire user list as one GetWebUsersResponse. A large
        // list arrives as a single message, limited by the channel's maximum receive size, not in
        // pieces.
        return CallInvoker.BlockingUnaryCall(__Method_GetUsers, null, options, request);
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.GetWebUsersResponse> GetUsersAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetUsersAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.GetWebUsersResponse> GetUsersAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_GetUsers, null, options, request);
      }

      /// <summary>
      /// The headers parameter of ResetUser and its siblings carries call metadata, such as an
      /// authorization entry. Metadata keys are lower-case ASCII, and keys ending in -bin hold
      /// binary values. The same Metadata object can be passed to several calls.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.ResetWebUserResponse ResetUser(global::ValbeLia.Protos.ResetWebUserRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return ResetUser(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.ResetWebUserResponse ResetUser(global::ValbeLia.Protos.ResetWebUserRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_ResetUser, null, options, request);
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.ResetWebUserResponse> ResetUserAsync(global::ValbeLia.Protos.ResetWebUserRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return ResetUserAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.ResetWebUserResponse> ResetUserAsync(global::ValbeLia.Protos.ResetWebUserRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_ResetUser, null, options, request);
      }

      /// <summary>
      /// For UpdateUser, cancelling the token while the call is running ends it with status
      /// Cancelled, which reaches the caller as RpcException with StatusCode.Cancelled, in both the
      /// blocking and the async forms.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.UpdateWebUserResponse UpdateUser(global::ValbeLia.Protos.UpdateWebUserRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return UpdateUser(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.UpdateWebUserResponse UpdateUser(global::ValbeLia.Protos.UpdateWebUserRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_UpdateUser, null, options, request);
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.UpdateWebUserResponse> UpdateUserAsync(global::ValbeLia.Protos.UpdateWebUserRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return UpdateUserAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.UpdateWebUserResponse> UpdateUserAsync(global::ValbeLia.Protos.UpdateWebUserRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_UpdateUser, null, options, request);
      }

      /// <summary>
      /// The CallOptions overloads of SetRoles let one options object be reused across calls, for
      /// example the same headers and token for SetRoles and then GetRoles. Because the deadline is
      /// absolute, reuse shortens the time left: options made with a deadline of now plus 5 seconds
      /// and reused 3 seconds later leave the second call only 2 seconds.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.SetWebRolesResponse SetRoles(global::ValbeLia.Protos.SetWebRolesRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SetRoles(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.SetWebRolesResponse SetRoles(global::ValbeLia.Protos.SetWebRolesRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_SetRoles, null, options, request);
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.SetWebRolesResponse> SetRolesAsync(global::ValbeLia.Protos.SetWebRolesRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SetRolesAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.SetWebRolesResponse> SetRolesAsync(global::ValbeLia.Protos.SetWebRolesRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_SetRoles, null, options, request);
      }

      /// <summary>
      /// RemoveRoles in its blocking form holds a thread for the whole round trip. Inside async
      /// code, RemoveRolesAsync lets the thread return while the reply is awaited.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.RemoveWebRolesResponse RemoveRoles(global::ValbeLia.Protos.RemoveWebRolesRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return RemoveRoles(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.RemoveWebRolesResponse RemoveRoles(global::ValbeLia.Protos.RemoveWebRolesRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_RemoveRoles, null, options, request);
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.RemoveWebRolesResponse> RemoveRolesAsync(global::ValbeLia.Protos.RemoveWebRolesRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return RemoveRolesAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.RemoveWebRolesResponse> RemoveRolesAsync(global::ValbeLia.Protos.RemoveWebRolesRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_RemoveRoles, null, options, request);
      }

      /// <summary>
      /// GetRoles takes Empty, like GetUsers, and returns GetWebRolesResponse in one message. Its
      /// overloads mirror the CreateUser set.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.GetWebRolesResponse GetRoles(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetRoles(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.GetWebRolesResponse GetRoles(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_GetRoles, null, options, request);
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.GetWebRolesResponse> GetRolesAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetRolesAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.GetWebRolesResponse> GetRolesAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_GetRoles, null, options, request);
      }

      /// <summary>
      /// CreateMonitorToken returns CreateMonitorTokenResponse. With the async form,
      /// ResponseHeadersAsync can be awaited to read the server's header metadata before the body
      /// arrives, while GetStatus and GetTrailers are only valid after the call has finished.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.CreateMonitorTokenResponse CreateMonitorToken(global::ValbeLia.Protos.CreateMonitorTokenRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return CreateMonitorToken(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.CreateMonitorTokenResponse CreateMonitorToken(global::ValbeLia.Protos.CreateMonitorTokenRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_CreateMonitorToken, null, options, request);
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.CreateMonitorTokenResponse> CreateMonitorTokenAsync(global::ValbeLia.Protos.CreateMonitorTokenRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return CreateMonitorTokenAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.CreateMonitorTokenResponse> CreateMonitorTokenAsync(global::ValbeLia.Protos.CreateMonitorTokenRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_CreateMonitorToken, null, options, request);
      }

      /// <summary>
      /// SetDirectoryConfig and GetDirectoryConfig are two separate calls. Nothing in this client
      /// ties a write to a later read, so a change made by another client between them shows up in
      /// the read.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.SetDirectoryConfigResponse SetDirectoryConfig(global::ValbeLia.Protos.SetDirectoryConfigRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SetDirectoryConfig(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.SetDirectoryConfigResponse SetDirectoryConfig(global::ValbeLia.Protos.SetDirectoryConfigRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_SetDirectoryConfig, null, options, request);
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.SetDirectoryConfigResponse> SetDirectoryConfigAsync(global::ValbeLia.Protos.SetDirectoryConfigRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SetDirectoryConfigAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.SetDirectoryConfigResponse> SetDirectoryConfigAsync(global::ValbeLia.Protos.SetDirectoryConfigRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_SetDirectoryConfig, null, options, request);
      }

      /// <summary>
      /// GetDirectoryConfig takes Empty and returns DirectoryConfig directly, not a wrapper
      /// response; the async form's task therefore yields a DirectoryConfig.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.DirectoryConfig GetDirectoryConfig(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetDirectoryConfig(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.DirectoryConfig GetDirectoryConfig(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_GetDirectoryConfig, null, options, request);
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.DirectoryConfig> GetDirectoryConfigAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetDirectoryConfigAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.DirectoryConfig> GetDirectoryConfigAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_GetDirectoryConfig, null, options, request);
      }

      /// <summary>
      /// TestDirectorySignIn has no time limit unless a deadline is passed. With
      /// DateTime.UtcNow.AddSeconds(10), a slow reply ends in DeadlineExceeded after about 10
      /// seconds, instead of leaving the caller waiting for as long as the channel allows.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.TestDirectorySignInResponse TestDirectorySignIn(global::ValbeLia.Protos.TestDirectorySignInRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return TestDirectorySignIn(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.TestDirectorySignInResponse TestDirectorySignIn(global::ValbeLia.Protos.TestDirectorySignInRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_TestDirectorySignIn, null, options, request);
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.TestDirectorySignInResponse> TestDirectorySignInAsync(global::ValbeLia.Protos.TestDirectorySignInRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return TestDirectorySignInAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.TestDirectorySignInResponse> TestDirectorySignInAsync(global::ValbeLia.Protos.TestDirectorySignInRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_TestDirectorySignIn, null, options, request);
      }

      /// <summary>
      /// GetPanelSessions takes Empty and returns GetWebPanelSessionsResponse. Note the Web in the
      /// response type name, which the RPC name lacks.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.GetWebPanelSessionsResponse GetPanelSessions(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetPanelSessions(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.GetWebPanelSessionsResponse GetPanelSessions(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_GetPanelSessions, null, options, request);
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.GetWebPanelSessionsResponse> GetPanelSessionsAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetPanelSessionsAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.GetWebPanelSessionsResponse> GetPanelSessionsAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_GetPanelSessions, null, options, request);
      }

      /// <summary>
      /// GetPanelKeyStates is a plain unary call, so each invocation is a separate request and
      /// reply. Calling it repeatedly starts a new call every time, with no ongoing subscription.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.GetPanelKeyStatesResponse GetPanelKeyStates(global::ValbeLia.Protos.GetPanelKeyStatesRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetPanelKeyStates(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.GetPanelKeyStatesResponse GetPanelKeyStates(global::ValbeLia.Protos.GetPanelKeyStatesRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_GetPanelKeyStates, null, options, request);
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.GetPanelKeyStatesResponse> GetPanelKeyStatesAsync(global::ValbeLia.Protos.GetPanelKeyStatesRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetPanelKeyStatesAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.GetPanelKeyStatesResponse> GetPanelKeyStatesAsync(global::ValbeLia.Protos.GetPanelKeyStatesRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_GetPanelKeyStates, null, options, request);
      }

      /// <summary>
      /// DeliverPeerText uses the same four overloads. With the async form, trailing metadata sent
      /// by the server can be read through GetTrailers, but only after the response has been
      /// awaited or the call has otherwise ended.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.DeliverPeerTextResponse DeliverPeerText(global::ValbeLia.Protos.DeliverPeerTextRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return DeliverPeerText(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.DeliverPeerTextResponse DeliverPeerText(global::ValbeLia.Protos.DeliverPeerTextRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_DeliverPeerText, null, options, request);
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.DeliverPeerTextResponse> DeliverPeerTextAsync(global::ValbeLia.Protos.DeliverPeerTextRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return DeliverPeerTextAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.DeliverPeerTextResponse> DeliverPeerTextAsync(global::ValbeLia.Protos.DeliverPeerTextRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_DeliverPeerText, null, options, request);
      }

      /// <summary>
      /// RemoteMicKill decodes its reply as RemoteMicKillResponse, the type also returned by
      /// DeliverPeerRmk below.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.RemoteMicKillResponse RemoteMicKill(global::ValbeLia.Protos.RemoteMicKillRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return RemoteMicKill(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.RemoteMicKillResponse RemoteMicKill(global::ValbeLia.Protos.RemoteMicKillRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_RemoteMicKill, null, options, request);
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.RemoteMicKillResponse> RemoteMicKillAsync(global::ValbeLia.Protos.RemoteMicKillRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return RemoteMicKillAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.RemoteMicKillResponse> RemoteMicKillAsync(global::ValbeLia.Protos.RemoteMicKillRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_RemoteMicKill, null, options, request);
      }

      /// <summary>
      /// DeliverPeerRmk sends a DeliverPeerRmkRequest but every overload returns
      /// RemoteMicKillResponse, matching its descriptor. Swapping the response type here without
      /// changing __Method_DeliverPeerRmk would not compile.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.RemoteMicKillResponse DeliverPeerRmk(global::ValbeLia.Protos.DeliverPeerRmkRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return DeliverPeerRmk(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::ValbeLia.Protos.RemoteMicKillResponse DeliverPeerRmk(global::ValbeLia.Protos.DeliverPeerRmkRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_DeliverPeerRmk, null, options, request);
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.RemoteMicKillResponse> DeliverPeerRmkAsync(global::ValbeLia.Protos.DeliverPeerRmkRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return DeliverPeerRmkAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::ValbeLia.Protos.RemoteMicKillResponse> DeliverPeerRmkAsync(global::ValbeLia.Protos.DeliverPeerRmkRequest request, grpc::CallOptions options)
      {
        // Uses __Method_DeliverPeerRmk, whose reply marshaller is the one shared with
        // RemoteMicKill.
        return CallInvoker.AsyncUnaryCall(__Method_DeliverPeerRmk, null, options, request);
      }

      /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      protected override WebUserServiceClient NewInstance(ClientBaseConfiguration configuration)
      {
        // The base class calls this whenever it needs a copy of the client with changed
        // configuration, for example a different host. Returning this derived type keeps every RPC
        // method available on the copy, while the original client stays unchanged.
        return new WebUserServiceClient(configuration);
      }
    }

  }
}
#endregion
