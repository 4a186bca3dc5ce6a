using Google.Protobuf;
using ValbeLia.Protos;

namespace ValbeLia.WebServer;

/// <summary>
/// Round-trips <c>SrtSettings</c> between its Protobuf JSON form and the Protobuf message.
/// </summary>
public static class SrtSettingsJsonHelper
{
    private static readonly JsonParser Parser = new(
        JsonParser.Settings.Default.WithIgnoreUnknownFields(true));

    /// <summary>Parses a stored blob; a null or blank blob yields null (SRT not configured).</summary>
    /// <exception cref="InvalidProtocolBufferException">The JSON does not map to the settings message.</exception>
    public static SrtSettings Parse(string json) =>
        string.IsNullOrWhiteSpace(json) ? null : Parser.Parse<SrtSettings>(json);

    /// <summary>Formats settings back into the camelCase Protobuf JSON the editor posts.</summary>
    public static string Format(SrtSettings settings) =>
        settings is null ? null : JsonFormatter.Default.Format(settings);

    /// <summary>Whether the blob parses; used to reject a bad editor payload before storing it.</summary>
    public static bool IsValid(string json, out string error)
    {
        error = null;
        try
        {
            // Blank input counts as valid, because a null result means SRT is not configured.
            Parse(json);
            return true;
        }
        catch (InvalidProtocolBufferException ex)
        {
            error = ex.Message;
        }
        catch (InvalidJsonException ex)
        {
            error = ex.Message;
        }

        return false;
    }
}
