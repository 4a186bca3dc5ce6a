/*
 * Protobuf enum choosing the IP address family; OriginalName keeps each proto name for text and
 * JSON forms.
 */
using global::System.Diagnostics;
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;

#region Designer generated code
namespace ValbeLia.Protos {
  #region Enums
  public enum AddressFamilyPreference {
    /// <summary>
    /// Auto is zero, so an unset preference field decodes as Auto.
    /// </summary>
    [pbr::OriginalName("ADDRESS_FAMILY_PREFERENCE_AUTO")] Auto = 0,
    [pbr::OriginalName("ADDRESS_FAMILY_PREFERENCE_IPV4")] Ipv4 = 1,
    [pbr::OriginalName("ADDRESS_FAMILY_PREFERENCE_IPV6")] Ipv6 = 2,
  }

  #endregion

}

#endregion Designer generated code
