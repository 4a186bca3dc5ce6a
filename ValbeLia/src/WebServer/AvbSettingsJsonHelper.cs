/*
 * Moves AVB stream settings between three forms: the camelCase JSON that the editor posts and that
 * is stored, the AvbSettingsJson model it deserializes into, and the AvbSettings Protobuf message.
 * Parse deserializes and then ToProto converts, clamping or zeroing out-of-range numbers and
 * dropping unparseable or all-zero MACs. Format does the reverse and leaves out unset fields.
 * IsValid applies the same rules strictly, so bad input is refused on save rather than silently
 * altered by Parse. Apply turns a RemoteAddress into an AVB address, and all JSON goes through the
 * shared Options.
 */
using Google.Protobuf;
using ValbeLia.Protos;
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ValbeLia.WebServer;

/// <summary>
/// Plain model for the AVB settings JSON.
/// </summary>
public sealed class AvbSettingsJson
{
    /// <summary>16 hex digits, with or without separators, e.g. 00:1B:21:AA:BB:CC:0001.</summary>
    public string StreamId { get; set; }

    /// <summary>Optional destination MAC.</summary>
    public string DestinationMac { get; set; }

    /// <summary>
    /// IsValid accepts 0-4094, and ToProto clamps anything else, so an unvalidated 5000 is sent as
    /// 4094.
    /// </summary>
    public int VlanId { get; set; }

    /// <summary>
    /// Accepted range is 0-7; ToProto clamps, so 9 becomes 7.
    /// </summary>
    public int VlanPcp { get; set; }

    /// <summary>
    /// Defaults to "A" when the JSON omits it. ToProto maps only "B", in either case, to class B
    /// and everything else to A.
    /// </summary>
    public string SrClass { get; set; } = "A";

    /// <summary>
    /// True unless the JSON sets it to false; Apply also uses true when there is no JSON at all.
    /// </summary>
    public bool ReservationEnabled { get; set; } = true;
    public string InterfaceName { get; set; }

    public int MaxTransitTimeUs { get; set; }

    /// <summary>
    /// IsValid allows 0, 16, 24 or 32. ToProto only turns negatives into 0, so an unvalidated 20
    /// passes through unchanged.
    /// </summary>
    public int ContainerBits { get; set; }
}

/// <summary>
/// Bridges an AVB remote address between the stored JSON, the editor, and the Protobuf
/// the driver is sent over gRPC.
/// </summary>
public static class AvbSettingsJsonHelper
{
    /// <summary>
    /// IsAvb matches "Avb" case-insensitively; any other value, including null or empty, counts as
    /// AES67.
    /// </summary>
    public const string Aes67 = "Aes67";
    public const string Avb = "Avb";

    public static bool IsAvb(string mediaTransport) =>
        string.Equals(mediaTransport, Avb, StringComparison.OrdinalIgnoreCase);

    public static MediaTransport ToProtoTransport(string mediaTransport)
        => IsAvb(mediaTransport) ? MediaTransport.Avb : MediaTransport.Aes67;

    public static string FromProtoTransport(MediaTransport transport)
        => transport == MediaTransport.Avb ? Avb : Aes67;

    /// <summary>Parses the stored JSON; blank JSON yields null.</summary>
    public static AvbSettings Parse(string json)
    {
        if (string.IsNullOrWhiteSpace(json))
        {
            return null;
        }

        // The JSON literal null deserializes to null and becomes an empty model, so the result is
        // default settings rather than null. Malformed JSON throws JsonException from this call.
        var model = JsonSerializer.Deserialize<AvbSettingsJson>(json, Options)
                    ?? new AvbSettingsJson();
        return ToProto(model);
    }

    /// <summary>Formats settings back into the camelCase shape the editor posts.</summary>
    public static string Format(AvbSettings settings)
    {
        if (settings == null)
        {
            return null;
        }

        // A zero stream ID and an empty interface name become null and are left out by
        // WhenWritingNull. The MAC is written only when it holds exactly six bytes.
        var model = new AvbSettingsJson
        {
            StreamId = settings.StreamId == 0 ? null : FormatStreamId(settings.StreamId),
            DestinationMac = settings.DestinationMac.Length == 6 ? FormatMac(settings.DestinationMac.ToByteArray()) : null,
            VlanId = (int)settings.VlanId,
            VlanPcp = (int)settings.VlanPcp,
            SrClass = settings.SrClass == AvbSrClass.B ? "B" : "A",
            InterfaceName = string.IsNullOrEmpty(settings.InterfaceName) ? null : settings.InterfaceName,
            MaxTransitTimeUs = (int)settings.MaxTransitTimeUs,
            ReservationEnabled = settings.ReservationEnabled,
            ContainerBits = (int)settings.ContainerBits
        };
        return JsonSerializer.Serialize(model, Options);
    }

    /// <summary>Checks the editor's input before it is stored, so mistakes surface on save.</summary>
    public static bool IsValid(string json, bool requireStreamId, out string error)
    {
        error = null;

        AvbSettingsJson model;
        try
        {
            // Blank input is checked as an empty model, which passes unless requireStreamId is
            // set.
            model = string.IsNullOrWhiteSpace(json)
                ? new AvbSettingsJson()
                : JsonSerializer.Deserialize<AvbSettingsJson>(json, Options);
        }
        catch (JsonException ex)
        {
            error = "AVB settings are not valid JSON: " + ex.Message;
            return false;
        }

        model ??= new AvbSettingsJson();

        if (!string.IsNullOrWhiteSpace(model.StreamId)
            && ParseStreamId(model.StreamId) is null)
        {
            error = "AVB stream ID must be 16 hex digits, e.g. 00:1B:21:AA:BB:CC:0001";
            return false;
        }

        // A listener needs a nonzero ID. "0000000000000000" parses to 0 and is refused here, and a
        // blank ID fails the same way.
        if (requireStreamId && (string.IsNullOrWhiteSpace(model.StreamId)
                                || ParseStreamId(model.StreamId) == 0))
        {
            error = "An AVB listener needs the talker's stream ID";
            return false;
        }

        if (!string.IsNullOrWhiteSpace(model.DestinationMac) && ParseMac(model.DestinationMac) is null)
        {
            error = "AVB destination MAC must be six hex bytes, e.g. 91:E0:F0:00:00:01";
            return false;
        }

        if (model.VlanId is < 0 or > 4094)
        {
            error = "AVB VLAN ID must be 0-4094 (0 uses the SR class VLAN, normally 2)";
            return false;
        }

        if (model.VlanPcp is < 0 or > 7)
        {
            error = "AVB priority must be 0-7 (0 uses the SR class default)";
            return false;
        }

        // Only a bare letter passes, so " B" is refused here, whereas ToProto would read it as
        // class A.
        if (model.SrClass is not ("A" or "B" or "a" or "b"))
        {
            error = "AVB SR class must be A or B";
            return false;
        }

        if (model.ContainerBits is not (0 or 16 or 24 or 32))
        {
            error = "AVB sample container must be automatic, 16, 24 or 32 bits";
            return false;
        }

        if (model.MaxTransitTimeUs < 0)
        {
            error = "AVB max transit time can't be negative";
            return false;
        }

        return true;
    }

    /// <summary>
    /// Applies the Avb address block to a proto RemoteAddress: makes the transport AVB,
    /// attaches the settings, and clears the IP/TCP fields that don't exist on this wire.
    /// No-op for an AES67 address.
    /// </summary>
    public static void Apply(RemoteAddress address, string mediaTransport, string avbSettingsJson)
    {
        // A non-AVB address is left unchanged, whatever the JSON holds.
        if (!IsAvb(mediaTransport))
        {
            return;
        }

        address.MediaTransport = MediaTransport.Avb;
        // With no JSON, the address still gets settings, with only reservation enabled.
        address.AvbSettings = Parse(avbSettingsJson) ?? new AvbSettings { ReservationEnabled = true };
        // AVB has no IP endpoint, so the address, port, interface and multicast sender are
        // emptied. The transport is reset to UDP with no TCP role, and any SRT settings are
        // removed.
        address.IpAddress = string.Empty;
        address.Port = 0;
        address.DestinationInterfaceAddress = string.Empty;
        address.MulticastSenderIp = string.Empty;
        address.TransportProtocol = TransportProtocol.Udp;
        address.TcpRole = TcpRole.None;
        address.SrtSettings = null;
    }

    private static AvbSettings ToProto(AvbSettingsJson model)
    {
        // An unparseable stream ID becomes 0, which IsValid rejects only for a listener. Interface
        // names are trimmed.
        var settings = new AvbSettings
        {
            StreamId = ParseStreamId(model.StreamId) ?? 0,
            VlanId = (uint)Math.Clamp(model.VlanId, 0, 4094),
            VlanPcp = (uint)Math.Clamp(model.VlanPcp, 0, 7),
            SrClass = string.Equals(model.SrClass, "B", StringComparison.OrdinalIgnoreCase)
                ? AvbSrClass.B
                : AvbSrClass.A,
            InterfaceName = model.InterfaceName?.Trim() ?? string.Empty,
            MaxTransitTimeUs = (uint)Math.Max(0, model.MaxTransitTimeUs),
            ReservationEnabled = model.ReservationEnabled,
            ContainerBits = (uint)Math.Max(0, model.ContainerBits)
        };

        // An all-zero or unparseable MAC leaves DestinationMac empty, which Format then leaves
        // out.
        var mac = ParseMac(model.DestinationMac);
        if (mac is not null && mac.Any(b => b != 0))
        {
            settings.DestinationMac = ByteString.CopyFrom(mac);
        }

        return settings;
    }

    /// <summary>
    /// Renders the eight bytes as a MAC address followed by a four-digit unique ID,
    /// e.g. 00:1B:21:AA:BB:CC:0001.
    /// </summary>
    public static string FormatStreamId(ulong streamId)
    {
        // GetBytes follows machine byte order, so reversing on little-endian puts the most
        // significant byte first. For example, 0x001B21AABBCC0001 gives 00 1B 21 AA BB CC 00 01.
        var bytes = BitConverter.GetBytes(streamId);
        if (BitConverter.IsLittleEndian)
        {
            Array.Reverse(bytes);
        }

        // The first six bytes form the MAC part and the last two the four-digit ID, giving
        // 00:1B:21:AA:BB:CC:0001.
        return $"{FormatMac(bytes[..6])}:{bytes[6]:X2}{bytes[7]:X2}";
    }

    /// <summary>Parses 16 hex digits, with or without separators, back into the uint64.</summary>
    public static ulong? ParseStreamId(string text)
    {
        // Needs exactly 16 hex digits once separators are removed: "00:1B:21:AA:BB:CC:0001"
        // becomes "001B21AABBCC0001". A "0x" prefix fails because x is not a hex digit.
        var digits = StripSeparators(text);
        if (digits is null || digits.Length != 16)
        {
            return null;
        }

        return ulong.TryParse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value)
            ? value
            : null;
    }

    /// <summary>
    /// Formats any number of bytes as uppercase pairs joined by colons.
    /// </summary>
    public static string FormatMac(byte[] mac) => string.Join(":", mac.Select(b => b.ToString("X2", CultureInfo.InvariantCulture)));

    public static byte[] ParseMac(string text)
    {
        var digits = StripSeparators(text);
        // A MAC needs exactly 12 digits, so "91-E0-F0-00-00-01" and "91E0F0000001" both parse.
        if (digits is null || digits.Length != 12)
        {
            return null;
        }

        var bytes = new byte[6];
        for (var i = 0; i < 6; i++)
        {
            if (!byte.TryParse(digits.AsSpan(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out bytes[i]))
            {
                return null;
            }
        }

        return bytes;
    }

    /// <summary>Returns the pure-hex form of the text, or null when any character isn't hex.</summary>
    private static string StripSeparators(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return null;
        }

        // Spaces, colons, hyphens and dots are removed wherever they occur, so mixed or irregular
        // grouping is accepted.
        var stripped = new string(text.Where(c => c is not (' ' or ':' or '-' or '.')).ToArray());
        return stripped.All(Uri.IsHexDigit) ? stripped : null;
    }

    /// <summary>
    /// Writes camelCase names, reads names in any casing, and leaves null properties out of the
    /// output.
    /// </summary>
    private static readonly JsonSerializerOptions Options = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        PropertyNameCaseInsensitive = true,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
    };
}
