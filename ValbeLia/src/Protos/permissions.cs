/*
 * Builds the protobuf file descriptor for permissions.proto the first time the reflection class is
 * used, by decoding an embedded serialized descriptor and linking it to the standard
 * descriptor.proto descriptor it depends on. It registers the Permission enum and the
 * RequiredPermission extension with that descriptor, so reflection and extension lookups resolve
 * to these CLR types. Permission gives each access level the number that is carried on the wire.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  /// <summary>Holder for reflection information generated from permissions.proto</summary>
  public static class PermissionsReflection {

    #region Descriptor
    /// <summary>File descriptor for permissions.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs once, before Descriptor is first read. A malformed payload throws here and surfaces as
    /// a TypeInitializationException.
    /// </summary>
    static PermissionsReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChFwZXJtaXNzaW9ucy5wcm90bxIMYXVkaW9fd29ya2VyGiBnb29nbGUvcHJv",
            "dG9idWYvZGVzY3JpcHRvci5wcm90byq2AQoKUGVybWlzc2lvbhIaChZQRVJN",
            "SVNTSU9OX1VOU1BFQ0lGSUVEEAASEwoPUEVSTUlTU0lPTl9WSUVXEAESFgoS",
            "UEVSTUlTU0lPTl9PUEVSQVRFEAISGAoUUEVSTUlTU0lPTl9DT05GSUdVUkUQ",
            "AxIZChVQRVJNSVNTSU9OX0FETUlOSVNURVIQBBITCg9QRVJNSVNTSU9OX1BF",
            "RVIQBRIVChFQRVJNSVNTSU9OX1BVQkxJQxAGOlcKE3JlcXVpcmVkX3Blcm1p",
            "c3Npb24SHi5nb29nbGUucHJvdG9idWYuTWV0aG9kT3B0aW9ucxiNjAMgAygO",
            "MhguYXVkaW9fd29ya2VyLlBlcm1pc3Npb25CIKoCHVNpbHZlckZpc2hzdGlj",
            "a1NlcnZpY2UuUHJvdG9zYgZwcm90bzM="));
      // The dependency array must match the imports in the descriptor. The final null states that
      // the file declares no message types.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.Reflection.DescriptorReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::ValbeLia.Protos.Permission), }, new pb::Extension[] { global::ValbeLia.Protos.PermissionsExtensions.RequiredPermission }, null));
    }
    #endregion

  }
  #region Enums
  /// <summary>
  ///   Define permission levels
  /// </summary>
  public enum Permission {
    /// <summary>
    /// Zero is the proto3 default, so an unset or absent value reads as PermissionUnspecified. The
    /// numbers must stay fixed, because only they travel on the wire.
    /// </summary>
    [pbr::OriginalName("PERMISSION_UNSPECIFIED")] PermissionUnspecified = 0,
    [pbr::OriginalName("PERMISSION_VIEW")] PermissionView = 1,
    [pbr::OriginalName("PERMISSION_OPERATE")] PermissionOperate = 2,
    [pbr::OriginalName("PERMISSION_CONFIGURE")] PermissionConfigure = 3,
    [pbr::OriginalName("PERMISSION_ADMINISTER")] PermissionAdminister = 4,
    [pbr::OriginalName("PERMISSION_PEER")] PermissionPeer = 5,
    [pbr::OriginalName("PERMISSION_PUBLIC")] PermissionPublic = 6,
  }

  #endregion

}

#endregion Designer generated code
