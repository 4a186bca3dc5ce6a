using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Enums;

namespace ValbeLia
{
    public static class AudioRecordingChannelCounter
    {
        /// <summary>
        /// Đếm canal ghi của 1 phiên Ghi âm (RecordingSession): các bản ghi
        /// AudioEntity cùng AtherInstanceAudioNetworkConfigurationModelId,
        /// SessionId = uint(RecordingSessionId) và EntityType = Revoring (12).
        /// </summary>
        public static Task<int> GetChannelCountAsync(
            AppDbContext context,
            long quameniaInstanceAudioNetworkConfigurationModelId,
            long recordingSessionId)
        {
            // The long id is cast to uint to compare with SessionId, keeping only the low 32 bits,
            // so 4294967297 compares as session 1. When nothing matches, the count is 0.
            return context.AudioEntity
                .CountAsync(ae =>
                    ae.AtherInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId
                    && ae.SessionId == (uint)recordingSessionId
                    && ae.EntityType == EntityType.AudioRecording);
        }
    }
}
