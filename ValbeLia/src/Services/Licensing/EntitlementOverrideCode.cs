namespace ValbeLia.Services.Licensing;

/// <summary>
/// Sparse entitlement override codes: a four-bit version, a bit map of the licence items that are
/// set, then a size and a quantity for each counted item, and a checksum tied to the confirmation code.
///
/// A code entered in full has two sections: the confirmation code as the portal printed it, ending
/// in '=', and then this body. <see cref="TrySplit"/> separates them.
/// </summary>
public static class EntitlementOverrideCode
{
    /// <summary>
    /// The version is written in four bits, so it can never exceed 15.
    /// </summary>
    public const int Version = 6;
    public const int ChecksumBits = 20;
    public const int MaxQuantity = 65535;
    private const string Alphabet = "0123456789ABCDEFGHJKMNPQRSTVWXYZ";
    /// <summary>
    /// A two-bit size picks one of these widths. For example, 300 needs 12 bits (256 ≤ 300 &lt;
    /// 4096), so it is written as size 2 followed by 12 bits: 14 bits in all.
    /// </summary>
    private static readonly int[] SizeBits = [4, 8, 12, 16];
    private const uint Crc32Polynomial = 0xEDB88320;

    public static readonly IReadOnlyList<string> ItemOrder = new[]
    {
        "interface_channels", "recording_channels", "sip_clients", "browser_clients",
        "audio_pf_channels", "video_pf_streams", "data_pf_streams", "intramesh_cores",
        "encryption_cores", "redundancy_clusters", "transcription", "event_scheduling"
    };

    /// <summary>
    /// Version 4 has no event_scheduling column.
    /// </summary>
    private static readonly IReadOnlyList<string> Version4ItemOrder = ItemOrder.Take(11).ToArray();

    /// <summary>
    /// Version 3 starts with the legacy channel keys in place of interface_channels.
    /// </summary>
    private static readonly IReadOnlyList<string> Version3ItemOrder =
        LicenseItems.LegacyChannelKeys.Concat(Version4ItemOrder.Skip(1)).ToArray();

    /// <summary>The item columns a code of the given version carries, or null for an unknown version.</summary>
    private static IReadOnlyList<string>? OrderOf(int version) => version switch
    {
        2 => Version3ItemOrder.Take(12).ToArray(),
        3 => Version3ItemOrder,
        4 => Version4ItemOrder,
        5 or 6 => ItemOrder,
        _ => null
    };

    /// <summary>
    /// Up to version 5, per-core switch items carry only their map bit. From version 6 they carry a
    /// size and a quantity.
    /// </summary>
    private static bool IsSwitchIn(int version, string item) =>
        LicenseItems.IsSwitch(item) || version <= 5 && LicenseItems.IsPerCoreSwitch(item);

    public static string Describe(OverrideCodeError error) => error switch
    {
        OverrideCodeError.BadCharacter => "it contains a character that is not used in override codes",
        OverrideCodeError.TooShort => "it is too short: some characters are missing",
        OverrideCodeError.UnknownVersion => "it was made in an older or newer format; ask for a new override code",
        OverrideCodeError.BadPadding => "it has extra characters at the end",
        OverrideCodeError.BadChecksum => "its checksum does not match: it is mistyped, or it was made for another confirmation code",
        OverrideCodeError.NoConfirmationCode => "there is no confirmation code before it",
        _ => "it is valid"
    };

    /// <returns>
    /// None when there is no override after the confirmation code or when it was read;
    /// otherwise why it could not be read. The override is null when none was read.
    /// </returns>
    public static OverrideCodeError TrySplit(string? raw, out string confirmationCode, out EntitlementOverride? result)
    {
        confirmationCode = raw?.Trim() ?? string.Empty;
        result = null;
        // The body never contains '=', so the last '=' ends the confirmation code. If nothing
        // follows it, there is no override, and the whole text is the confirmation code.
        var separator = confirmationCode.LastIndexOf('=');
        if (separator < 0 || string.IsNullOrWhiteSpace(confirmationCode[(separator + 1)..]))
            return OverrideCodeError.None;

        var prefix = confirmationCode[..(separator + 1)];
        var error = TryDecode(prefix, confirmationCode[(separator + 1)..], out result);
        // On an error, confirmationCode keeps the full entered text.
        if (error == OverrideCodeError.None)
            confirmationCode = prefix;
        return error;
    }

    public static OverrideCodeError TryDecode(string vendorCode, string? code, out EntitlementOverride? result)
    {
        result = null;
        var code0 = vendorCode.Trim();
        if (code0.Length == 0)
            return OverrideCodeError.NoConfirmationCode;
        var code1 = Normalize(code ?? string.Empty);
        var bits = new List<bool>(code1.Length * 5);
        foreach (var c in code1)
        {
            var value = Alphabet.IndexOf(c);
            if (value < 0)
                return OverrideCodeError.BadCharacter;
            // Each character gives five bits, most significant first, the same order Encode writes
            // them.
            for (var i = 4; i >= 0; i--)
                bits.Add((value >> i & 1) == 1);
        }

        var reader = new BitReader(bits);
        if (!reader.TryRead(4, out var version))
            return OverrideCodeError.TooShort;
        var order = OrderOf(version);
        if (order == null)
            return OverrideCodeError.UnknownVersion;
        var width = order.Count;
        if (!reader.TryRead(width, out var map))
            return OverrideCodeError.TooShort;
        var items = new List<KeyValuePair<string, int>>();
        for (var i = 0; i < width; i++)
        {
            // The first item in the order is the highest bit of the map.
            if ((map >> width - 1 - i & 1) == 0)
                continue;
            var item = order[i];
            if (IsSwitchIn(version, item))
                items.Add(new KeyValuePair<string, int>(item, 1));
            else
            {
                // size is read in two bits, so it is always 0 to 3 and a valid index into
                // SizeBits.
                if (!reader.TryRead(2, out var size) || !reader.TryRead(SizeBits[size], out var quantity))
                    return OverrideCodeError.TooShort;
                items.Add(new KeyValuePair<string, int>(item, quantity));
            }
        }

        // The checksum covers the version, the map and the quantities, but not itself or the
        // padding.
        var covered = reader.Position;
        if (!reader.TryRead(ChecksumBits, out var checksum))
            return OverrideCodeError.TooShort;
        var padding = bits.Count - reader.Position;
        // Encode pads with fewer than five zero bits. A whole extra character would be five or
        // more bits.
        if (padding >= 5 || bits.Skip(reader.Position).Any(bit => bit))
            return OverrideCodeError.BadPadding;
        if (Checksum(code0, bits.Take(covered).ToList()) != checksum)
            return OverrideCodeError.BadChecksum;

        var quantities = LicenseItems.Clean(items);
        // The result always holds one entry for each item in ItemOrder, whatever version was read.
        var values = ItemOrder.ToDictionary(item => item, item => LicenseItems.Get(quantities, item), StringComparer.Ordinal);
        result = new EntitlementOverride(values);
        return OverrideCodeError.None;
    }

    public static string Encode(string vendorCode, IReadOnlyDictionary<string, int> quantities)
    {
        var code0 = vendorCode.Trim();
        if (code0.Length == 0)
            throw new ArgumentException("A confirmation code is required.", nameof(vendorCode));
        // Unknown keys are rejected, not silently dropped.
        foreach (var item in quantities.Keys)
        {
            if (!ItemOrder.Contains(item, StringComparer.Ordinal))
                throw new ArgumentException($"'{item}' is not a licence item.", nameof(quantities));
        }
        var bits = new List<bool>();
        // Encode always writes the current version.
        Write(bits, Version, 4);
        var map = 0;
        for (var i = 0; i < ItemOrder.Count; i++)
        {
            if (LicenseItems.Get(quantities, ItemOrder[i]) > 0)
                map |= 1 << ItemOrder.Count - 1 - i;
        }
        Write(bits, map, ItemOrder.Count);
        foreach (var item in ItemOrder)
        {
            var quantity = LicenseItems.Get(quantities, item);
            if (quantity <= 0)
                continue;
            // A switch is carried by its map bit alone.
            if (LicenseItems.IsSwitch(item))
            {
                if (quantity != 1)
                    throw new ArgumentException($"{item} is on or off: use 1.", nameof(quantities));
                continue;
            }
            if (quantity > MaxQuantity)
                throw new ArgumentException($"{item} cannot be above {MaxQuantity}.", nameof(quantities));
            // MaxQuantity is below 1 << 16, so a width is always found.
            var size = Array.FindIndex(SizeBits, width => quantity < 1 << width);
            Write(bits, size, 2);
            Write(bits, quantity, SizeBits[size]);
        }

        var checksum = Checksum(code0, bits);
        Write(bits, checksum, ChecksumBits);
        // Codes are padded with zero bits to whole characters. An empty code is 4 + 12 + 20 = 36
        // bits, which pads to 40 bits: eight characters, shown as XXXX-XXXX.
        while (bits.Count % 5 != 0)
            bits.Add(false);
        var text = new System.Text.StringBuilder();
        for (var i = 0; i < bits.Count; i += 5)
        {
            var value = 0;
            for (var j = 0; j < 5; j++)
                value = value << 1 | (bits[i + j] ? 1 : 0);
            // A hyphen every four characters keeps the code readable.
            if (i > 0 && i % ChecksumBits == 0)
                text.Append('-');
            text.Append(Alphabet[value]);
        }
        return text.ToString();
    }

    private static void Write(List<bool> bits, int value, int width)
    {
        for (var i = width - 1; i >= 0; i--)
            bits.Add((value >> i & 1) == 1);
    }

    private sealed class BitReader(IReadOnlyList<bool> bits)
    {
        public int Position { get; private set; }
        public bool TryRead(int width, out int value)
        {
            value = 0;
            if (Position + width > bits.Count)
                return false;
            for (var i = 0; i < width; i++)
                value = value << 1 | (bits[Position++] ? 1 : 0);
            return true;
        }
    }

    /// <summary>
    /// The confirmation code is checksummed under the payload, so an override made for one
    /// confirmation code does not read as valid with another.
    /// </summary>
    private static int Checksum(string vendorCode, IReadOnlyList<bool> payload)
    {
        // The payload is padded to whole bytes before it is checksummed, and its bit length
        // is checksummed with it.
        var buffer = new List<byte>(System.Text.Encoding.UTF8.GetBytes(vendorCode)) { 0, (byte)payload.Count };
        // A zero byte separates the confirmation code from the length byte. A version 6 payload is
        // at most 4 + 12 + 12 × 18 = 232 bits, so the length fits in one byte.
        for (var i = 0; i < payload.Count; i += 8)
        {
            var value = 0;
            for (var j = 0; j < 8; j++)
                value = value << 1 | (i + j < payload.Count && payload[i + j] ? 1 : 0);
            buffer.Add((byte)value);
        }
        // Only the low 20 bits of the CRC are kept.
        return (int)Crc32(buffer) & (1 << ChecksumBits) - 1;
    }

    /// <summary>
    /// A standard CRC-32. It only has to notice a miscopied character: it is not a security boundary.
    /// </summary>
    private static uint Crc32(IEnumerable<byte> data)
    {
        // A reflected CRC-32 starts from all ones and inverts the result at the end.
        var crc = 0xFFFFFFFF;
        foreach (var value in data)
        {
            crc ^= value;
            for (var i = 0; i < 8; i++)
                crc = (crc & 1) != 0 ? crc >> 1 ^ Crc32Polynomial : crc >> 1;
        }
        return ~crc;
    }

    /// <summary>Drops spaces and hyphens, and folds the letters this alphabet does not use.</summary>
    private static string Normalize(string code)
    {
        var text = new System.Text.StringBuilder(code.Length);
        foreach (var raw in code.ToUpperInvariant())
        {
            switch (raw)
            {
                case '-':
                case var _ when char.IsWhiteSpace(raw):
                    continue;
                case 'O':
                    text.Append('0');
                    break;
                case 'I' or 'L':
                    text.Append('1');
                    break;
                default:
                    text.Append(raw);
                    break;
            }
        }
        return text.ToString();
    }
}
