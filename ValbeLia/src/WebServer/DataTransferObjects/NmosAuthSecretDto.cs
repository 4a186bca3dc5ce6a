/*
 * Carries one optional NMOS authentication secret, which stays null unless set.
 */
namespace ValbeLia.WebServer.DataTransferObjects
{
    public class NmosAuthSecretDto
    {
        public string? Secret { get; set; }
    }
}
