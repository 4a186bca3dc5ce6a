using System.Collections;
using Google.Protobuf;
using Google.Protobuf.Reflection;

using ValbeLia.Protos;

namespace ValbeLia.Drift;


/// <summary>
/// Compares an administrator-provided configuration snapshot with the one
/// reported by the connected core.
/// </summary>
public static partial class ConfigurationDiff
{
	/// <summary>
	/// The configuration sections that can be restored to a core.
	/// </summary>
	private static readonly Section[] Sections =
	[
		new("inbound_streams", "Inbound streams", ["session_id"]),
		new("outbound_streams", "Outbound streams", ["session_id"]),
		new("input_devices", "Audio inputs", ["session_id"]),
		new("output_devices", "Audio outputs", ["device_id"]),
		new("remote_to_output_channel_associations", "Output routing", ["device_id", "output_device_channels_index", "audio_channel.entity_type", "audio_channel.session_id", "audio_channel.channel_index"]),
		new("outbound_channel_associations", "Outbound routing", ["source_channel.entity_type", "source_channel.session_id", "source_channel.channel_index", "destination_channel.entity_type", "destination_channel.session_id", "destination_channel.channel_index"]),
		new("audio_files", "Audio files", ["session_id"]),
		new("tone_channels", "Tone channels", ["session_id"]),
		new("audio_recordings", "Recordings", ["recording_id"]),
		new("add_inbound_channels_to_audio_recordings", "Recording sources", ["recording_id"]),
		new("transcribers", "Transcribers", ["session_id"], "audio_worker.SpeechToTextService"),
		new("audio_channels", "Channel labels", ["audio_channel.entity_type", "audio_channel.session_id", "audio_channel.channel_index"], "audio_worker.ChannelService"),
		new("panels", "Panels", ["panel_id"]),
		new("party_lines", "Party lines", ["party_line_id"]),
		new("sip_accounts", "SIP accounts", ["session_id"]),
		new("stream_routing_incoming_streams", "Routing in", ["stream_id"]),
		new("stream_routing_outgoing_streams", "Routing out", ["stream_id"]),
		new("stream_routing_mappings", "Routing mappings", ["incoming_stream_id", "incoming_channel_index", "outgoing_stream_id", "outgoing_channel_index"]),
		new("packet_forwarding_streams", "Packet forwarding", ["session_id"]),
		new("duplex_streams", "Duplex streams", ["session_id"], "audio_worker.DuplexStreamService"),
		new("video_inbound_streams", "Video inbound streams", ["session_id"], "audio_worker.VideoStreamService"),
		new("video_outbound_streams", "Video outbound streams", ["session_id"], "audio_worker.VideoStreamService"),
		new("video_files", "Video files", ["session_id"], "audio_worker.VideoFileService"),
		new("video_recordings", "Video recordings", ["session_id"], "audio_worker.VideoRecordingService"),
		new("webcams", "Webcams", ["session_id"], "audio_worker.VideoDeviceService"),
		new("automation_rules", "Automation rules", ["rule_id"]),
		new("http_auth_profiles", "HTTP auth profiles", ["profile_id"]),
		new("panel_users", "Panel users", ["user_uuid"]),
		new("panel_roles", "Panel roles", ["role_id"]),
		new("panel_audio_profile", "Panel audio defaults", [], OnlyWhenAdminSets: true),
		new("panel_video_profile", "Panel video defaults", [], OnlyWhenAdminSets: true)
	];


	/// <summary>
	/// Fields that are reported live by the core. A difference between the
	/// two snapshots does not mean that the user changed their config, and
	/// writing those fields back would have no useful effect. Only the
	/// things a user can actually change belong in a snapshot.
	/// </summary>
	public static readonly IReadOnlySet<string> RuntimeFields = new HashSet<string>(StringComparer.Ordinal)
	{
		"audio_worker.AudioChannel.current_volume",
		"audio_worker.AudioChannel.activity",
		"audio_worker.RemoteChannelToOutputDeviceAudio.activators",
		"audio_worker.KeyConfiguration.activation_state",
		"audio_worker.AutomationRule.created_timestamp",
		"audio_worker.AutomationRule.last_triggered_timestamp",
		"audio_worker.AutomationRule.trigger_count",
		"audio_worker.PacketForwardingStream.is_dead",
		"audio_worker.PacketForwardingStream.video_status",
		"audio_worker.VideoInboundStream.live_status",
		"audio_worker.VideoOutboundStream.live_status",
		"audio_worker.VideoFile.live_status",
		"audio_worker.VideoRecording.live_status",
		"audio_worker.Webcam.live_status",
		"audio_worker.PacketForwardingStream.jitter_milliseconds",
		"audio_worker.InboundAudioStream.audio_channels",
		"audio_worker.AddInboundChannelsToAudioRecordingRequest.user_data",
		"audio_worker.InboundAudioStream.channel_labels",
		"audio_worker.PartyLine.listeners",
		"audio_worker.PartyLine.talkers",
		"audio_worker.InputDeviceAudioStream.device_status",
		"audio_worker.InputDeviceAudioStream.resolved_device_name",
		"audio_worker.InputDeviceAudioStream.resolved_device_uid",
		"audio_worker.InputDeviceAudioStream.status_detail",
		"audio_worker.OutputDeviceAudio.device_status",
		"audio_worker.OutputDeviceAudio.resolved_device_name",
		"audio_worker.OutputDeviceAudio.resolved_device_uid",
		"audio_worker.OutputDeviceAudio.status_detail",
		// Panel accounts. The hash, the change-detection timestamp and the
		// last-login time all change when people use the account, and the
		// reset token is transient. A difference in them says nothing about
		// the configuration.
		"audio_worker.WebUser.password_hash",
		"audio_worker.WebUser.password_changed_at_ms",
		"audio_worker.WebUser.password_is_reset",
		"audio_worker.WebUser.reset_token",
		"audio_worker.WebUser.created_at",
		"audio_worker.WebUser.auth_generation",
		"audio_worker.WebUser.last_login",

		// Stream secrets. The core reports the passphrase, the key and the
		// pairing code blanked, with a flag saying one is set, while a
		// snapshot holds the real values. Comparing the blanked values would
		// call every stream that uses one a difference, and applying one back
		// would overwrite the real value with an empty one.
		"audio_worker.SrtSettings.passphrase",
		"audio_worker.SrtSettings.passphrase_set",
		"audio_worker.StreamSecurity.key",
		"audio_worker.StreamSecurity.passphrase",
		"audio_worker.StreamSecurity.key_set",
		"audio_worker.StreamSecurity.pairing_code"
	};


	/// <summary>
	/// Fields whose proto default means something other than what an
	/// administrator needs to send.
	/// </summary>
	public static readonly IReadOnlyDictionary<string, string> CoreDefaults = new Dictionary<string, string>(StringComparer.Ordinal)
	{
		// The core reports an absent transport as UDP whether the user chose
		// it or relied on the default, so UDP counts as not set.
		["audio_worker.RemoteAddress.transport_protocol"] = "TRANSPORT_PROTOCOL_UDP"
	};


	/// <summary>
	/// Entity types the core reports a label for without the user ever
	/// choosing one.
	/// </summary>
	/// <remarks>
	/// A user never puts a label on the core's own outbound channel or on an
	/// output device, so the names the core reports for those are defaults
	/// rather than a choice, and their channel labels are left out of the
	/// comparison.
	/// </remarks>
	private static readonly IReadOnlySet<EntityType> UnlabelledEntityTypes = new HashSet<EntityType>
	{
		EntityType.OutboundChannel,
		EntityType.OutputDevice
	};


	/// <summary>
	/// Compares the two snapshots. Either may leave a section unset, which
	/// means that section was not included by the system that produced it.
	/// </summary>
	/// <param name="admin">What the administrator has been told to keep.</param>
	/// <param name="core">What the core reports now.</param>
	/// <param name="lastApplied">
	/// What was applied the last time this core was checked, or null if there
	/// was no earlier check.
	/// </param>
	public static ConfigurationDiffResult Compare(FullConfigurationRequest admin, GetFullConfigurationResponse core, FullConfigurationRequest? lastApplied, Func<string, bool> supports) {
		Comparer Comparer = new(supports);
		List<ConfigurationChange> Changes = [];
		List<string> Unknown = [];

		foreach (Section Section in Sections) {
			FieldDescriptor? AdminField = FullConfigurationRequest.Descriptor.FindFieldByName(Section.Field);
			FieldDescriptor? CoreField = GetFullConfigurationResponse.Descriptor.FindFieldByName(Section.Field);
			if (AdminField == null || CoreField == null) {
				Unknown.Add(Section.Title);
				continue;
			}

			if (!supports(FullConfigurationRequest.Descriptor.FullName + "." + Section.Field) || !supports(GetFullConfigurationResponse.Descriptor.FullName + "." + Section.Field)) {
				Unknown.Add(Section.Title);
				continue;
			}

			if (Section.Requires != null && !supports(Section.Requires)) {
				Unknown.Add(Section.Title);
				continue;
			}

			// Most sections live in a repeated field, but the two profile
			// sections are a single nested message on each side.
			Dictionary<string, IMessage> AdminItems = Index(Section, Kept(Section, Items(AdminField, admin)));
			if (Section.OnlyWhenAdminSets && AdminItems.Count == 0) {
				// Setting the profile is what applies it, and not setting it
				// means not managing it. The core reports the profile as it now
				// stands, and that is the core's own defaults rather than
				// anything the user has chosen, so it cannot be read as a
				// change to apply.
				continue;
			}

			Dictionary<string, IMessage> CoreItems = Index(Section, Kept(Section, Items(CoreField, core)));
			Dictionary<string, IMessage>? AppliedItems = lastApplied == null ? null : Index(Section, Kept(Section, Items(AdminField, lastApplied)));

			foreach (string Key in AdminItems.Keys.Union(CoreItems.Keys).Order(StringComparer.Ordinal)) {
				_ = AdminItems.TryGetValue(Key, out IMessage? AdminItem);
				_ = CoreItems.TryGetValue(Key, out IMessage? CoreItem);

				IMessage? AppliedItem = null;
				_ = AppliedItems?.TryGetValue(Key, out AppliedItem);

				ConfigurationChange? Change = Classify(Comparer, Section, Key, AdminItem, CoreItem, AppliedItem, lastApplied != null);
				if (Change != null) {
					Changes.Add(Change);
				}
			}
		}

		return new ConfigurationDiffResult(Changes, Unknown, lastApplied != null);
	}


	private static ConfigurationChange? Classify(Comparer comparer, Section section, string key, IMessage? admin, IMessage? core, IMessage? applied, bool haveSnapshot) {
		string Item = Label(admin ?? core!, key);

		if (admin != null && core == null) {
			// With a previous snapshot to compare against, knowing whether this
			// was applied before tells a genuine removal apart from an item
			// that the core has never held.
			return new ConfigurationChange($"{section.Field}:{key}", section.Field, section.Title, Item, haveSnapshot && applied != null ? ConfigurationChangeKind.RemovedOnCore : ConfigurationChangeKind.Added, comparer.Describe(admin, true));
		}

		if (admin == null && core != null) {
			return new ConfigurationChange($"{section.Field}:{key}", section.Field, section.Title, Item, haveSnapshot && applied != null ? ConfigurationChangeKind.Removed : ConfigurationChangeKind.AddedOnCore, comparer.Describe(core, false));
		}

		List<FieldChange> Fields = comparer.Diff(admin!, core!, "");
		if (Fields.Count == 0) {
			return null;
		}

		if (haveSnapshot && applied != null) {
			bool MatchesApplied = comparer.Diff(admin!, applied, "").Count == 0;
			if (MatchesApplied) {
				// The snapshot and the last applied config agree, so the user
				// has not changed this since the snapshot was taken. The core
				// has drifted on its own.
				return new ConfigurationChange($"{section.Field}:{key}", section.Field, section.Title, Item, ConfigurationChangeKind.ChangedOnCore, Fields);
			}

			bool CoreChanged = comparer.Diff(core!, applied, "").Count != 0;
			return new ConfigurationChange($"{section.Field}:{key}", section.Field, section.Title, Item, ConfigurationChangeKind.Changed, Fields, CoreChanged);
		}

		return new ConfigurationChange($"{section.Field}:{key}", section.Field, section.Title, Item, ConfigurationChangeKind.Changed, Fields);
	}


	/// <summary>
	/// Drops the items the core reports but this tool does not send.
	/// </summary>
	private static IEnumerable<IMessage> Kept(Section section, IEnumerable<IMessage> items)
	{
		return section.Field == "audio_channels"
			? items.Where(i => i is LabeledAudioChannel Label && !UnlabelledEntityTypes.Contains(Label.AudioChannel?.EntityType ?? EntityType.Unknown))
			: items;
	}


	/// <summary>
	/// The items of a section, whether it is a repeated field or a single
	/// message. An unset singular message has nothing in it.
	/// </summary>
	private static IEnumerable<IMessage> Items(FieldDescriptor field, IMessage message)
	{
		if (field.IsRepeated) {
			return ((IList)field.Accessor.GetValue(message)!).Cast<IMessage>();
		}

		return field.Accessor.GetValue(message) is IMessage Single ? [Single] : [];
	}


	/// <summary>
	/// Indexes the items of a section by their key fields.
	/// </summary>
	/// <remarks>
	/// A redundant leg of an inbound stream carries the same key as the
	/// stream it backs up, so indexing it by key alone would keep one and
	/// drop the other. Redundant legs are numbered under the shared key
	/// instead.
	/// </remarks>
	private static Dictionary<string, IMessage> Index(Section section, IEnumerable<IMessage> items)
	{
		Dictionary<string, IMessage> Index = new(StringComparer.Ordinal);
		Dictionary<string, int> Seen = new(StringComparer.Ordinal);

		foreach (IMessage Item in items) {
			string Key = string.Join("/", section.KeyFields.Select(path => Comparer.FormatScalarPath(Item, path)));

			if (Item is InboundAudioStream Stream && Stream.RedundantLeg) {
				_ = Seen.TryGetValue(Key, out int Count);
				Seen[Key] = Count + 1;
				Key = $"{Key}/leg {(char)('B' + Count)}";
			}

			_ = Index.TryAdd(Key, Item);
		}
		return Index;
	}




	/// <summary>
	/// The most human-readable identifier an item carries, with the key as a
	/// fallback for sections that have none.
	/// </summary>
	private static string Label(IMessage Item, string key)
	{
		string[] Candidates = ["stream_name", "panel_name", "party_line_name", "rule_name", "recording_name", "display_name", "label", "file_location", "username", "user_id", "name", ];
		foreach (string Name in Candidates) {
			FieldDescriptor? Field = Item.Descriptor.FindFieldByName(Name);
			if (Field?.FieldType == FieldType.String && Field.Accessor.GetValue(Item) is string S && S.Length > 0) {
				return S;
			}
		}
		return key;
	}


	/// <summary>
	/// One section of the configuration, and the fields that identify an item
	/// within it.
	/// </summary>
	/// <remarks>
	/// The keys are what let the administrator snapshot and the core's copy
	/// line items up.
	/// </remarks>
	private sealed record Section(string Field, string Title, string[] KeyFields, string? Requires = null, bool OnlyWhenAdminSets = false);
}
