/*
 * Holds one snapshot of mesh state as a protocol buffers message: one counter, two optional
 * sub-messages and nine maps, plus any fields the schema does not name. Writing goes from WriteTo
 * into InternalWriteTo, which emits fields in field-number order. CalculateSize must add up
 * exactly the same bytes, because an enclosing message writes that figure as this message's length
 * prefix. Reading goes from Parser or MergeFrom(CodedInputStream) into InternalMergeFrom, which
 * dispatches on each tag and routes unrecognised tags into _unknownFields so they survive a round
 * trip. The static map codecs are shared by the write, size and read paths, so each map's tag has
 * to agree across all three.
 */
using System;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using Google.Protobuf.WellKnownTypes;

namespace ValbeLia.Protos
{
    /// <summary>
    /// The debugger shows the JSON text from ToString, and nq drops the surrounding quotes.
    /// </summary>
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class MeshState : IMessage<MeshState>, IEquatable<MeshState>, IDeepCloneable<MeshState>, IBufferMessage
    {
        /// <summary>
        /// Each wire tag is (field number &lt;&lt; 3) | wire type. For example, field 2 as
        /// length-delimited gives (2 &lt;&lt; 3) | 2 = 18, which is the Cores case in
        /// InternalMergeFrom.
        /// </summary>
        public const int AppliedIndexFieldNumber = 1;
        public const int CoresFieldNumber = 2;
        public const int WebUsersFieldNumber = 3;
        public const int FailoverGroupsFieldNumber = 4;
        public const int StandbyReadinessFieldNumber = 5;
        public const int ClientRoutingFieldNumber = 6;
        public const int PanelCredentialsFieldNumber = 7;
        public const int PanelSessionsFieldNumber = 8;
        public const int PanelSessionTombstonesFieldNumber = 9;
        public const int PanelUserRevocationsFieldNumber = 10;
        public const int MemberCoreUrisFieldNumber = 11;
        public const int PanelUserCoreRevocationsFieldNumber = 12;

        /// <summary>
        /// The factory gives the shared parser a fresh empty instance to merge bytes into for each
        /// parse.
        /// </summary>
        private static readonly MessageParser<MeshState> _parser = new MessageParser<MeshState>(() => new MeshState());

        /// <summary>
        /// Each map entry travels as a nested message with the key as field 1 and the value as
        /// field 2. Key tag 8 is field 1 varint and value tag 18 is field 2 length-delimited. The
        /// last argument, 18, is the tag of the Cores map field itself.
        /// </summary>
        private static readonly MapField<int, MeshCoreState>.Codec _map_cores_codec =
            new MapField<int, MeshCoreState>.Codec(FieldCodec.ForInt32(8, 0), FieldCodec.ForMessage(18, MeshCoreState.Parser), 18);

        private static readonly MapField<int, FailoverGroup>.Codec _map_failoverGroups_codec =
            new MapField<int, FailoverGroup>.Codec(FieldCodec.ForInt32(8, 0), FieldCodec.ForMessage(18, FailoverGroup.Parser), 34);

        private static readonly MapField<int, StandbyReadiness>.Codec _map_standbyReadiness_codec =
            new MapField<int, StandbyReadiness>.Codec(FieldCodec.ForInt32(8, 0), FieldCodec.ForMessage(18, ValbeLia.Protos.StandbyReadiness.Parser), 42);

        /// <summary>
        /// String keys use tag 10 (field 1, length-delimited). The map tag 58 is (7 &lt;&lt; 3) |
        /// 2, matching PanelCredentialsFieldNumber.
        /// </summary>
        private static readonly MapField<string, PanelCredential>.Codec _map_panelCredentials_codec =
            new MapField<string, PanelCredential>.Codec(FieldCodec.ForString(10, ""), FieldCodec.ForMessage(18, PanelCredential.Parser), 58);

        private static readonly MapField<string, PanelSession>.Codec _map_panelSessions_codec =
            new MapField<string, PanelSession>.Codec(FieldCodec.ForString(10, ""), FieldCodec.ForMessage(18, PanelSession.Parser), 66);

        /// <summary>
        /// Unsigned 64-bit values use tag 16, which is field 2 as a varint. The default of 0 is
        /// what an entry with no value field decodes to.
        /// </summary>
        private static readonly MapField<string, ulong>.Codec _map_panelSessionTombstones_codec =
            new MapField<string, ulong>.Codec(FieldCodec.ForString(10, ""), FieldCodec.ForUInt64(16, 0UL), 74);

        private static readonly MapField<string, ulong>.Codec _map_panelUserRevocations_codec =
            new MapField<string, ulong>.Codec(FieldCodec.ForString(10, ""), FieldCodec.ForUInt64(16, 0UL), 82);

        private static readonly MapField<int, string>.Codec _map_memberCoreUris_codec =
            new MapField<int, string>.Codec(FieldCodec.ForInt32(8, 0), FieldCodec.ForString(18, ""), 90);

        private static readonly MapField<string, ulong>.Codec _map_panelUserCoreRevocations_codec =
            new MapField<string, ulong>.Codec(FieldCodec.ForString(10, ""), FieldCodec.ForUInt64(16, 0UL), 98);

        /// <summary>
        /// Stays null until an unknown field is read or merged in, which is why every use checks it
        /// for null first.
        /// </summary>
        private UnknownFieldSet _unknownFields;

        public MeshState()
        {
        }

        /// <summary>
        /// Deep copy constructor, used by Clone; the map Clone calls give the new instance its own
        /// map objects.
        /// </summary>
        public MeshState(MeshState other) : this()
        {
            AppliedIndex = other.AppliedIndex;
            // The get-only map properties can be assigned only in a constructor, so the empty map
            // from the initializer is replaced here by the clone.
            Cores = other.Cores.Clone();
            // Message fields may be null and are cloned only when set. Map properties are never
            // null and need no check.
            WebUsers = other.WebUsers != null ? other.WebUsers.Clone() : null;
            FailoverGroups = other.FailoverGroups.Clone();
            StandbyReadiness = other.StandbyReadiness.Clone();
            ClientRouting = other.ClientRouting != null ? other.ClientRouting.Clone() : null;
            PanelCredentials = other.PanelCredentials.Clone();
            PanelSessions = other.PanelSessions.Clone();
            PanelSessionTombstones = other.PanelSessionTombstones.Clone();
            PanelUserRevocations = other.PanelUserRevocations.Clone();
            MemberCoreUris = other.MemberCoreUris.Clone();
            PanelUserCoreRevocations = other.PanelUserCoreRevocations.Clone();
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        public static MessageParser<MeshState> Parser => _parser;

        public static MessageDescriptor Descriptor => MeshStateReflection.Descriptor.MessageTypes[25];

        MessageDescriptor IMessage.Descriptor => Descriptor;

        public MeshState Clone()
        {
            return new MeshState(this);
        }

        /// <summary>
        /// Zero is the default and is never written, and MergeFrom does not copy it, so a stored
        /// zero cannot be told apart from an absent value.
        /// </summary>
        public ulong AppliedIndex { get; set; }

        /// <summary>
        /// The map properties have no setter, so callers change their contents rather than replace
        /// them, and the maps are never null.
        /// </summary>
        public MapField<int, MeshCoreState> Cores { get; } = new MapField<int, MeshCoreState>();

        public MeshWebUsers WebUsers { get; set; }

        public MapField<int, FailoverGroup> FailoverGroups { get; } = new MapField<int, FailoverGroup>();

        public MapField<int, StandbyReadiness> StandbyReadiness { get; } = new MapField<int, StandbyReadiness>();

        public ClientRouting ClientRouting { get; set; }

        public MapField<string, PanelCredential> PanelCredentials { get; } = new MapField<string, PanelCredential>();

        public MapField<string, PanelSession> PanelSessions { get; } = new MapField<string, PanelSession>();

        public MapField<string, ulong> PanelSessionTombstones { get; } = new MapField<string, ulong>();

        public MapField<string, ulong> PanelUserRevocations { get; } = new MapField<string, ulong>();

        public MapField<int, string> MemberCoreUris { get; } = new MapField<int, string>();

        public MapField<string, ulong> PanelUserCoreRevocations { get; } = new MapField<string, ulong>();

        public override bool Equals(object other)
        {
            return Equals(other as MeshState);
        }

        public bool Equals(MeshState other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(other, this))
            {
                return true;
            }

            // MapField.Equals compares entries by content. object.Equals handles null
            // sub-messages, so two nulls are equal but a null and an empty message are not.
            // Unknown fields take part too, so two states that differ only in unrecognised data
            // are unequal.
            return AppliedIndex == other.AppliedIndex
                && Cores.Equals(other.Cores)
                && object.Equals(WebUsers, other.WebUsers)
                && FailoverGroups.Equals(other.FailoverGroups)
                && StandbyReadiness.Equals(other.StandbyReadiness)
                && object.Equals(ClientRouting, other.ClientRouting)
                && PanelCredentials.Equals(other.PanelCredentials)
                && PanelSessions.Equals(other.PanelSessions)
                && PanelSessionTombstones.Equals(other.PanelSessionTombstones)
                && PanelUserRevocations.Equals(other.PanelUserRevocations)
                && MemberCoreUris.Equals(other.MemberCoreUris)
                && PanelUserCoreRevocations.Equals(other.PanelUserCoreRevocations)
                && object.Equals(_unknownFields, other._unknownFields);
        }

        public override int GetHashCode()
        {
            // Starts at 1 and XORs in each field. Zero and null fields are skipped exactly where
            // Equals would see equal defaults, so equal objects always produce the same hash.
            int hash = 1;
            if (AppliedIndex != 0UL)
            {
                hash ^= AppliedIndex.GetHashCode();
            }

            hash ^= Cores.GetHashCode();
            if (WebUsers != null)
            {
                hash ^= WebUsers.GetHashCode();
            }

            hash ^= FailoverGroups.GetHashCode();
            hash ^= StandbyReadiness.GetHashCode();
            if (ClientRouting != null)
            {
                hash ^= ClientRouting.GetHashCode();
            }

            hash ^= PanelCredentials.GetHashCode();
            hash ^= PanelSessions.GetHashCode();
            hash ^= PanelSessionTombstones.GetHashCode();
            hash ^= PanelUserRevocations.GetHashCode();
            hash ^= MemberCoreUris.GetHashCode();
            hash ^= PanelUserCoreRevocations.GetHashCode();
            if (_unknownFields != null)
            {
                hash ^= _unknownFields.GetHashCode();
            }

            return hash;
        }

        public override string ToString()
        {
            return JsonFormatter.ToDiagnosticString(this);
        }

        public void WriteTo(CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        /// <summary>
        /// Writes fields in field-number order, and every branch here must be mirrored in
        /// CalculateSize.
        /// </summary>
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            if (AppliedIndex != 0UL)
            {
                // Tag 8 is (1 << 3) | 0, a varint; the tag is written only when the value is
                // non-zero.
                output.WriteRawTag(8);
                output.WriteUInt64(AppliedIndex);
            }

            // An empty map writes nothing; otherwise each entry is written as its own tag 18
            // record.
            Cores.WriteTo(ref output, _map_cores_codec);
            if (WebUsers != null)
            {
                // Tag 26 is (3 << 3) | 2. WriteMessage writes a length prefix and then the
                // sub-message bytes.
                output.WriteRawTag(26);
                output.WriteMessage(WebUsers);
            }

            FailoverGroups.WriteTo(ref output, _map_failoverGroups_codec);
            StandbyReadiness.WriteTo(ref output, _map_standbyReadiness_codec);
            if (ClientRouting != null)
            {
                output.WriteRawTag(50);
                output.WriteMessage(ClientRouting);
            }

            PanelCredentials.WriteTo(ref output, _map_panelCredentials_codec);
            PanelSessions.WriteTo(ref output, _map_panelSessions_codec);
            PanelSessionTombstones.WriteTo(ref output, _map_panelSessionTombstones_codec);
            PanelUserRevocations.WriteTo(ref output, _map_panelUserRevocations_codec);
            MemberCoreUris.WriteTo(ref output, _map_memberCoreUris_codec);
            PanelUserCoreRevocations.WriteTo(ref output, _map_panelUserCoreRevocations_codec);
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        public int CalculateSize()
        {
            int size = 0;
            if (AppliedIndex != 0UL)
            {
                // Every tag in this message fits in one byte because field numbers up to 15 encode
                // in a single byte. For example, AppliedIndex 300 needs two varint bytes, adding 1
                // + 2 = 3.
                size += 1 + CodedOutputStream.ComputeUInt64Size(AppliedIndex);
            }

            size += Cores.CalculateSize(_map_cores_codec);
            if (WebUsers != null)
            {
                // ComputeMessageSize already counts the length prefix, so only the one tag byte is
                // added here.
                size += 1 + CodedOutputStream.ComputeMessageSize(WebUsers);
            }

            size += FailoverGroups.CalculateSize(_map_failoverGroups_codec);
            size += StandbyReadiness.CalculateSize(_map_standbyReadiness_codec);
            if (ClientRouting != null)
            {
                size += 1 + CodedOutputStream.ComputeMessageSize(ClientRouting);
            }

            size += PanelCredentials.CalculateSize(_map_panelCredentials_codec);
            size += PanelSessions.CalculateSize(_map_panelSessions_codec);
            size += PanelSessionTombstones.CalculateSize(_map_panelSessionTombstones_codec);
            size += PanelUserRevocations.CalculateSize(_map_panelUserRevocations_codec);
            size += MemberCoreUris.CalculateSize(_map_memberCoreUris_codec);
            size += PanelUserCoreRevocations.CalculateSize(_map_panelUserCoreRevocations_codec);
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }

            return size;
        }

        /// <summary>
        /// Merges another state into this one field by field instead of replacing it wholesale; a
        /// null argument changes nothing.
        /// </summary>
        public void MergeFrom(MeshState other)
        {
            if (other == null)
            {
                return;
            }

            // A zero in other never overwrites a non-zero value here.
            if (other.AppliedIndex != 0UL)
            {
                AppliedIndex = other.AppliedIndex;
            }

            // For each key present in other, other's value replaces the one here. Keys only in
            // this map are kept.
            Cores.MergeFrom(other.Cores);
            if (other.WebUsers != null)
            {
                // The sub-message is created only when needed, then merged into rather than
                // overwritten, so fields it already holds that other leaves unset stay as they
                // are.
                if (WebUsers == null)
                {
                    WebUsers = new MeshWebUsers();
                }

                WebUsers.MergeFrom(other.WebUsers);
            }

            FailoverGroups.MergeFrom(other.FailoverGroups);
            StandbyReadiness.MergeFrom(other.StandbyReadiness);
            if (other.ClientRouting != null)
            {
                if (ClientRouting == null)
                {
                    ClientRouting = new ClientRouting();
                }

                ClientRouting.MergeFrom(other.ClientRouting);
            }

            PanelCredentials.MergeFrom(other.PanelCredentials);
            PanelSessions.MergeFrom(other.PanelSessions);
            PanelSessionTombstones.MergeFrom(other.PanelSessionTombstones);
            PanelUserRevocations.MergeFrom(other.PanelUserRevocations);
            MemberCoreUris.MergeFrom(other.MemberCoreUris);
            PanelUserCoreRevocations.MergeFrom(other.PanelUserCoreRevocations);
            // Unknown fields from both sides are combined, with this side's null handled by the
            // merge helper.
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        public void MergeFrom(CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            // ReadTag returns 0 at the end of the input or of the current length limit, which ends
            // the loop.
            while ((tag = input.ReadTag()) != 0)
            {
                // Wire type 4 marks the end of a group. Returning here hands control back to the
                // reader that opened the group.
                if ((tag & 7) == 4)
                {
                    return;
                }

                switch (tag)
                {
                    // If the field appears more than once, the last occurrence wins.
                    case 8:
                        AppliedIndex = input.ReadUInt64();
                        break;
                    case 18:
                        // Each tag 18 record carries one entry. A later entry with the same key
                        // replaces an earlier one.
                        Cores.AddEntriesFrom(ref input, _map_cores_codec);
                        break;
                    case 26:
                        // An existing sub-message is reused, so repeated occurrences of field 3
                        // merge into one object.
                        if (WebUsers == null)
                        {
                            WebUsers = new MeshWebUsers();
                        }

                        input.ReadMessage(WebUsers);
                        break;
                    case 34:
                        FailoverGroups.AddEntriesFrom(ref input, _map_failoverGroups_codec);
                        break;
                    case 42:
                        StandbyReadiness.AddEntriesFrom(ref input, _map_standbyReadiness_codec);
                        break;
                    case 50:
                        if (ClientRouting == null)
                        {
                            ClientRouting = new ClientRouting();
                        }

                        input.ReadMessage(ClientRouting);
                        break;
                    case 58:
                        PanelCredentials.AddEntriesFrom(ref input, _map_panelCredentials_codec);
                        break;
                    case 66:
                        PanelSessions.AddEntriesFrom(ref input, _map_panelSessions_codec);
                        break;
                    case 74:
                        PanelSessionTombstones.AddEntriesFrom(ref input, _map_panelSessionTombstones_codec);
                        break;
                    case 82:
                        PanelUserRevocations.AddEntriesFrom(ref input, _map_panelUserRevocations_codec);
                        break;
                    case 90:
                        MemberCoreUris.AddEntriesFrom(ref input, _map_memberCoreUris_codec);
                        break;
                    case 98:
                        PanelUserCoreRevocations.AddEntriesFrom(ref input, _map_panelUserCoreRevocations_codec);
                        break;
                    default:
                        // Any other tag ends up here, including a known field number with an
                        // unexpected wire type. For example, tag 16 (field 2 as a varint) is kept
                        // as an unknown field, not read into Cores.
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }
}
