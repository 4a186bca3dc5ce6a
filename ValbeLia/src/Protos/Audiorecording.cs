/*
 * Protobuf enums for the recording file format and a recording's activity status, named in proto
 * text and JSON through OriginalName.
 */
using global::System.Diagnostics;
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;

#region Designer generated code
namespace ValbeLia.Protos {
  #region Enums
  public enum AudioRecordingFormat {
    [pbr::OriginalName("AUDIO_RECORDING_FORMAT_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("AUDIO_RECORDING_FORMAT_WAV")] Wav = 1,
    /// <summary>
    /// Wavpack is 4 and numbers 2 and 3 are not assigned, so format values are not contiguous and
    /// must be matched by constant, not by index.
    /// </summary>
    [pbr::OriginalName("AUDIO_RECORDING_FORMAT_WAVPACK")] Wavpack = 4,
  }

  public enum AudioRecordingActivityStatus {
    [pbr::OriginalName("AUDIO_RECORDING_ACTIVITY_STATUS_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("AUDIO_RECORDING_ACTIVITY_STATUS_STOPPED")] Stopped = 1,
    [pbr::OriginalName("AUDIO_RECORDING_ACTIVITY_STATUS_RECORDING")] Recording = 2,
    [pbr::OriginalName("AUDIO_RECORDING_ACTIVITY_STATUS_PAUSED")] Paused = 3,
    [pbr::OriginalName("AUDIO_RECORDING_ACTIVITY_STATUS_ERROR")] Error = 4,
  }

  #endregion

}

#endregion Designer generated code
