/*
 * Request payload for assigning a license: master license id, license id, optional blob, named
 * quantities and optional instance id.
 */
using ValbeLia.Models;

namespace ValbeLia.WebServer.DataTransferObjects;

public class AssignLicenseRequestDto
{
    public long MasterLicenseId { get; set; }

    public string LICENSE_ID { get; set; } = string.Empty;

    public byte[]? LICENSE_BLOB { get; set; }
    public Dictionary<string, int> QUANTITIES { get; set; } = new();
    public long? AtherInstanceModelId { get; set; }
}
