using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Google.Protobuf;
using Google.Protobuf.Reflection;

using ValbeLia.Protos;

namespace ValbeLia.Drift
{
    /// <summary>
    ///     Compares the configuration held by the admin against what Core reports, and, when a previously applied
    ///     configuration is available, tells apart a change made here from one made on Core.
    ///     Runtime state (RuntimeFields) and anything Core doesn't advertise support for are skipped.
    ///     Repeated entries are keyed on the fields that identify them, rooted at the enclosing message.
    /// </summary>
    public static class ConfigurationDiff
    {
        /// <summary>The sections compared, in page order. One per repeated field the panel pushes.</summary>
        private static readonly Section[] Sections =
        [
            new("inbound_streams", "Inbound streams", ["session_id"]),
            new("outbound_streams", "Outbound streams", ["session_id"]),
            new("input_devices", "Audio inputs", ["session_id"]),
            new("output_devices", "Audio outputs", ["device_id"]),
            // Keyed on what the entry is for, not its id.
            new("remote_to_output_channel_associations", "Output routing",
                ["device_id",
                    "output_device_channels_index",
                    "audio_channel.entity_type",
                    "audio_channel.session_id",
                    "audio_channel.channel_index"]),
            new("outbound_channel_associations", "Outbound routing",
                ["source_channel.entity_type",
                    "source_channel.session_id",
                    "source_channel.channel_index",
                    "destination_channel.entity_type",
                    "destination_channel.session_id",
                    "destination_channel.channel_index"]),
            new("audio_files", "Audio files", ["session_id"]),
            new("tone_channels", "Tone channels", ["session_id"]),
            new("audio_recordings", "Recordings", ["recording_id"]),
            new("add_inbound_channels_to_audio_recordings", "Recording sources", ["recording_id"]),
            new("transcribers", "Transcribers", ["session_id"], "audio_worker.SpeechToTextService"),
            new("audio_channels", "Channel labels",
                ["audio_channel.entity_type",
                    "audio_channel.session_id",
                    "audio_channel.channel_index"],
                "audio_worker.ChannelService"),
            new("panels", "Panels", ["panel_id"]),
            new("party_lines", "Party lines", ["party_line_id"]),
            new("sip_accounts", "SIP accounts", ["session_id"]),
            new("stream_routing_incoming_streams", "Routing in", ["stream_id"]),
            new("stream_routing_outgoing_streams", "Routing out", ["stream_id"]),
            new("stream_routing_mappings", "Routing mappings",
                ["incoming_stream_id",
                    "incoming_channel_index",
                    "outgoing_stream_id",
                    "outgoing_channel_index"]),
            new("packet_forwarding_streams", "Packet forwarding", ["session_id"]),
            new("duplex_streams", "Duplex streams", ["session_id"], "audio_worker.DuplexStreamService"),
            new("automation_rules", "Automation rules", ["rule_id"]),
            new("http_auth_profiles", "HTTP auth profiles", ["profile_id"])
        ];

        /// <summary>
        ///     State Core reports that isn't configuration - it moves on its own while you look at it:
        ///     <list type="bullet">
        ///         <item><description>a channel's current volume and activity level,</description></item>
        ///         <item><description>what each channel-to-device association's activators are currently holding open,</description></item>
        ///         <item><description>a key's current activation state,</description></item>
        ///         <item><description>an automation rule's creation time, last trigger time and trigger count,</description></item>
        ///         <item><description>a packet forwarding stream's death flag and jitter estimate,</description></item>
        ///         <item><description>an inbound stream's channels and channel labels, and a recording source's user data,</description></item>
        ///         <item><description>a party line's current listeners and talkers.</description></item>
        ///     </list>
        /// </summary>
        public static readonly IReadOnlySet<string> RuntimeFields = new HashSet<string>(StringComparer.Ordinal)
        {
            "audio_worker.AudioChannel.current_volume", "audio_worker.AudioChannel.activity",
            "audio_worker.RemoteChannelToOutputDeviceAudio.activators", "audio_worker.KeyConfiguration.activation_state",
            "audio_worker.AutomationRule.created_timestamp", "audio_worker.AutomationRule.last_triggered_timestamp",
            "audio_worker.AutomationRule.trigger_count", "audio_worker.PacketForwardingStream.is_dead",
            "audio_worker.PacketForwardingStream.jitter_milliseconds",
            "audio_worker.InboundAudioStream.audio_channels",
            "audio_worker.AddInboundChannelsToAudioRecordingRequest.user_data",
            "audio_worker.InboundAudioStream.channel_labels",
            "audio_worker.PartyLine.listeners", "audio_worker.PartyLine.talkers"
        };

        /// <summary>
        ///     Values Core takes when the field isn't set at all, so a field holding one of them counts as unset on
        ///     either side: a remote address without a transport protocol is read as UDP.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> CoreDefaults =
            new Dictionary<string, string>(StringComparer.Ordinal)
            {
                ["audio_worker.RemoteAddress.transport_protocol"] = "TRANSPORT_PROTOCOL_UDP"
            };

        /// <summary>Entity types whose labelled channels aren't compared.</summary>
        private static readonly IReadOnlySet<EntityType> UnlabelledEntityTypes = new HashSet<EntityType>
        {
            EntityType.OutboundChannel, EntityType.OutputDevice
        };

        /// <param name="admin">The configuration in the admin instance's backend.</param>
        /// <param name="core">The configuration Core reports.</param>
        /// <param name="lastApplied">
        ///     The configuration last pushed to Core from this admin instance (null when there isn't one yet). With
        ///     it, a change made here can be told apart from one made on Core.
        /// </param>
        /// <param name="supports">
        ///     Whether a message type (audio_worker.Foo) or one of its fields (audio_worker.Foo.bar) is supported by
        ///     the Core being compared. Unsupported sections are skipped and unsupported fields aren't compared.
        /// </param>
        public static ConfigurationDiffResult Compare(FullConfigurationRequest admin, GetFullConfigurationResponse core,
            FullConfigurationRequest lastApplied, Func<string, bool> supports)
        {
            Comparer comparer = new(supports);
            List<ConfigurationChange> changes = [];
            List<string> skipped = [];

            foreach (Section section in Sections)
            {
                FieldDescriptor adminField = FullConfigurationRequest.Descriptor.FindFieldByName(section.Field);
                FieldDescriptor coreField = GetFullConfigurationResponse.Descriptor.FindFieldByName(section.Field);

                // A section is compared only when both message types advertise the field and, if
                // the section names a required service, that service too; otherwise it is listed
                // as skipped rather than reported as drift.
                bool reported = supports($"{FullConfigurationRequest.Descriptor.FullName}.{section.Field}")
                    && supports($"{GetFullConfigurationResponse.Descriptor.FullName}.{section.Field}")
                    && (section.Requires == null || supports(section.Requires));

                // A null descriptor means this build's generated types lack the field, so the
                // section can't be read at all.
                if (adminField == null || coreField == null || !reported)
                {
                    skipped.Add(section.Title);
                    continue;
                }

                // Filtering runs before indexing, so entries dropped by Kept never claim a key and
                // can't shadow a kept entry with the same key.
                Dictionary<string, IMessage> adminItems = Index(section, Kept(section, Items(adminField, admin)));
                Dictionary<string, IMessage> coreItems = Index(section, Kept(section, Items(coreField, core)));
                // Without a last applied configuration this stays null and every entry is
                // classified as if no snapshot existed.
                Dictionary<string, IMessage> appliedItems = lastApplied == null ? null : Index(section, Kept(section, Items(adminField, lastApplied)));

                // The union covers entries on either side; ordinal ordering makes the change list
                // stable from one run to the next, whatever order Core returned its entries in.
                foreach (string key in adminItems.Keys.Union(coreItems.Keys).Order(StringComparer.Ordinal))
                {
                    adminItems.TryGetValue(key, out IMessage a);
                    coreItems.TryGetValue(key, out IMessage c);

                    IMessage applied = null;
                    // The null-conditional call leaves applied null when there is no snapshot, the
                    // same as an entry the snapshot doesn't hold.
                    appliedItems?.TryGetValue(key, out applied);

                    // Classify returns null when both sides hold the entry and no compared field
                    // differs, so identical entries add nothing.
                    ConfigurationChange change = Classify(comparer, section, key, a, c, applied, lastApplied != null);

                    if (change != null)
                    {
                        changes.Add(change);
                    }
                }
            }

            // The flag tells the caller whether Core-side changes could be told apart at all.
            return new ConfigurationDiffResult(changes, skipped, lastApplied != null);
        }

        /// <summary>
        ///     Which way a difference in one keyed entry has to be read, given what the three sides hold. An entry
        ///     only the admin holds is missing from Core, or was removed on Core when it had been applied. An entry
        ///     only Core holds was added, by Core when the last applied configuration doesn't hold it either. When
        ///     both hold it and they differ, the admin matching the last applied configuration means Core changed it.
        /// </summary>
        private static ConfigurationChange Classify(Comparer comparer, Section section, string key,
            IMessage admin, IMessage core, IMessage applied, bool haveSnapshot)
        {
            // The readable label comes from whichever side holds the entry, falling back to the
            // key when no name-like field is set.
            string item = Label(admin ?? core, key);

            if (admin != null && core == null)
            {
                // Admin-only: had it been applied, it existed on Core once and was removed there;
                // otherwise it was never pushed.
                return Describe(comparer, section, key, item,
                    haveSnapshot && applied != null ? ConfigurationChangeKind.RemovedOnCore : ConfigurationChangeKind.Missing,
                    comparer.Describe(admin, admin: true), false);
            }
            if (admin == null && core != null)
            {
                // Core-only: absent from the snapshot too means Core added it; present in the
                // snapshot means the admin has since removed it, so this reads as Added (the
                // panel's pending change).
                return Describe(comparer, section, key, item,
                    haveSnapshot && applied == null ? ConfigurationChangeKind.AddedByCore : ConfigurationChangeKind.Added,
                    comparer.Describe(core, admin: false), false);
            }

            // Only both-present entries reach here; the field list is always from the admin side
            // to the Core side.
            List<FieldChange> fields = comparer.Diff(admin, core, "");

            if (fields.Count == 0)
            {
                return null;
            }

            // Without a snapshot entry there is no baseline, so any difference is reported plainly
            // as Changed.
            if (haveSnapshot && applied != null)
            {
                // The admin still equals what was pushed, so the whole difference came from Core.
                bool lostToCore = comparer.Diff(admin, applied, "").Count == 0;

                if (lostToCore)
                {
                    return Describe(comparer, section, key, item, ConfigurationChangeKind.ChangedOnCore, fields, alsoOnCore: false);
                }

                // The admin changed it; alsoOnCore flags that Core has also moved away from what
                // was pushed, so both sides diverged.
                bool alsoOnCore = comparer.Diff(core, applied, "").Count != 0;

                return Describe(comparer, section, key, item, ConfigurationChangeKind.Changed, fields, alsoOnCore);
            }

            return Describe(comparer, section, key, item, ConfigurationChangeKind.Changed, fields, false);
        }

        private static ConfigurationChange Describe(Comparer comparer, Section section, string key, string item,
            ConfigurationChangeKind kind, List<FieldChange> fields, bool alsoOnCore) =>
            new($"{section.Field}:{key}", section.Field, section.Title, item, kind, fields, alsoOnCore);

        /// <summary>
        ///     Channel labels are kept only for labelled channels whose entity type isn't one of
        ///     UnlabelledEntityTypes; other sections are kept whole.
        /// </summary>
        private static IEnumerable<IMessage> Kept(Section section, IEnumerable<IMessage> items)
        {
            // Only the channel label section is filtered; everything else is compared as reported.
            if (section.Field is "audio_channels")
            {
                // An entry without an audio channel counts as EntityType.Unknown, which is kept
                // unless Unknown is ever added to UnlabelledEntityTypes.
                return items.Where(i => i is LabeledAudioChannel labelled &&
                    !UnlabelledEntityTypes.Contains(labelled.AudioChannel?.EntityType ?? EntityType.Unknown));
            }

            return items;
        }

        /// <summary>
        /// Every section field is a repeated message field, so the accessor's value is a list of
        /// messages.
        /// </summary>
        private static IEnumerable<IMessage> Items(FieldDescriptor field, IMessage message) =>
            ((IList)field.Accessor.GetValue(message)).Cast<IMessage>();

        private static Dictionary<string, IMessage> Index(Section section, IEnumerable<IMessage> items)
        {
            Dictionary<string, IMessage> result = new(StringComparer.Ordinal);

            foreach (IMessage item in items)
            {
                // Key parts are joined with "/", e.g. session 7 on channel 2 of an inbound channel
                // gives "INBOUND_CHANNEL/7/2" style keys; a missing path part becomes an empty
                // segment rather than failing.
                string key = string.Join("/", section.KeyFields.Select(path => Comparer.FormatScalarPath(item, path)));

                // Keys should be unique per section; if one repeats, the first entry wins rather than the diff throwing.
                result.TryAdd(key, item);
            }

            return result;
        }

        private static string Label(IMessage item, string key)
        {
            // Candidate name fields are tried in this order; the first non-empty string wins.
            foreach (string name in new[]
                     {
                         "stream_name", "panel_name", "party_line_name", "rule_name",
                         "recording_name", "display_name", "label", "file_location", "username"
                     })
            {
                FieldDescriptor field = item.Descriptor.FindFieldByName(name);

                // Non-string fields with one of these names are passed over.
                if (field?.FieldType is FieldType.String && field.Accessor.GetValue(item) is string text && text.Length > 0)
                {
                    return text;
                }
            }

            return key;
        }

        private sealed record Section(string Field, string Title, string[] KeyFields, string Requires = null);

        /// <summary>
        ///     Compares messages field by field, skipping runtime fields and fields the Core doesn't support.
        /// </summary>
        private sealed class Comparer
        {
            private readonly Func<string, bool> _supports;

            public Comparer(Func<string, bool> supports)
            {
                _supports = supports;
            }

            private bool Compared(FieldDescriptor field)
            {
                // The full name matches the format used by RuntimeFields and by the supports
                // callback, e.g. audio_worker.AudioChannel.activity.
                string name = $"{field.ContainingType.FullName}.{field.Name}";

                return !ConfigurationDiff.RuntimeFields.Contains(name) && _supports(name);
            }

            /// <summary>Every difference under the given message, in field order.</summary>
            public List<FieldChange> Diff(IMessage a, IMessage b, string prefix)
            {
                List<FieldChange> result = [];

                // Fields are walked on a's descriptor; a and b are always the same message type
                // here.
                foreach (FieldDescriptor field in a.Descriptor.Fields.InFieldNumberOrder())
                {
                    if (!Compared(field))
                    {
                        continue;
                    }

                    string path = prefix.Length == 0 ? field.Name : $"{prefix}.{field.Name}";

                    // When only one side has the nested message set, it falls through and is
                    // compared as a whole canonical string instead.
                    if (!field.IsRepeated && !field.IsMap && field.FieldType is FieldType.Message
                        && field.Accessor.GetValue(a) is IMessage nestedA
                        && field.Accessor.GetValue(b) is IMessage nestedB)
                    {
                        // A nested message set on both sides is compared inside, so a difference is reported on the
                        // field that changed rather than once on the parent.
                        result.AddRange(Diff(nestedA, nestedB, path));
                        continue;
                    }

                    string valueA = Value(a, field);
                    string valueB = Value(b, field);

                    // Both values are null when unset or default on both sides, so unset and
                    // default compare equal.
                    if (valueA != valueB)
                    {
                        result.Add(new FieldChange(path, valueA ?? "(not set)", valueB ?? "(not set)"));
                    }
                }

                return result;
            }

            /// <summary>One side only exists, so everything it holds is missing or added.</summary>
            public List<FieldChange> Describe(IMessage item, bool admin)
            {
                List<FieldChange> result = [];

                foreach (FieldDescriptor field in item.Descriptor.Fields.InFieldNumberOrder())
                {
                    if (Compared(field) && Value(item, field) is { } value)
                    {
                        // The field name has no prefix here, since the whole entry is new or gone.
                        result.Add(admin ? new FieldChange(field.Name, value, null) : new FieldChange(field.Name, null, value));
                    }
                }

                return result;
            }

            /// <summary>
            ///     The value of one field as text, or null when it's unset, at its default, or at the value Core takes
            ///     for it when unset.
            /// </summary>
            private string Value(IMessage message, FieldDescriptor field)
            {
                // Fields with presence that aren't set are unset even if their stored value would
                // be non-default.
                if (field.HasPresence && !field.Accessor.HasValue(message))
                {
                    return null;
                }

                object value = field.Accessor.GetValue(message);

                if (field.IsMap)
                {
                    IDictionary map = (IDictionary)value;

                    if (map.Count == 0)
                    {
                        return null;
                    }

                    // Map values are formatted with the entry's value field (number 2 in a map
                    // entry); entries are sorted so map order never shows as drift.
                    IEnumerable<string> entries = map.Keys.Cast<object>()
                        .Select(k => $"{Convert.ToString(k, CultureInfo.InvariantCulture)}: {Format(field.MessageType.FindFieldByNumber(2), map[k])}")
                        .Order(StringComparer.Ordinal);

                    return "{" + string.Join(", ", entries) + "}";
                }

                if (field.IsRepeated)
                {
                    List<object> items = ((IList)value).Cast<object>().ToList();

                    // An empty list, or a list of scalars that are all at their default, counts as unset.
                    if (items.Count == 0 || (field.FieldType is not FieldType.Message && items.All(v => IsDefault(field, v))))
                    {
                        return null;
                    }

                    List<string> rendered = items.Select(v => Format(field, v)).ToList();

                    // Repeated messages are compared as a set: sorting their canonical strings
                    // ignores order. Scalar lists keep their order.
                    if (field.FieldType is FieldType.Message)
                    {
                        rendered.Sort(StringComparer.Ordinal);
                    }

                    return "[" + string.Join("; ", rendered) + "]";
                }

                string text = Format(field, value);

                // A value equal to what Core assumes when unset reads as unset, so UDP set on one
                // side and nothing on the other isn't drift.
                if (CoreDefaults.TryGetValue($"{field.ContainingType.FullName}.{field.Name}", out string fallback) && text == fallback)
                {
                    return null;
                }

                // Presence-tracked fields that are set report even their default value, since
                // setting it is meaningful.
                return field.HasPresence || !IsDefault(field, value) ? text : null;
            }

            private string Format(FieldDescriptor field, object value)
            {
                return field.FieldType switch
                {
                    FieldType.Message => value is IMessage message ? Canonical(message) : "",
                    FieldType.Enum => field.EnumType.FindValueByNumber(Convert.ToInt32(value, CultureInfo.InvariantCulture))?.Name
                        ?? Convert.ToString(Convert.ToInt32(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture),
                    FieldType.Bytes => ((ByteString)value).ToBase64(),
                    FieldType.Float => ((float)value).ToString("R", CultureInfo.InvariantCulture),
                    FieldType.Double => ((double)value).ToString("R", CultureInfo.InvariantCulture),
                    FieldType.Bool => (bool)value ? "true" : "false",
                    _ => Convert.ToString(value, CultureInfo.InvariantCulture) ?? ""
                };
            }

            private string Canonical(IMessage message)
            {
                // The canonical form uses the same rules as Diff, so skipped, runtime and default
                // fields don't affect comparisons of nested or repeated messages.
                IEnumerable<string> parts = message.Descriptor.Fields.InFieldNumberOrder()
                    .Where(Compared)
                    .Select(f => (f.Name, Value(message, f)))
                    .Where(p => p.Item2 != null)
                    .Select(p => $"{p.Item1}: {p.Item2}");

                return "{" + string.Join(", ", parts) + "}";
            }

            private static bool IsDefault(FieldDescriptor field, object value)
            {
                return field.FieldType switch
                {
                    FieldType.Message => value == null,
                    FieldType.String => string.IsNullOrEmpty((string)value),
                    FieldType.Bytes => ((ByteString)value)?.IsEmpty ?? true,
                    FieldType.Bool => !(bool)value,
                    FieldType.Enum => Convert.ToInt32(value, CultureInfo.InvariantCulture) == 0,
                    FieldType.Float => (float)value == 0,
                    FieldType.Double => (double)value == 0,
                    _ => Convert.ToDecimal(value, CultureInfo.InvariantCulture) == 0
                };
            }

            /// <summary>
            ///     A scalar (or enum, by name) at a dot-separated path under a message, for pulling keys out of
            ///     entries - "" when anything along the way isn't there.
            /// </summary>
            public static string FormatScalarPath(IMessage message, string path)
            {
                IMessage current = message;
                string[] parts = path.Split('.');

                for (int i = 0; i < parts.Length; i++)
                {
                    // A null intermediate message, such as an unset audio_channel, ends the walk
                    // with "".
                    FieldDescriptor field = current?.Descriptor.FindFieldByName(parts[i]);

                    if (field == null || current == null)
                    {
                        return "";
                    }

                    object value = field.Accessor.GetValue(current);

                    // Intermediate parts must be messages; a non-message value becomes null and
                    // ends the next step with "".
                    if (i < parts.Length - 1)
                    {
                        current = value as IMessage;
                        continue;
                    }

                    // Enums are keyed by name, falling back to the number when the name is
                    // unknown.
                    return field.FieldType is FieldType.Enum
                        ? field.EnumType.FindValueByNumber(Convert.ToInt32(value, CultureInfo.InvariantCulture))?.Name
                            ?? Convert.ToString(value, CultureInfo.InvariantCulture) ?? ""
                        : Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
                }

                // Reached only for an empty path.
                return "";
            }
        }
    }
}
