/*
 * Defines three protocol buffer message types. RecordingRun and PlayerRun each describe one media
 * session's state, and CoreRuntime bundles a revision counter with repeated lists of events,
 * recordings, players and party-line members. Each class reads and writes the binary wire format
 * through Google.Protobuf's buffer interfaces: the public WriteTo and MergeFrom(CodedInputStream)
 * hand off to InternalWriteTo and InternalMergeFrom, and CalculateSize predicts the exact byte
 * count those writes produce. A scalar field holding its default value is left out of the wire,
 * the hash and message merges, so a zero or false cannot be told apart from an unset field. Tags
 * that are not recognised while parsing are kept and written back out after the known fields.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace ValbeLia.Protos;

/// <summary>
/// Holds a recording session's id, a video flag and a run state, all varint-encoded as field
/// numbers 1 to 3.
/// </summary>
[DebuggerDisplay("{ToString(),nq}")]
public sealed class RecordingRun : IMessage<RecordingRun>, IMessage, IEquatable<RecordingRun>, IDeepCloneable<RecordingRun>, IBufferMessage {
    /// <summary>
    /// Shared parser whose factory builds an empty RecordingRun, which parsing then fills through
    /// InternalMergeFrom.
    /// </summary>
    private static readonly MessageParser<RecordingRun> _parser = new MessageParser<RecordingRun>(() => new RecordingRun());
    /// <summary>
    /// Wire data for field numbers this class does not know. It stays null until such a field is
    /// read or merged in, and it is written after the known fields so it survives a parse-and-write
    /// round trip.
    /// </summary>
    private UnknownFieldSet? _unknownFields;

    /// <summary>
    /// Each wire tag below is the field number shifted left three bits plus a wire type. For
    /// example, field 1 as a varint gives (1 &lt;&lt; 3) | 0 = 8, and field 3 gives 24.
    /// </summary>
    public const int SessionIdFieldNumber = 1;
    private long sessionId_;
    public const int VideoFieldNumber = 2;
    private bool video_;
    public const int StateFieldNumber = 3;
    private MediaRunState state_;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public static MessageParser<RecordingRun> Parser => _parser;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public static MessageDescriptor Descriptor => MeshStateReflection.Descriptor.MessageTypes[4];

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    MessageDescriptor IMessage.Descriptor => Descriptor;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public RecordingRun() {
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public RecordingRun(RecordingRun other) : this() {
        sessionId_ = other.sessionId_;
        video_ = other.video_;
        state_ = other.state_;
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public RecordingRun Clone() => new RecordingRun(this);

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public long SessionId {
        get => sessionId_;
        set => sessionId_ = value;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool Video {
        get => video_;
        set => video_ = value;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public MediaRunState State {
        get => state_;
        set => state_ = value;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override bool Equals(object? other) => Equals(other as RecordingRun);

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool Equals(RecordingRun? other) {
        if (other is null) return false;
        if (ReferenceEquals(other, this)) return true;
        if (SessionId != other.SessionId) return false;
        if (Video != other.Video) return false;
        if (State != other.State) return false;
        return Equals(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override int GetHashCode() {
        // Starts at 1 and XORs in only fields that are not at their default, so an all-default
        // message with no unknown fields hashes to exactly 1.
        int hash = 1;
        if (SessionId != 0L) hash ^= SessionId.GetHashCode();
        if (Video) hash ^= Video.GetHashCode();
        if (State != default(MediaRunState)) hash ^= State.GetHashCode();
        if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
        return hash;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override string ToString() => JsonFormatter.ToDiagnosticString(this);

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void WriteTo(CodedOutputStream output) {
        output.WriteRawMessage(this);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    void IBufferMessage.InternalWriteTo(ref WriteContext output) {
        if (SessionId != 0L) {
            output.WriteRawTag(8);
            // An int64 is written as a plain varint: SessionId 300 takes 2 bytes, but any negative
            // value takes the full 10.
            output.WriteInt64(SessionId);
        }
        if (Video) {
            output.WriteRawTag(16);
            output.WriteBool(Video);
        }
        if (State != default(MediaRunState)) {
            output.WriteRawTag(24);
            // The enum goes out as its int value, so a negative member value would also cost 10
            // bytes.
            output.WriteEnum((int)State);
        }
        if (_unknownFields != null) {
            _unknownFields.WriteTo(ref output);
        }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public int CalculateSize() {
        // Must mirror InternalWriteTo exactly. Each present field costs one tag byte (every tag
        // here is below 128) plus its payload, and a bool payload is always one byte, hence 1 + 1.
        // For SessionId = 300, Video = true and a default State, the total is (1 + 2) + (1 + 1) =
        // 5.
        int size = 0;
        if (SessionId != 0L) size += 1 + CodedOutputStream.ComputeInt64Size(SessionId);
        if (Video) size += 1 + 1;
        if (State != default(MediaRunState)) size += 1 + CodedOutputStream.ComputeEnumSize((int)State);
        if (_unknownFields != null) size += _unknownFields.CalculateSize();
        return size;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void MergeFrom(RecordingRun other) {
        // A null source leaves this message unchanged.
        if (other is null) return;
        // Only non-default source values overwrite. A merge therefore cannot reset a field to 0,
        // false or the default state; that needs a direct property assignment.
        if (other.SessionId != 0L) SessionId = other.SessionId;
        if (other.Video) Video = other.Video;
        if (other.State != default(MediaRunState)) State = other.State;
        _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void MergeFrom(CodedInputStream input) {
        input.ReadRawMessage(this);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    void IBufferMessage.InternalMergeFrom(ref ParseContext input) {
        uint tag;
        // Reads tags until ReadTag returns 0, which marks the end of the input or of the current
        // length limit.
        while ((tag = input.ReadTag()) != 0) {
            // Wire type 4 is an end-group marker. Returning here hands control back to the
            // enclosing group's parser instead of treating the marker as a field.
            if ((tag & 7) == 4) return;
            switch (tag) {
                case 8:
                    SessionId = input.ReadInt64();
                    break;
                case 16:
                    Video = input.ReadBool();
                    break;
                case 24:
                    // The int is cast without a range check, so a number with no named
                    // MediaRunState member is kept as that raw value rather than rejected.
                    State = (MediaRunState)input.ReadEnum();
                    break;
                default:
                    // Any other tag, including a known field number arriving with a different wire
                    // type, is stored as unknown data instead of failing the parse.
                    _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
            }
        }
    }
}

/// <summary>
/// Describes a playback session as fields 1 to 7: an id, a video flag, a run state, a position and
/// a duration in milliseconds, a timestamp named for Unix milliseconds, and a repeat flag.
/// </summary>
[DebuggerDisplay("{ToString(),nq}")]
public sealed class PlayerRun : IMessage<PlayerRun>, IMessage, IEquatable<PlayerRun>, IDeepCloneable<PlayerRun>, IBufferMessage {
    private static readonly MessageParser<PlayerRun> _parser = new MessageParser<PlayerRun>(() => new PlayerRun());
    private UnknownFieldSet? _unknownFields;

    public const int SessionIdFieldNumber = 1;
    /// <summary>
    /// This SessionId is uint32, while RecordingRun's is int64. The two encode and size
    /// differently, and putting a RecordingRun id here needs an explicit cast.
    /// </summary>
    private uint sessionId_;
    public const int VideoFieldNumber = 2;
    private bool video_;
    public const int StateFieldNumber = 3;
    private MediaRunState state_;
    public const int PositionMsFieldNumber = 4;
    /// <summary>
    /// The three millisecond fields are int64 varints, so a negative value costs 10 bytes on the
    /// wire.
    /// </summary>
    private long positionMs_;
    public const int AtUnixMsFieldNumber = 5;
    private long atUnixMs_;
    public const int DurationMsFieldNumber = 6;
    private long durationMs_;
    public const int RepeatFieldNumber = 7;
    private bool repeat_;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public static MessageParser<PlayerRun> Parser => _parser;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public static MessageDescriptor Descriptor => MeshStateReflection.Descriptor.MessageTypes[5];

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    MessageDescriptor IMessage.Descriptor => Descriptor;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public PlayerRun() {
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public PlayerRun(PlayerRun other) : this() {
        sessionId_ = other.sessionId_;
        video_ = other.video_;
        state_ = other.state_;
        positionMs_ = other.positionMs_;
        atUnixMs_ = other.atUnixMs_;
        durationMs_ = other.durationMs_;
        repeat_ = other.repeat_;
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public PlayerRun Clone() => new PlayerRun(this);

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public uint SessionId {
        get => sessionId_;
        set => sessionId_ = value;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool Video {
        get => video_;
        set => video_ = value;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public MediaRunState State {
        get => state_;
        set => state_ = value;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public long PositionMs {
        get => positionMs_;
        set => positionMs_ = value;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public long AtUnixMs {
        get => atUnixMs_;
        set => atUnixMs_ = value;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public long DurationMs {
        get => durationMs_;
        set => durationMs_ = value;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool Repeat {
        get => repeat_;
        set => repeat_ = value;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override bool Equals(object? other) => Equals(other as PlayerRun);

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool Equals(PlayerRun? other) {
        if (other is null) return false;
        if (ReferenceEquals(other, this)) return true;
        if (SessionId != other.SessionId) return false;
        if (Video != other.Video) return false;
        if (State != other.State) return false;
        if (PositionMs != other.PositionMs) return false;
        if (AtUnixMs != other.AtUnixMs) return false;
        if (DurationMs != other.DurationMs) return false;
        if (Repeat != other.Repeat) return false;
        return Equals(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override int GetHashCode() {
        int hash = 1;
        // Same XOR scheme as RecordingRun: only non-default fields change the starting value of 1.
        if (SessionId != 0u) hash ^= SessionId.GetHashCode();
        if (Video) hash ^= Video.GetHashCode();
        if (State != default(MediaRunState)) hash ^= State.GetHashCode();
        if (PositionMs != 0L) hash ^= PositionMs.GetHashCode();
        if (AtUnixMs != 0L) hash ^= AtUnixMs.GetHashCode();
        if (DurationMs != 0L) hash ^= DurationMs.GetHashCode();
        if (Repeat) hash ^= Repeat.GetHashCode();
        if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
        return hash;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override string ToString() => JsonFormatter.ToDiagnosticString(this);

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void WriteTo(CodedOutputStream output) {
        output.WriteRawMessage(this);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    void IBufferMessage.InternalWriteTo(ref WriteContext output) {
        if (SessionId != 0u) {
            output.WriteRawTag(8);
            // A uint32 varint never exceeds 5 bytes, and it is never sign-extended the way int64
            // values are.
            output.WriteUInt32(SessionId);
        }
        if (Video) {
            output.WriteRawTag(16);
            output.WriteBool(Video);
        }
        if (State != default(MediaRunState)) {
            output.WriteRawTag(24);
            output.WriteEnum((int)State);
        }
        if (PositionMs != 0L) {
            output.WriteRawTag(32);
            output.WriteInt64(PositionMs);
        }
        if (AtUnixMs != 0L) {
            output.WriteRawTag(40);
            output.WriteInt64(AtUnixMs);
        }
        if (DurationMs != 0L) {
            output.WriteRawTag(48);
            output.WriteInt64(DurationMs);
        }
        if (Repeat) {
            output.WriteRawTag(56);
            output.WriteBool(Repeat);
        }
        if (_unknownFields != null) {
            _unknownFields.WriteTo(ref output);
        }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public int CalculateSize() {
        // Sizes add up per field, as in RecordingRun. For PositionMs = 1000 (2-byte varint) and
        // DurationMs = 200000 (3-byte varint) with everything else at default, the total is (1 +
        // 2) + (1 + 3) = 7.
        int size = 0;
        if (SessionId != 0u) size += 1 + CodedOutputStream.ComputeUInt32Size(SessionId);
        if (Video) size += 1 + 1;
        if (State != default(MediaRunState)) size += 1 + CodedOutputStream.ComputeEnumSize((int)State);
        if (PositionMs != 0L) size += 1 + CodedOutputStream.ComputeInt64Size(PositionMs);
        if (AtUnixMs != 0L) size += 1 + CodedOutputStream.ComputeInt64Size(AtUnixMs);
        if (DurationMs != 0L) size += 1 + CodedOutputStream.ComputeInt64Size(DurationMs);
        if (Repeat) size += 1 + 1;
        if (_unknownFields != null) size += _unknownFields.CalculateSize();
        return size;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void MergeFrom(PlayerRun other) {
        if (other is null) return;
        // Each non-default source field overwrites independently. A source holding only PositionMs
        // changes only PositionMs and keeps the rest of this message.
        if (other.SessionId != 0u) SessionId = other.SessionId;
        if (other.Video) Video = other.Video;
        if (other.State != default(MediaRunState)) State = other.State;
        if (other.PositionMs != 0L) PositionMs = other.PositionMs;
        if (other.AtUnixMs != 0L) AtUnixMs = other.AtUnixMs;
        if (other.DurationMs != 0L) DurationMs = other.DurationMs;
        if (other.Repeat) Repeat = other.Repeat;
        _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void MergeFrom(CodedInputStream input) {
        input.ReadRawMessage(this);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    void IBufferMessage.InternalMergeFrom(ref ParseContext input) {
        uint tag;
        while ((tag = input.ReadTag()) != 0) {
            // Same end-group exit as in RecordingRun.
            if ((tag & 7) == 4) return;
            switch (tag) {
                case 8:
                    // A value too large for 32 bits is handled by ReadUInt32 according to the
                    // library's varint rules; only tag 8 reaches this read.
                    SessionId = input.ReadUInt32();
                    break;
                case 16:
                    Video = input.ReadBool();
                    break;
                case 24:
                    State = (MediaRunState)input.ReadEnum();
                    break;
                case 32:
                    PositionMs = input.ReadInt64();
                    break;
                case 40:
                    AtUnixMs = input.ReadInt64();
                    break;
                case 48:
                    DurationMs = input.ReadInt64();
                    break;
                case 56:
                    Repeat = input.ReadBool();
                    break;
                default:
                    // Unrecognised tags are kept so that re-serialising does not drop them.
                    _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
            }
        }
    }
}

/// <summary>
/// Snapshot holding a revision number plus four repeated message lists. Unlike the scalars, the
/// lists are hashed and merged even when empty.
/// </summary>
[DebuggerDisplay("{ToString(),nq}")]
public sealed class CoreRuntime : IMessage<CoreRuntime>, IMessage, IEquatable<CoreRuntime>, IDeepCloneable<CoreRuntime>, IBufferMessage {
    private static readonly MessageParser<CoreRuntime> _parser = new MessageParser<CoreRuntime>(() => new CoreRuntime());
    /// <summary>
    /// Each codec ties a list to its tag: the field number shifted left 3, plus wire type 2 for
    /// length-delimited messages. That gives (2 &lt;&lt; 3) | 2 = 18 for events, and 26, 34 and 42
    /// for fields 3 to 5.
    /// </summary>
    private static readonly FieldCodec<ReplicatedEvent> _repeated_events_codec = FieldCodec.ForMessage(18, ReplicatedEvent.Parser);
    private static readonly FieldCodec<RecordingRun> _repeated_recordings_codec = FieldCodec.ForMessage(26, RecordingRun.Parser);
    private static readonly FieldCodec<PlayerRun> _repeated_players_codec = FieldCodec.ForMessage(34, PlayerRun.Parser);
    private static readonly FieldCodec<RuntimePartyLineMember> _repeated_partyLineMembers_codec = FieldCodec.ForMessage(42, RuntimePartyLineMember.Parser);
    private UnknownFieldSet? _unknownFields;

    public const int RevisionFieldNumber = 1;
    private ulong revision_;
    public const int EventsFieldNumber = 2;
    /// <summary>
    /// The lists are created once and exposed only through getters, so callers can change their
    /// contents but not swap the collection. The copy constructor is the only place that assigns a
    /// different list.
    /// </summary>
    private readonly RepeatedField<ReplicatedEvent> events_ = new RepeatedField<ReplicatedEvent>();
    public const int RecordingsFieldNumber = 3;
    private readonly RepeatedField<RecordingRun> recordings_ = new RepeatedField<RecordingRun>();
    public const int PlayersFieldNumber = 4;
    private readonly RepeatedField<PlayerRun> players_ = new RepeatedField<PlayerRun>();
    public const int PartyLineMembersFieldNumber = 5;
    private readonly RepeatedField<RuntimePartyLineMember> partyLineMembers_ = new RepeatedField<RuntimePartyLineMember>();

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public static MessageParser<CoreRuntime> Parser => _parser;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public static MessageDescriptor Descriptor => MeshStateReflection.Descriptor.MessageTypes[6];

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    MessageDescriptor IMessage.Descriptor => Descriptor;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public CoreRuntime() {
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public CoreRuntime(CoreRuntime other) : this() {
        revision_ = other.revision_;
        events_ = other.events_.Clone();
        recordings_ = other.recordings_.Clone();
        players_ = other.players_.Clone();
        partyLineMembers_ = other.partyLineMembers_.Clone();
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public CoreRuntime Clone() => new CoreRuntime(this);

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public ulong Revision {
        get => revision_;
        set => revision_ = value;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public RepeatedField<ReplicatedEvent> Events => events_;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public RepeatedField<RecordingRun> Recordings => recordings_;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public RepeatedField<PlayerRun> Players => players_;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public RepeatedField<RuntimePartyLineMember> PartyLineMembers => partyLineMembers_;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override bool Equals(object? other) => Equals(other as CoreRuntime);

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool Equals(CoreRuntime? other) {
        if (other is null) return false;
        if (ReferenceEquals(other, this)) return true;
        if (Revision != other.Revision) return false;
        // RepeatedField equality compares counts and then elements in order, so the same items in
        // a different order make the messages unequal.
        if (!events_.Equals(other.events_)) return false;
        if (!recordings_.Equals(other.recordings_)) return false;
        if (!players_.Equals(other.players_)) return false;
        if (!partyLineMembers_.Equals(other.partyLineMembers_)) return false;
        return Equals(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override int GetHashCode() {
        int hash = 1;
        if (Revision != 0ul) hash ^= Revision.GetHashCode();
        // The lists are XORed in unconditionally, whereas Revision is included only when it is
        // nonzero.
        hash ^= events_.GetHashCode();
        hash ^= recordings_.GetHashCode();
        hash ^= players_.GetHashCode();
        hash ^= partyLineMembers_.GetHashCode();
        if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
        return hash;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override string ToString() => JsonFormatter.ToDiagnosticString(this);

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void WriteTo(CodedOutputStream output) {
        output.WriteRawMessage(this);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    void IBufferMessage.InternalWriteTo(ref WriteContext output) {
        // Revision is a uint64 varint, between 1 and 10 bytes depending on magnitude.
        if (Revision != 0ul) {
            output.WriteRawTag(8);
            output.WriteUInt64(Revision);
        }
        // Each element is written as its tag, a length prefix and the element's bytes, in list
        // order. An empty list writes nothing.
        events_.WriteTo(ref output, _repeated_events_codec);
        recordings_.WriteTo(ref output, _repeated_recordings_codec);
        players_.WriteTo(ref output, _repeated_players_codec);
        partyLineMembers_.WriteTo(ref output, _repeated_partyLineMembers_codec);
        if (_unknownFields != null) {
            _unknownFields.WriteTo(ref output);
        }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public int CalculateSize() {
        int size = 0;
        if (Revision != 0ul) size += 1 + CodedOutputStream.ComputeUInt64Size(Revision);
        // A list's size includes, for every element, the tag byte, the length prefix and the
        // element body, matching what WriteTo emits.
        size += events_.CalculateSize(_repeated_events_codec);
        size += recordings_.CalculateSize(_repeated_recordings_codec);
        size += players_.CalculateSize(_repeated_players_codec);
        size += partyLineMembers_.CalculateSize(_repeated_partyLineMembers_codec);
        if (_unknownFields != null) size += _unknownFields.CalculateSize();
        return size;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void MergeFrom(CoreRuntime other) {
        if (other is null) return;
        // Revision is overwritten only by a nonzero source value, so merging cannot roll it back
        // to 0.
        if (other.Revision != 0ul) Revision = other.Revision;
        // Lists are appended to, not replaced. Merging the same source twice leaves each of its
        // entries in the list twice.
        events_.Add(other.events_);
        recordings_.Add(other.recordings_);
        players_.Add(other.players_);
        partyLineMembers_.Add(other.partyLineMembers_);
        _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void MergeFrom(CodedInputStream input) {
        input.ReadRawMessage(this);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    void IBufferMessage.InternalMergeFrom(ref ParseContext input) {
        uint tag;
        while ((tag = input.ReadTag()) != 0) {
            if ((tag & 7) == 4) return;
            switch (tag) {
                case 8:
                    Revision = input.ReadUInt64();
                    break;
                case 18:
                    // Each occurrence of tag 18 adds one parsed ReplicatedEvent. Entries scattered
                    // through the input accumulate in arrival order.
                    events_.AddEntriesFrom(ref input, _repeated_events_codec);
                    break;
                case 26:
                    recordings_.AddEntriesFrom(ref input, _repeated_recordings_codec);
                    break;
                case 34:
                    players_.AddEntriesFrom(ref input, _repeated_players_codec);
                    break;
                case 42:
                    partyLineMembers_.AddEntriesFrom(ref input, _repeated_partyLineMembers_codec);
                    break;
                default:
                    // Unknown tags, including list field numbers arriving with a wire type other
                    // than 2, are kept as unknown data.
                    _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
            }
        }
    }
}
