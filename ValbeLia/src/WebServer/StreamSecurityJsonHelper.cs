using Google.Protobuf;
using ValbeLia.Protos;
using ValbeLia.Security;

namespace ValbeLia.WebServer
{
    /// <summary>Reads and writes a stream's encryption settings as JSON.</summary>
    public static class StreamSecurityJsonHelper
    {
        // The parser ignores unknown fields, so they vanish without a word instead of
        // making the whole settings unreadable.
        private static readonly JsonParser Parser = new JsonParser(JsonParser.Settings.Default.WithIgnoreUnknownFields(true));

        /// <summary>
        /// The stream's encryption settings, or <c>null</c> if it isn't encrypted - or not valid JSON. Use
        /// <see cref="IsValid"/> to choose between those two at a point where it matters.
        /// </summary>
        public static StreamSecurity Parse(string json)
        {
            // Null, empty or whitespace JSON means "not encrypted" without calling the parser, so
            // the stored column may be left empty.
            if (string.IsNullOrWhiteSpace(json))
                return null;

            try
            {
                return Parser.Parse<StreamSecurity>(json);
            }
            catch (InvalidProtocolBufferException)
            {
                // Content the parser rejects gives the same null as empty JSON. IsValid is what
                // tells the two apart.
                return null;
            }
            catch (InvalidJsonException)
            {
                // `Parse` reports malformed JSON as its own exception type, not as
                // `InvalidProtocolBufferException`.
                return null;
            }
        }

        /// <summary>
        /// The encryption settings to send to the host, or <c>null</c> if the stream isn't encrypted.
        /// </summary>
        public static StreamSecurity ToProto(string json)
        {
            var security = Parse(json);

            // A method of None counts as not encrypted, the same as null, so the host never
            // receives settings that turn encryption off.
            if (security == null || security.Encryption == StreamEncryption.None)
                return null;

            // A copy saved earlier must not carry a derived key. `pairingId` is set from
            // the pairing code, so an older copy still identifies the pairing.
            security.KeySet = false;

            // This always overwrites whatever PairingId the stored JSON carried. A code that
            // doesn't decode leaves it empty rather than stale.
            security.PairingId = string.IsNullOrEmpty(security.PairingCode)
                ? string.Empty
                : StreamSecrets.DecodePairingCode(security.PairingCode)?.PairingId ?? string.Empty;

            return security;
        }

        /// <summary>Formats a <see cref="StreamSecurity"/> as the JSON seen in and accepted by API responses.</summary>
        public static string Format(StreamSecurity security)
        {
            // This matches ToProto: None formats as null, and null parses back as not encrypted.
            if (security == null || security.Encryption == StreamEncryption.None)
                return null;

            return JsonFormatter.Default.Format(security);
        }

        /// <summary>
        /// True unless the stream's security settings aren't valid. <paramref name="error"/> says why when
        /// they are not.
        /// </summary>
        public static bool IsValid(string json, out string error)
        {
            error = StreamSecrets.ValidateSecurity(json);

            // ValidateSecurity may pass text the parser still rejects. Whitespace-only JSON passes
            // as valid, meaning not encrypted.
            if (error == null && !string.IsNullOrWhiteSpace(json) && Parse(json) == null)
                error = "Invalid stream security JSON.";

            return error == null;
        }
    }
}
