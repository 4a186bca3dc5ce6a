/*
 * Protobuf enums for channel action results, channel activity, clock reference, AVB reservation
 * state and AVB stream class. Each member's OriginalName keeps the proto name used in text and
 * JSON forms, and each number is the value carried on the wire, so renumbering a member breaks
 * peers still using the old number.
 */
using global::System.Diagnostics;
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;

#region Designer generated code
namespace ValbeLia.Protos {
  #region Enums
  /// <summary>
  /// Zero is Unknown, the value an unset field decodes to, so a missing status stays apart from
  /// Success and Fail.
  /// </summary>
  public enum ChannelActionStatus {
    [pbr::OriginalName("CHANNEL_ACTION_STATUS_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("CHANNEL_ACTION_STATUS_SUCCESS")] Success = 1,
    [pbr::OriginalName("CHANNEL_ACTION_STATUS_FAIL")] Fail = 2,
    [pbr::OriginalName("CHANNEL_ACTION_STATUS_INVALID")] Invalid = 3,
    [pbr::OriginalName("CHANNEL_ACTION_STATUS_UNLICENSED")] Unlicensed = 4,
  }

  public enum ChannelActivity {
    [pbr::OriginalName("CHANNEL_ACTIVITY_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("CHANNEL_ACTIVITY_NEVER_RECEIVED")] NeverReceived = 1,
    [pbr::OriginalName("CHANNEL_ACTIVITY_ACTIVE")] Active = 2,
    [pbr::OriginalName("CHANNEL_ACTIVITY_LOST")] Lost = 3,
  }

  /// <summary>
  /// Auto is zero, so an unset clock reference decodes as Auto.
  /// </summary>
  public enum ClockReference {
    [pbr::OriginalName("CLOCK_REFERENCE_AUTO")] Auto = 0,
    [pbr::OriginalName("CLOCK_REFERENCE_COMMON_PTP")] CommonPtp = 1,
    [pbr::OriginalName("CLOCK_REFERENCE_INDEPENDENT")] Independent = 2,
  }

  public enum AvbReservationState {
    [pbr::OriginalName("AVB_RESERVATION_UNKNOWN")] AvbReservationUnknown = 0,
    [pbr::OriginalName("AVB_RESERVATION_PENDING")] AvbReservationPending = 1,
    [pbr::OriginalName("AVB_RESERVATION_READY")] AvbReservationReady = 2,
    [pbr::OriginalName("AVB_RESERVATION_READY_FAILED")] AvbReservationReadyFailed = 3,
    [pbr::OriginalName("AVB_RESERVATION_TALKER_FAILED")] AvbReservationTalkerFailed = 4,
    [pbr::OriginalName("AVB_RESERVATION_ASKING_FAILED")] AvbReservationAskingFailed = 5,
    /// <summary>The AVB stream is talked or listened to but no talker or listener reservation is required</summary>
    [pbr::OriginalName("AVB_RESERVATION_NOT_REQUIRED")] AvbReservationNotRequired = 6,
  }

  /// <summary>
  /// Here zero is A rather than an Unknown member, so an unset class field decodes as class A.
  /// </summary>
  public enum AvbSrClass {
    [pbr::OriginalName("AVB_SR_CLASS_A")] A = 0,
    [pbr::OriginalName("AVB_SR_CLASS_B")] B = 1,
  }

  #endregion

}

#endregion Designer generated code
