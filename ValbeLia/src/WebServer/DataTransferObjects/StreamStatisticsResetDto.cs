/*
 * Request naming a stream kind and session to reset, plus a result holding a Unix-millisecond
 * time.
 */
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects
{
    public class StreamStatisticsResetDto
    {
        public StreamKind Kind { get; set; }

        public uint SessionId { get; set; }
    }

    public class StreamStatisticsResetResultDto
    {
        public long ResetUnixMs { get; set; }
    }
}
