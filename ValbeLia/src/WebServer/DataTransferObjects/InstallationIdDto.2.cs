/*
 * Carries an installation identifier string, empty until set.
 */
namespace ValbeLia.WebServer.DataTransferObjects
{
    public class InstallationIdDto
    {
        public string InstallationId { get; set; } = string.Empty;
    }
}
