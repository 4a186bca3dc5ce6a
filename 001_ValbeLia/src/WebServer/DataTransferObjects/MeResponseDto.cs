namespace ValbeLia.WebServer.DataTransferObjects
{
    public class MeResponseDto
    {
        public required string Username { get; set; }
        public required string[] Roles { get; set; }
        /// <summary>
        /// Keys and values are passed through as plain strings.
        /// </summary>
        public required Dictionary<string, string> Permissions { get; set; }
    }
}
