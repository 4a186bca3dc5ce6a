namespace ValbeLia.WebServer.DataTransferObjects
{
    /// <summary>Hardware identifier reported by an instance.</summary>
    public sealed class HardwareIdDto
    {
        /// <summary>The hardware fingerprint or serial string.</summary>
        public string HardwareId { get; set; }
    }
}
