// Source: permissions.proto
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
namespace ValbeLia.Protos {

  /// <summary>Holder for extension identifiers generated from the top level of permissions.proto</summary>
  public static class PermissionsExtensions {
    /// <summary>
    /// Repeated extension on method options under field number 50701, holding Permission values.
    /// The codec tag 405610 is (50701 &lt;&lt; 3) | 2, the length-delimited wire type, so the
    /// values are written packed. The plain int casts pass unknown numbers through without checking
    /// them.
    /// </summary>
    public static readonly pb::RepeatedExtension<global::Google.Protobuf.Reflection.MethodOptions, global::ValbeLia.Protos.Permission> RequiredPermission =
      new pb::RepeatedExtension<global::Google.Protobuf.Reflection.MethodOptions, global::ValbeLia.Protos.Permission>(50701, pb::FieldCodec.ForEnum<global::ValbeLia.Protos.Permission>(405610, x => (int) x, x => (global::ValbeLia.Protos.Permission) x));
  }

}

#endregion Designer generated code
