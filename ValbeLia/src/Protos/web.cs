#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  #region Enums
  /// <summary>
  /// Unknown is zero, the proto3 default, so a message with this field unset reads as Unknown
  /// rather than as a success or failure.
  /// </summary>
  public enum WebUserActionStatus {
    [pbr::OriginalName("WEB_USER_ACTION_STATUS_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("WEB_USER_ACTION_STATUS_SUCCESS")] Success = 1,
    [pbr::OriginalName("WEB_USER_ACTION_STATUS_FAIL")] Fail = 2,
    [pbr::OriginalName("WEB_USER_ACTION_STATUS_INVALID")] Invalid = 3,
  }

  /// <summary>
  /// Here the zero value is Local, so an unset auth source reads as a local user.
  /// </summary>
  public enum WebUserAuthSource {
    [pbr::OriginalName("WEB_USER_AUTH_SOURCE_LOCAL")] Local = 0,
    [pbr::OriginalName("WEB_USER_AUTH_SOURCE_DIRECTORY")] Directory = 1,
    [pbr::OriginalName("WEB_USER_AUTH_SOURCE_ENTRA")] Entra = 2,
  }

  public enum WebPanelState {
    [pbr::OriginalName("WEB_PANEL_STATE_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("WEB_PANEL_STATE_DISABLED")] Disabled = 1,
    [pbr::OriginalName("WEB_PANEL_STATE_RUNNING")] Running = 2,
    [pbr::OriginalName("WEB_PANEL_STATE_NO_TLS")] NoTls = 3,
    [pbr::OriginalName("WEB_PANEL_STATE_FAILED")] Failed = 4,
    [pbr::OriginalName("WEB_PANEL_STATE_UNAVAILABLE")] Unavailable = 5,
  }

  public enum WebPanelCertificateOrigin {
    [pbr::OriginalName("WEB_PANEL_CERTIFICATE_ORIGIN_NONE")] None = 0,
    [pbr::OriginalName("WEB_PANEL_CERTIFICATE_ORIGIN_WEB_PANEL")] WebPanel = 1,
    [pbr::OriginalName("WEB_PANEL_CERTIFICATE_ORIGIN_CORE")] Core = 2,
    [pbr::OriginalName("WEB_PANEL_CERTIFICATE_ORIGIN_ENVIRONMENT")] Environment = 3,
  }

  #endregion

}

#endregion Designer generated code
