/*
 * Protobuf enums for network mode, firmware transfer progress, device open status and analog input
 * and output modes, each named in proto text and JSON through OriginalName.
 */
using global::System.Diagnostics;
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;

#region Designer generated code
namespace ValbeLia.Protos {
  #region Enums
  public enum ArcherNetworkMode {
    [pbr::OriginalName("ARCHER_NETWORK_MODE_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("ARCHER_NETWORK_MODE_DHCP")] Dhcp = 1,
    [pbr::OriginalName("ARCHER_NETWORK_MODE_STATIC")] Static = 2,
    /// <summary>
    /// Unspecified (0) and Default (3) are separate values, so an unset mode field is not read as
    /// Default.
    /// </summary>
    [pbr::OriginalName("ARCHER_NETWORK_MODE_DEFAULT")] Default = 3,
  }

  /// <summary>
  /// Firmware transfer states
  /// </summary>
  public enum FirmwareState {
    /// <summary>
    /// Idle is zero, so an unset firmware state decodes as Idle; there is no Unknown member here.
    /// </summary>
    [pbr::OriginalName("FIRMWARE_STATE_IDLE")] Idle = 0,
    [pbr::OriginalName("FIRMWARE_STATE_RECEIVING")] Receiving = 1,
    [pbr::OriginalName("FIRMWARE_STATE_RECEIVED")] Received = 2,
    [pbr::OriginalName("FIRMWARE_STATE_INSTALLING")] Installing = 3,
    [pbr::OriginalName("FIRMWARE_STATE_INSTALLED")] Installed = 4,
    [pbr::OriginalName("FIRMWARE_STATE_FAILED")] Failed = 5,
  }

  public enum DeviceStatus {
    [pbr::OriginalName("DEVICE_STATUS_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("DEVICE_STATUS_OPENING")] Opening = 1,
    [pbr::OriginalName("DEVICE_STATUS_OPEN")] Open = 2,
    [pbr::OriginalName("DEVICE_STATUS_UNAVAILABLE")] Unavailable = 3,
  }

  /// <summary>
  /// Only analog ports have an LINE mic mode,
  /// Analog input ports can be set to line or mic
  /// </summary>
  public enum AnalogInputMode {
    [pbr::OriginalName("ANALOG_INPUT_MODE_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("ANALOG_INPUT_MODE_LINE")] Line = 1,
    [pbr::OriginalName("ANALOG_INPUT_MODE_MIC")] Mic = 2,
  }

  /// <summary>
  /// Analog output modes
  /// </summary>
  public enum AnalogOutputMode {
    /// <summary>
    /// AnalogOutputMode repeats the names and numbers of AnalogInputMode but is a distinct type, so
    /// converting between them needs an explicit cast.
    /// </summary>
    [pbr::OriginalName("ANALOG_OUTPUT_MODE_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("ANALOG_OUTPUT_MODE_LINE")] Line = 1,
    [pbr::OriginalName("ANALOG_OUTPUT_MODE_MIC")] Mic = 2,
  }

  #endregion

}

#endregion Designer generated code
