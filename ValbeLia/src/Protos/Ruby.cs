/*
 * Protobuf enums for panel activation: the kind of activation requested, the start or stop action,
 * and the resulting talk and listen state. OriginalName keeps each proto name for text and JSON
 * forms.
 */
using System.Linq;
using global::System.Diagnostics;
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;

#region Designer generated code
namespace ValbeLia.Protos {
  #region Enums
  /// <summary>
  /// Request for Panel Controller
  /// </summary>
  public enum Activation {
    [pbr::OriginalName("ACTIVATION_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("ACTIVATION_TALK")] Talk = 1,
    [pbr::OriginalName("ACTIVATION_LISTEN")] Listen = 2,
  }

  public enum ActivationAction {
    [pbr::OriginalName("ACTIVATION_ACTION_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("ACTIVATION_ACTION_START_TALK")] StartTalk = 1,
    [pbr::OriginalName("ACTIVATION_ACTION_STOP_TALK")] StopTalk = 2,
    [pbr::OriginalName("ACTIVATION_ACTION_START_LISTEN")] StartListen = 3,
    [pbr::OriginalName("ACTIVATION_ACTION_STOP_LISTEN")] StopListen = 4,
  }

  /// <summary>
  /// Response from Panel Controller
  /// </summary>
  public enum ActivationState {
    [pbr::OriginalName("ACTIVATION_STATE_UNKNOWN")] Unknown = 0,
    /// <summary>
    /// None (1) is an explicit idle state, distinct from Unknown (0), which an unset field decodes
    /// to.
    /// </summary>
    [pbr::OriginalName("ACTIVATION_STATE_NONE")] None = 1,
    [pbr::OriginalName("ACTIVATION_STATE_TALKING")] Talking = 2,
    [pbr::OriginalName("ACTIVATION_STATE_LISTENING")] Listening = 3,
    /// <summary>
    /// TalkingAndListening is its own value rather than a combination, so Talking (2) and Listening
    /// (3) cannot be tested as flags: 2 | 3 gives 3, not 4.
    /// </summary>
    [pbr::OriginalName("ACTIVATION_STATE_TALKING_AND_LISTENING")] TalkingAndListening = 4,
  }

  #endregion

}

#endregion Designer generated code
