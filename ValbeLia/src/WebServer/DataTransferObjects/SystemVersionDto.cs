/*
 * Holds a three-part version number as major, minor and patch integers.
 */
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects
{
    public class SystemVersionDto
    {
        public int Major { get; set; }

        public int Minor { get; set; }

        public int Patch { get; set; }
    }
}
