using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;

namespace ValbeLia
{
    /// <summary>
    /// Counts the recording audio entities of a recording session on an audio network configuration.
    /// </summary>
    public static class AudioRecordingChannelCounter
    {
        /// <summary>
        /// The session id is stored as uint, so the long argument is cast down; a negative or
        /// out-of-range id wraps and matches whatever session has the truncated value.
        /// </summary>
        public static Task<int> GetChannelCountAsync(
            AppDbContext context,
            long quameniaInstanceAudioNetworkConfigurationModelId,
            long recordingSessionId)
            => context.AudioEntity.CountAsync(ae =>
                ae.AtherInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId &&
                ae.SessionId == (uint)recordingSessionId &&
                ae.EntityType == AudioEntityModel.AudioEntityType.Recording);
    }
}
