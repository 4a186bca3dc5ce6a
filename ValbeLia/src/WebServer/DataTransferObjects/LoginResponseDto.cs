/*
 * Login reply: a required response string plus optional user name, roles and domain, all null
 * unless set.
 */
namespace ValbeLia.WebServer.DataTransferObjects
{
    public class LoginResponseDto
    {
        public required string Response { get; set; }
        public string? Username { get; set; } = null; 
        public string?[]? Roles { get; set; } = null;
        public string? Domain { get; set; } = null; 
    }
}
