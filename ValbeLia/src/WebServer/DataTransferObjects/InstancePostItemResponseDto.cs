/*
 * Response pairing an instance model with whether its settings were retrieved from that instance.
 */
namespace ValbeLia.WebServer.DataTransferObjects
{
    public class InstancePostItemResponseDto
    {
        public required ValbeLia.Models.AtherInstanceModel Instance { get; set; }
        public required bool RetrievedSettingsFromInstance { get; set; }
    }
}
