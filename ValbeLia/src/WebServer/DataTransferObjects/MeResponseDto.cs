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
        public string? DisplayName { get; set; }
        /// <summary>Local, Ldap or Entra.</summary>
        public string Kind { get; set; } = "Local";
        public bool IsAdministrator { get; set; }
        public List<long> PartitionIds { get; set; } = new();
        /// <summary>Only a local account has a password here to change.</summary>
        public bool CanChangePassword { get; set; }
    }
}
