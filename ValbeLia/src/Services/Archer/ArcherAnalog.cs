/*
 * Defines the analog settings of a unit with eight inputs and eight outputs, and moves them
 * between three forms: a JSON string for storage, the unit's gRPC messages, and readable lines
 * describing mismatches. Default builds eight numbered channels per side. FromProto starts from
 * Default and overlays what the unit reports. FromStored parses JSON and discards anything
 * Validate rejects. ToRequest turns the model back into a set request. Differences reads both
 * models by position, so both must already hold eight entries per list, as Validate, Default and
 * FromProto ensure.
 */
using System.Text.Json;
using ValbeLia.Protos;

namespace ValbeLia.Services.Archer
{
    /// <summary>
    /// One input channel's analog setting, with gain in dB.
    /// </summary>
    public sealed class ArcherAnalogInputDto
    {
        /// <summary>
        /// The number also fixes the position: Validate requires Inputs[i].Input to equal i + 1,
        /// and FromProto puts channel n at index n - 1.
        /// </summary>
        public int Input { get; set; }             // 1 to 8
        public bool Mic { get; set; }              // false is line level
        /// <summary>
        /// Validate is the only place this range is checked; FromProto and ToRequest copy the value
        /// unchecked.
        /// </summary>
        public int GainDb { get; set; }            // -8 to +34
        public bool Pad { get; set; }
        public bool Mute { get; set; }
    }

    /// <summary>
    /// One output channel's analog setting, with attenuation in dB.
    /// </summary>
    public sealed class ArcherAnalogOutputDto
    {
        public int Output { get; set; }            // 1 to 8
        public bool Mic { get; set; }              // false is line level
        /// <summary>
        /// The 0.5 dB step is checked by doubling: 12.5 becomes 25, a whole number, and passes;
        /// 12.3 becomes 24.6 and fails.
        /// </summary>
        public double AttenuationDb { get; set; }  // 0 to 119.5, 0.5 dB steps
        public bool Mute { get; set; }
    }

    /// <summary>
    /// The whole unit at 8 channels a side. This is also the shape that is stored,
    /// serialized as a JSON object.
    /// </summary>
    public sealed class ArcherAnalogSettingsDto
    {
        /// <summary>
        /// Both lists start empty, so a new instance fails Validate until it is filled; Default
        /// gives the complete shape.
        /// </summary>
        public List<ArcherAnalogInputDto> Inputs { get; set; } = new();
        public List<ArcherAnalogOutputDto> Outputs { get; set; } = new();
    }

    /// <summary>
    /// Conversions and limits for analog settings.
    /// </summary>
    public static class ArcherAnalog
    {
        public const int Channels = 8;

        public const int MinGainDb = -8;
        public const int MaxGainDb = 34;
        public const double MaxAttenuationDb = 119.5;

        /// <summary>
        /// Each channel gets the property defaults: line level, gain 0, no pad, not muted and
        /// attenuation 0, all of which pass Validate.
        /// </summary>
        public static ArcherAnalogSettingsDto Default() => new()
        {
            Inputs = Enumerable.Range(1, Channels).Select(i => new ArcherAnalogInputDto { Input = i }).ToList(),
            Outputs = Enumerable.Range(1, Channels).Select(o => new ArcherAnalogOutputDto { Output = o }).ToList()
        };

        /// <summary>Returns the reason the settings are not acceptable, or null when they are.</summary>
        public static string? Validate(ArcherAnalogSettingsDto settings)
        {
            // The count check runs first so that the loop's indexing into both lists stays in
            // range.
            if (settings.Inputs.Count != Channels || settings.Outputs.Count != Channels)
                return $"Give all {Channels} inputs and all {Channels} outputs.";

            // Only the first problem is returned, and each input is checked before the output with
            // the same index.
            for (int i = 0; i < Channels; i++)
            {
                var input = settings.Inputs[i];
                if (input.Input != i + 1)
                    return "Inputs must be numbered 1 to 8 in order.";
                if (input.GainDb < MinGainDb || input.GainDb > MaxGainDb)
                    return $"Input {input.Input}: the gain must be from {MinGainDb} to +{MaxGainDb} dB.";

                var output = settings.Outputs[i];
                if (output.Output != i + 1)
                    return "Outputs must be numbered 1 to 8 in order.";
                // NaN compares false against both bounds, so without IsNaN it would pass the range
                // test.
                if (double.IsNaN(output.AttenuationDb) || output.AttenuationDb < 0 || output.AttenuationDb > MaxAttenuationDb)
                    return $"Output {output.Output}: the attenuation must be from 0 to {MaxAttenuationDb} dB.";
                // Doubling maps valid values onto whole numbers, and the 1e-9 tolerance absorbs
                // floating-point rounding: 0.75 * 2 = 1.5 is 0.5 from a whole number and fails.
                if (Math.Abs(output.AttenuationDb * 2 - Math.Round(output.AttenuationDb * 2)) > 1e-9)
                    return $"Output {output.Output}: the attenuation must be in 0.5 dB steps.";
            }
            return null;
        }

        /// <summary>Reads a stored settings blob. Null when it is not a complete, valid settings object.</summary>
        public static ArcherAnalogSettingsDto? FromStored(string? json)
        {
            // Null, empty or whitespace input reads as "nothing stored" rather than as a parse
            // error.
            if (string.IsNullOrWhiteSpace(json))
                return null;
            try
            {
                // Property names match case-insensitively through the Json options; JSON without
                // an Inputs or Outputs list keeps the empty initializer and then fails Validate.
                var settings = JsonSerializer.Deserialize<ArcherAnalogSettingsDto>(json, Json);
                // Text that parses but has the wrong counts, numbering or ranges gives null, just
                // as malformed text does.
                return settings != null && Validate(settings) == null ? settings : null;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes with default options, which keep the PascalCase property names; FromStored reads
        /// them back because its options ignore case.
        /// </summary>
        public static string ToStored(ArcherAnalogSettingsDto settings) => JsonSerializer.Serialize(settings);

        /// <summary>Settings as the unit reports them. Anything a channel does not say keeps its default.</summary>
        public static ArcherAnalogSettingsDto FromProto(IEnumerable<AnalogInputSettings> inputs, IEnumerable<AnalogOutputSettings> outputs)
        {
            // Starting from Default keeps eight channels per side even when the unit reports
            // fewer. Numbers outside 1 to 8 are skipped, and a repeated number keeps the last
            // entry.
            var settings = Default();
            foreach (var input in inputs)
                if (input.Input >= 1 && input.Input <= Channels)
                    settings.Inputs[(int)input.Input - 1] = new ArcherAnalogInputDto
                    {
                        Input = (int)input.Input,
                        Mic = input.Mode == AnalogInputMode.Mic,
                        GainDb = input.GainDb,
                        Pad = input.Pad,
                        Mute = input.Mute
                    };
            foreach (var output in outputs)
                if (output.Output >= 1 && output.Output <= Channels)
                    settings.Outputs[(int)output.Output - 1] = new ArcherAnalogOutputDto
                    {
                        Output = (int)output.Output,
                        Mic = output.Mode == AnalogOutputMode.Mic,
                        AttenuationDb = output.AttenuationDb,
                        Mute = output.Mute
                    };
            return settings;
        }

        /// <summary>
        /// No checks are made here; the count, numbering and range limits are enforced only in
        /// Validate.
        /// </summary>
        public static SetAnalogSettingsRequest ToRequest(ArcherAnalogSettingsDto settings)
        {
            var request = new SetAnalogSettingsRequest();
            request.Inputs.AddRange(settings.Inputs.Select(i => new AnalogInputSettings
            {
                Input = (uint)i.Input,
                Mode = i.Mic ? AnalogInputMode.Mic : AnalogInputMode.Line,
                GainDb = i.GainDb,
                Pad = i.Pad,
                Mute = i.Mute
            }));
            request.Outputs.AddRange(settings.Outputs.Select(o => new AnalogOutputSettings
            {
                Output = (uint)o.Output,
                Mode = o.Mic ? AnalogOutputMode.Mic : AnalogOutputMode.Line,
                AttenuationDb = o.AttenuationDb,
                Mute = o.Mute
            }));
            return request;
        }

        /// <summary>
        /// The channels where the unit and the stored settings disagree, in plain words,
        /// for comparing the Admin stored settings with live data.
        /// </summary>
        public static List<string> Differences(ArcherAnalogSettingsDto stored, ArcherAnalogSettingsDto live)
        {
            // Mode, gain and attenuation lines give the unit's value and then the Admin value; pad
            // and mute lines give only the unit's state, because a boolean mismatch implies the
            // Admin side.
            var differences = new List<string>();
            for (int i = 0; i < Channels; i++)
            {
                var s = stored.Inputs[i];
                var l = live.Inputs[i];
                if (s.Mic != l.Mic)
                    differences.Add($"Input {i + 1} is {(l.Mic ? "MIC" : "LINE")} on the unit, {(s.Mic ? "MIC" : "LINE")} in Admin");
                if (s.GainDb != l.GainDb)
                    differences.Add($"Input {i + 1} gain is {l.GainDb} dB on the unit, {s.GainDb} dB in Admin");
                if (s.Pad != l.Pad)
                    differences.Add($"Input {i + 1} pad is {(l.Pad ? "on" : "off")} on the unit");
                if (s.Mute != l.Mute)
                    differences.Add($"Input {i + 1} is {(l.Mute ? "muted" : "not muted")} on the unit");

                var so = stored.Outputs[i];
                var lo = live.Outputs[i];
                if (so.Mic != lo.Mic)
                    differences.Add($"Output {i + 1} is {(lo.Mic ? "MIC" : "LINE")} on the unit, {(so.Mic ? "MIC" : "LINE")} in Admin");
                // Uses a tolerance as Validate does, so that rounding noise in the doubles is not
                // reported as a mismatch.
                if (Math.Abs(so.AttenuationDb - lo.AttenuationDb) > 1e-9)
                    differences.Add($"Output {i + 1} attenuation is {lo.AttenuationDb} dB on the unit, {so.AttenuationDb} dB in Admin");
                if (so.Mute != lo.Mute)
                    differences.Add($"Output {i + 1} is {(lo.Mute ? "muted" : "not muted")} on the unit");
            }
            return differences;
        }

        /// <summary>
        /// FromStored is the only method that uses these options.
        /// </summary>
        private static readonly JsonSerializerOptions Json = new() { PropertyNameCaseInsensitive = true };
    }
}
