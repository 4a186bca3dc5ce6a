using Google.Protobuf;
using ValbeLia.Protos;
using System;

namespace ValbeLia.WebServer;

/// <summary>
/// Round-trips an <c>HttpAuthProfile</c> between its Protobuf JSON form and the Protobuf message.
/// </summary>
public static class HttpAuthProfileJsonHelper
{
    /// <summary>
    /// Unknown keys are skipped, so extra fields from the editor don't fail the parse.
    /// </summary>
    private static readonly JsonParser Parser = new(
        JsonParser.Settings.Default.WithIgnoreUnknownFields(true));

    /// <summary>
    /// Parses a profile from Protobuf JSON. Unknown fields are ignored.
    /// </summary>
    /// <exception cref="InvalidProtocolBufferException">The JSON does not map to an <c>HttpAuthProfile</c>.</exception>
    /// <exception cref="ArgumentException"><paramref name="json"/> is null, empty, or <c>profile_id</c> is missing.</exception>
    public static HttpAuthProfile ParseProfile(string json)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(json);
        var profile = Parser.Parse<HttpAuthProfile>(json);
        // A profile without an ID is rejected after parsing. This throws the same exception type
        // as blank input.
        if (string.IsNullOrWhiteSpace(profile.ProfileId))
            throw new ArgumentException("profileId is required and must not be empty.");
        return profile;
    }

    /// <summary>Formats a profile as camelCase Protobuf JSON for the editor.</summary>
    public static string FormatProfile(HttpAuthProfile profile) => JsonFormatter.Default.Format(profile);
}
