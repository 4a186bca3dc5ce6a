using global::System.Diagnostics;
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;

#region Designer generated code
namespace ValbeLia.Protos {
  #region Enums
  /// <summary>
  ///Types of action
  /// </summary>
  public enum ActionType {
    /// <summary>
    /// Unknown is the zero value, so an action whose type was never set reads as Unknown.
    /// </summary>
    [pbr::OriginalName("ACTION_TYPE_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("ACTION_TYPE_HTTP_REQUEST")] HttpRequest = 1,
    [pbr::OriginalName("ACTION_TYPE_SIP_DIAL")] SipDial = 2,
    [pbr::OriginalName("ACTION_TYPE_SIP_HANGUP")] SipHangup = 3,
    [pbr::OriginalName("ACTION_TYPE_AUDIO_FILE_PLAY")] AudioFilePlay = 4,
    [pbr::OriginalName("ACTION_TYPE_AUDIO_FILE_STOP")] AudioFileStop = 5,
    [pbr::OriginalName("ACTION_TYPE_RECORDING_START")] RecordingStart = 6,
    [pbr::OriginalName("ACTION_TYPE_RECORDING_STOP")] RecordingStop = 7,
    [pbr::OriginalName("ACTION_TYPE_PANEL_KEY_ACTIVATE")] PanelKeyActivate = 8,
    [pbr::OriginalName("ACTION_TYPE_PANEL_KEY_DEACTIVATE")] PanelKeyDeactivate = 9,
    [pbr::OriginalName("ACTION_TYPE_PARTYLINE_JOIN")] PartylineJoin = 10,
    [pbr::OriginalName("ACTION_TYPE_PARTYLINE_LEAVE")] PartylineLeave = 11,
    [pbr::OriginalName("ACTION_TYPE_TONE_START")] ToneStart = 12,
    [pbr::OriginalName("ACTION_TYPE_TONE_STOP")] ToneStop = 13,
    [pbr::OriginalName("ACTION_TYPE_TRANSCRIBER_START")] TranscriberStart = 14,
    [pbr::OriginalName("ACTION_TYPE_TRANSCRIBER_STOP")] TranscriberStop = 15,
    [pbr::OriginalName("ACTION_TYPE_GRPC_REQUEST")] GrpcRequest = 16,
    [pbr::OriginalName("ACTION_TYPE_GPIO_OUTPUT_SET")] GpioOutputSet = 17,
    /// <summary>
    /// Numbers 1 to 18 are fixed on the wire. A new action type takes the next free number.
    /// </summary>
    [pbr::OriginalName("ACTION_TYPE_REMOTE_MIC_KILL")] RemoteMicKill = 18,
  }

  /// <summary>
  /// Most conditions come in opposite pairs with adjacent numbers, such as ChannelRouted 1 and
  /// ChannelUnrouted 2, or PanelKeyPressed 5 and PanelKeyReleased 6.
  /// </summary>
  public enum ConditionType {
    [pbr::OriginalName("CONDITION_TYPE_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("CONDITION_TYPE_CHANNEL_ROUTED")] ChannelRouted = 1,
    [pbr::OriginalName("CONDITION_TYPE_CHANNEL_UNROUTED")] ChannelUnrouted = 2,
    [pbr::OriginalName("CONDITION_TYPE_STREAM_ALIVE")] StreamAlive = 3,
    [pbr::OriginalName("CONDITION_TYPE_STREAM_DEAD")] StreamDead = 4,
    [pbr::OriginalName("CONDITION_TYPE_PANEL_KEY_PRESSED")] PanelKeyPressed = 5,
    [pbr::OriginalName("CONDITION_TYPE_PANEL_KEY_RELEASED")] PanelKeyReleased = 6,
    [pbr::OriginalName("CONDITION_TYPE_PARTYLINE_JOINED")] PartylineJoined = 7,
    [pbr::OriginalName("CONDITION_TYPE_PARTYLINE_LEFT")] PartylineLeft = 8,
    [pbr::OriginalName("CONDITION_TYPE_AUDIO_LEVEL_ABOVE")] AudioLevelAbove = 9,
    [pbr::OriginalName("CONDITION_TYPE_AUDIO_LEVEL_BELOW")] AudioLevelBelow = 10,
    [pbr::OriginalName("CONDITION_TYPE_SIP_CALL_CONNECTED")] SipCallConnected = 11,
    [pbr::OriginalName("CONDITION_TYPE_SIP_CALL_DISCONNECTED")] SipCallDisconnected = 12,
    [pbr::OriginalName("CONDITION_TYPE_RECORDING_STARTED")] RecordingStarted = 13,
    [pbr::OriginalName("CONDITION_TYPE_RECORDING_STOPPED")] RecordingStopped = 14,
    [pbr::OriginalName("CONDITION_TYPE_KEYWORD_DETECTED")] KeywordDetected = 15,
    [pbr::OriginalName("CONDITION_TYPE_SCHEDULED_EVENT_STARTED")] ScheduledEventStarted = 16,
    [pbr::OriginalName("CONDITION_TYPE_SCHEDULED_EVENT_ENDED")] ScheduledEventEnded = 17,
    [pbr::OriginalName("CONDITION_TYPE_SCHEDULED_EVENT_FAILED")] ScheduledEventFailed = 18,
    [pbr::OriginalName("CONDITION_TYPE_STREAM_ENCRYPTION_KEY_LOST")] StreamEncryptionKeyLost = 19,
    /// <summary>
    ///A keyed condition has the key bit set. See StreamDesiredState.enc_key.
    /// </summary>
    [pbr::OriginalName("CONDITION_TYPE_STREAM_ENCRYPTION_KEYED")] StreamEncryptionKeyed = 20,
    /// <summary>
    ///GPIO input changed condition (State: type=24). Matches records of type
    ///GPIO_INPUT_CHANGED. Used to trigger automation on digital input changes.
    /// </summary>
    [pbr::OriginalName("CONDITION_TYPE_GPIO_INPUT_CHANGED")] GpioInputChanged = 21,
    /// <summary>
    ///Remote microphone kill condition. Fires when the remote (far-end) user mutes or
    ///unmutes their microphone via the physical kill button. Matches records of type
    ///REMOTE_MIC_KILL.
    /// </summary>
    [pbr::OriginalName("CONDITION_TYPE_REMOTE_MIC_KILL")] RemoteMicKill = 22,
  }

  /// <summary>
  ///Types of action status
  /// </summary>
  public enum AutomationActionStatus {
    /// <summary>
    /// Values 0 to 4 line up by name with AudioActionStatus and ChannelActionStatus, but the three
    /// remain separate types.
    /// </summary>
    [pbr::OriginalName("AUTOMATION_ACTION_STATUS_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("AUTOMATION_ACTION_STATUS_SUCCESS")] Success = 1,
    [pbr::OriginalName("AUTOMATION_ACTION_STATUS_FAIL")] Fail = 2,
    [pbr::OriginalName("AUTOMATION_ACTION_STATUS_INVALID")] Invalid = 3,
    [pbr::OriginalName("AUTOMATION_ACTION_STATUS_UNLICENSED")] Unlicensed = 4,
  }

  /// <summary>
  /// Unlike the other action status enums, 4 here is Expired and the licence failure is NotLicensed
  /// at 6. A number copied from AutomationActionStatus, where Unlicensed is 4, would read as
  /// Expired.
  /// </summary>
  public enum EventActionStatus {
    [pbr::OriginalName("EVENT_ACTION_STATUS_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("EVENT_ACTION_STATUS_SUCCESS")] Success = 1,
    [pbr::OriginalName("EVENT_ACTION_STATUS_FAIL")] Fail = 2,
    [pbr::OriginalName("EVENT_ACTION_STATUS_INVALID")] Invalid = 3,
    [pbr::OriginalName("EVENT_ACTION_STATUS_EXPIRED")] Expired = 4,
    /// <summary>
    /// UnknownEvent (5) is a distinct result, separate from Unknown (0), which is only the unset
    /// default.
    /// </summary>
    [pbr::OriginalName("EVENT_ACTION_STATUS_UNKNOWN_EVENT")] UnknownEvent = 5,
    [pbr::OriginalName("EVENT_ACTION_STATUS_NOT_LICENSED")] NotLicensed = 6,
    [pbr::OriginalName("EVENT_ACTION_STATUS_NOT_SERVING")] NotServing = 7,
  }

  /// <summary>
  /// Unknown is the unset default. Failed is never sent on the message stream, so stream consumers
  /// only see values 0 to 3.
  /// </summary>
  public enum EventState {
    [pbr::OriginalName("EVENT_STATE_UNKNOWN")] Unknown = 0,
    /// <summary>
    ///&gt; An event that has not been executed, to be executed in the future.
    /// </summary>
    [pbr::OriginalName("EVENT_STATE_SCHEDULED")] Scheduled = 1,
    [pbr::OriginalName("EVENT_STATE_LOADED")] Loaded = 2,
    [pbr::OriginalName("EVENT_STATE_ENDED")] Ended = 3,
    /// <summary>
    ///&gt; This does not occur on the message stream and is only used to indicate the status of the event within the Blackboard.
    /// </summary>
    [pbr::OriginalName("EVENT_STATE_FAILED")] Failed = 4,
  }

  #endregion

}

#endregion Designer generated code
