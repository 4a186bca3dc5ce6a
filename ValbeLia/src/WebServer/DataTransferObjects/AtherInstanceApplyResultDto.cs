/*
 * Outcome of applying an instance change, reported in three stages (database save, fetch and
 * push), each with its own success flag and error text.
 */
namespace ValbeLia.WebServer.DataTransferObjects;

public class AtherInstanceApplyResultDto
{
    public bool DatabaseSaveSuccessful { get; set; }
    /// <summary>
    /// Error strings default to empty rather than null, so a stage without an error serializes as
    /// "".
    /// </summary>
    public string DatabaseSaveError { get; set; } = "";

    public bool FetchAttempted { get; set; }
    public bool FetchSuccessful { get; set; }
    public string FetchError { get; set; } = "";

    public bool PushAttempted { get; set; }
    public bool IsOnline { get; set; }
    public bool PushSuccessful { get; set; }
    public string PushError { get; set; } = "";
}
