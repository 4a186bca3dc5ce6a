/*
 * Carries one flag saying whether a stream is active.
 */
namespace ValbeLia.WebServer.DataTransferObjects
{
    public class StreamStateDto
    {
        public bool Active { get; set; }
    }
}
