/*
 * Defines two protobuf message classes that read and write the binary wire format.
 * DirectoryGroupRoles pairs a group string with a list of unsigned role ids. DirectoryConfig holds
 * directory connection settings, a repeated list of DirectoryGroupRoles and an optional
 * EntraConfig sub-message. In both classes, WriteTo and CalculateSize skip fields that hold their
 * default value, and MergeFrom(CodedInputStream) dispatches on each wire tag. Any tag that is not
 * handled is stored in _unknownFields and written back after the known fields, so it survives a
 * parse-and-write round trip. Clone, Equals, GetHashCode and both MergeFrom overloads all walk the
 * same set of fields.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos
{
#region Messages

/// <summary>
/// Maps one group string (field 1) to an ordered list of role ids (field 2). DirectoryConfig parses
/// its group_roles entries into instances of this class.
/// </summary>
[global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class DirectoryGroupRoles : pb::IMessage<DirectoryGroupRoles>
    , pb::IBufferMessage
    , global::System.IEquatable<DirectoryGroupRoles>
    , pb::IDeepCloneable<DirectoryGroupRoles>
{
    /// <summary>
    /// One parser is shared by all callers, but its factory builds a new empty instance for every
    /// parse, so parsed messages never share field state.
    /// </summary>
    private static readonly pb::MessageParser<DirectoryGroupRoles> _parser = new pb::MessageParser<DirectoryGroupRoles>(() => new DirectoryGroupRoles());
    /// <summary>
    /// Stays null until a tag this class does not handle is read. Those fields are kept here, then
    /// compared, hashed, sized and written along with the known ones.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<DirectoryGroupRoles> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor
    {
        // Index 22 selects this message by its position in
        // WebUserReflection.Descriptor.MessageTypes, so reordering that list changes which
        // descriptor is returned here.
        get { return global::ValbeLia.Protos.WebUserReflection.Descriptor.MessageTypes[22]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor
    {
        get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public DirectoryGroupRoles()
    {
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public DirectoryGroupRoles(DirectoryGroupRoles other) : this()
    {
        // Strings are immutable, so sharing the reference is enough. The role id list and the
        // unknown fields are cloned, so changing the copy's RoleIds leaves the source unchanged.
        group_ = other.group_;
        roleIds_ = other.roleIds_.Clone();
        _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public DirectoryGroupRoles Clone()
    {
        return new DirectoryGroupRoles(this);
    }

    /// <summary>Field number for the "group" field.</summary>
    public const int GroupFieldNumber = 1;

    /// <summary>
    /// An empty string, not null, marks the field as unset. An empty Group is not serialized, not
    /// hashed and not copied by MergeFrom.
    /// </summary>
    private string group_ = "";
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Group
    {
        get { return group_; }
        set
        {
            // CheckNotNull throws on null, which keeps Group non-null. The Length checks in the
            // writer, sizer and merger depend on that.
            group_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "role_ids" field.</summary>
    public const int RoleIdsFieldNumber = 2;

    /// <summary>
    /// Tag 18 is field 2 with wire type 2 (2&lt;&lt;3|2), so the list is written packed: one tag,
    /// one byte length, then every id as a varint.
    /// </summary>
    private static readonly pb::FieldCodec<uint> _repeated_roleIds_codec
        = pb::FieldCodec.ForUInt32(18);
    /// <summary>
    /// The field is readonly and exposed only through a getter. Callers edit its contents in place
    /// but can never swap in another list, and a clone never aliases it.
    /// </summary>
    private readonly pbc::RepeatedField<uint> roleIds_ = new pbc::RepeatedField<uint>();
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<uint> RoleIds
    {
        get { return roleIds_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other)
    {
        return Equals(other as DirectoryGroupRoles);
    }
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(DirectoryGroupRoles other)
    {
        if (ReferenceEquals(other, null))
        {
            return false;
        }
        if (ReferenceEquals(other, this))
        {
            return true;
        }
        // Group is compared ordinally with !=. The role ids are compared element by element in
        // order, so [1,2] and [2,1] make two messages unequal.
        if (Group != other.Group) return false;
        if(!roleIds_.Equals(other.roleIds_)) return false;
        return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
        // Group is mixed in only when non-empty, which matches its omission on the wire. The role
        // list is always XOR-ed in, and unknown fields only when present, so messages that are
        // equal always hash alike.
        int hash = 1;
        if (Group.Length != 0) hash ^= Group.GetHashCode();
        hash ^= roleIds_.GetHashCode();
        if (_unknownFields != null)
        {
            hash ^= _unknownFields.GetHashCode();
        }
        return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString()
    {
        // Renders the message as JSON text for diagnostics; the DebuggerDisplay attribute shows
        // this string.
        return pb::JsonFormatter.ToDiagnosticString(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output)
    {
      // Delegates to the buffer-based path, which ends in InternalWriteTo below.
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output)
    {
      if (Group.Length != 0) {
        // Tag 10 is field 1 with wire type 2 (1<<3|2), a length-delimited UTF-8 string.
        output.WriteRawTag(10);
        output.WriteString(Group);
      }
      // An empty list writes nothing at all. Otherwise the packed codec emits tag 18, the byte
      // length, and the ids in list order.
      roleIds_.WriteTo(ref output, _repeated_roleIds_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize()
    {
        int size = 0;
        if (Group.Length != 0) {
            // Tag 10 fits in one varint byte, hence the 1. ComputeStringSize adds the length
            // prefix and the UTF-8 bytes, so "ops" costs 1 + (1 + 3) = 5 bytes.
            size += 1 + pb::CodedOutputStream.ComputeStringSize(Group);
        }
        // This must use the same codec as the writer so that the computed size equals the bytes
        // actually written. Enclosing messages use this size as their length prefix.
        size += roleIds_.CalculateSize(_repeated_roleIds_codec);
        if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
        }
        return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(DirectoryGroupRoles other)
    {
        // Merging null is a no-op rather than an error.
        if (other == null)
        {
            return;
        }
        // Only a non-empty value overwrites the current one, so a merge can never reset Group back
        // to "".
        if (other.Group.Length != 0) {
            Group = other.Group;
        }
        // Role ids are appended, not replaced. Merging [3] into [1,2] yields [1,2,3], and
        // duplicates are kept.
        roleIds_.Add(other.roleIds_);
        _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input)
    {
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input)
    {
      uint tag;
      // ReadTag returns 0 at the end of the message, which ends the loop. An end-group wire type
      // (tag & 7 == 4) stops parsing this message immediately.
      while ((tag = input.ReadTag()) != 0)
      if ((tag & 7) == 4)
      {
        // Abort on any end group tag.
        return;
      }
      else
      switch(tag) {
          default:
            // Unrecognized tags are stored, not skipped and lost, so writing the message out again
            // reproduces them.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // If field 1 occurs more than once in the input, the last value read wins.
            Group = input.ReadString();
            break;
          }
          // Both the packed form (18) and the unpacked form (16 = 2<<3|0, one varint per tag) of
          // field 2 are accepted. Either way, AddEntriesFrom appends to the existing list.
          case 18:
          case 16: {
            roleIds_.AddEntriesFrom(ref input, _repeated_roleIds_codec);
            break;
          }
        }
    }

}

/// <summary>
/// Holds directory connection settings (fields 1–14): an enable flag, kind, domain, host, port,
/// transport, CA certificate PEM text, base DN, bind format, user filter, nested-group flag,
/// group-to-role mappings, session hours and an optional Entra sub-message.
/// </summary>
[global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class DirectoryConfig : pb::IMessage<DirectoryConfig>
    , pb::IBufferMessage
    , global::System.IEquatable<DirectoryConfig>
    , pb::IDeepCloneable<DirectoryConfig>
{
    private static readonly pb::MessageParser<DirectoryConfig> _parser = new pb::MessageParser<DirectoryConfig>(() => new DirectoryConfig());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<DirectoryConfig> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor
    {
        // Index 23 is this message's position in WebUserReflection.Descriptor.MessageTypes,
        // directly after DirectoryGroupRoles at 22.
        get { return global::ValbeLia.Protos.WebUserReflection.Descriptor.MessageTypes[23]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor
    {
        get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public DirectoryConfig()
    {
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public DirectoryConfig(DirectoryConfig other) : this()
    {
        // Scalars and strings are copied directly. groupRoles_ is cloned, and entra_ is cloned
        // only when present, so a null sub-message stays null in the copy.
        enabled_ = other.enabled_;
        kind_ = other.kind_;
        domain_ = other.domain_;
        host_ = other.host_;
        port_ = other.port_;
        transport_ = other.transport_;
        caCertificatePem_ = other.caCertificatePem_;
        baseDn_ = other.baseDn_;
        bindFormat_ = other.bindFormat_;
        userFilter_ = other.userFilter_;
        nestedGroups_ = other.nestedGroups_;
        groupRoles_ = other.groupRoles_.Clone();
        sessionHours_ = other.sessionHours_;
        entra_ = other.entra_ != null ? other.entra_.Clone() : null;
        _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public DirectoryConfig Clone()
    {
        return new DirectoryConfig(this);
    }

    /// <summary>Field number for the "enabled" field.</summary>
    public const int EnabledFieldNumber = 1;
    /// <summary>
    /// false is the unset value: it is neither written, hashed nor copied by MergeFrom, so a merge
    /// cannot turn Enabled off.
    /// </summary>
    private bool enabled_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Enabled
    {
        get { return enabled_; }
        set
        {
            enabled_ = value;
        }
    }

    /// <summary>Field number for the "kind" field.</summary>
    public const int KindFieldNumber = 2;
    /// <summary>
    /// ActiveDirectory is treated as the unset kind. It is skipped when writing, sizing and
    /// hashing, and MergeFrom never copies it over another kind.
    /// </summary>
    private DirectoryKind kind_ = DirectoryKind.ActiveDirectory;
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public DirectoryKind Kind
    {
        get { return kind_; }
        set
        {
            kind_ = value;
        }
    }

    /// <summary>Field number for the "domain" field.</summary>
    public const int DomainFieldNumber = 3;

    private string domain_ = "";
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Domain
    {
        get { return domain_; }
        set
        {
            domain_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "host" field.</summary>
    public const int HostFieldNumber = 4;

    private string host_ = "";
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Host
    {
        get { return host_; }
        set
        {
            host_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "port" field.</summary>
    public const int PortFieldNumber = 5;
    /// <summary>
    /// 0 means unset and is not written. No range check is made, so any uint value, including one
    /// above 65535, is stored and serialized as given.
    /// </summary>
    private uint port_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint Port
    {
        get { return port_; }
        set
        {
            port_ = value;
        }
    }

    /// <summary>Field number for the "transport" field.</summary>
    public const int TransportFieldNumber = 6;
    /// <summary>
    /// Plain is the unset transport. Like Kind, it is never written, and MergeFrom never copies it
    /// over another value.
    /// </summary>
    private DirectoryTransport transport_ = DirectoryTransport.Plain;
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public DirectoryTransport Transport
    {
        get { return transport_; }
        set
        {
            transport_ = value;
        }
    }

    /// <summary>Field number for the "ca_certificate_pem" field.</summary>
    public const int CaCertificatePemFieldNumber = 7;

    /// <summary>
    /// Certificate text is stored as given; nothing here parses or validates it.
    /// </summary>
    private string caCertificatePem_ = "";
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string CaCertificatePem
    {
        get { return caCertificatePem_; }
        set
        {
            caCertificatePem_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "base_dn" field.</summary>
    public const int BaseDnFieldNumber = 8;

    private string baseDn_ = "";
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string BaseDn
    {
        get { return baseDn_; }
        set
        {
            baseDn_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "bind_format" field.</summary>
    public const int BindFormatFieldNumber = 9;

    private string bindFormat_ = "";
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string BindFormat
    {
        get { return bindFormat_; }
        set
        {
            bindFormat_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "user_filter" field.</summary>
    public const int UserFilterFieldNumber = 10;

    private string userFilter_ = "";
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string UserFilter
    {
        get { return userFilter_; }
        set
        {
            userFilter_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "nested_groups" field.</summary>
    public const int NestedGroupsFieldNumber = 11;
    private bool nestedGroups_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool NestedGroups
    {
        get { return nestedGroups_; }
        set
        {
            nestedGroups_ = value;
        }
    }

    /// <summary>Field number for the "group_roles" field.</summary>
    public const int GroupRolesFieldNumber = 12;

    /// <summary>
    /// Tag 98 is field 12 with wire type 2 (12&lt;&lt;3|2). Each element is written under its own
    /// tag with a length prefix and read back through DirectoryGroupRoles.Parser.
    /// </summary>
    private static readonly pb::FieldCodec<global::ValbeLia.Protos.DirectoryGroupRoles> _repeated_groupRoles_codec
        = pb::FieldCodec.ForMessage(98, global::ValbeLia.Protos.DirectoryGroupRoles.Parser);
    private readonly pbc::RepeatedField<global::ValbeLia.Protos.DirectoryGroupRoles> groupRoles_ = new pbc::RepeatedField<global::ValbeLia.Protos.DirectoryGroupRoles>();
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::ValbeLia.Protos.DirectoryGroupRoles> GroupRoles
    {
        get { return groupRoles_; }
    }

    /// <summary>Field number for the "session_hours" field.</summary>
    public const int SessionHoursFieldNumber = 13;
    /// <summary>
    /// 0 means unset and is skipped on the wire; no range check is made.
    /// </summary>
    private uint sessionHours_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint SessionHours
    {
        get { return sessionHours_; }
        set
        {
            sessionHours_ = value;
        }
    }

    /// <summary>Field number for the "entra" field.</summary>
    public const int EntraFieldNumber = 14;
    /// <summary>
    /// Presence is tracked by null here, not by a default value. An empty EntraConfig assigned here
    /// is still written, as tag 114 with a zero length.
    /// </summary>
    private global::ValbeLia.Protos.EntraConfig entra_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.EntraConfig Entra
    {
        get { return entra_; }
        set
        {
            // Null is accepted, which clears the sub-message so it is no longer serialized.
            entra_ = value;
        }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other)
    {
        return Equals(other as DirectoryConfig);
    }
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(DirectoryConfig other)
    {
        if (ReferenceEquals(other, null))
        {
            return false;
        }
        if (ReferenceEquals(other, this))
        {
            return true;
        }
        // Every field takes part. Strings are compared ordinally and group roles element by
        // element in order. Entra goes through object.Equals, so two nulls match but null and an
        // empty instance do not.
        if (Enabled != other.Enabled) return false;
        if (Kind != other.Kind) return false;
        if (Domain != other.Domain) return false;
        if (Host != other.Host) return false;
        if (Port != other.Port) return false;
        if (Transport != other.Transport) return false;
        if (CaCertificatePem != other.CaCertificatePem) return false;
        if (BaseDn != other.BaseDn) return false;
        if (BindFormat != other.BindFormat) return false;
        if (UserFilter != other.UserFilter) return false;
        if (NestedGroups != other.NestedGroups) return false;
        if(!groupRoles_.Equals(other.groupRoles_)) return false;
        if (SessionHours != other.SessionHours) return false;
        if (!object.Equals(Entra, other.Entra)) return false;
        return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
        // Each field is mixed in with XOR only when it differs from its unset value, mirroring
        // what is written. A message with every field at its default hashes to 1 XOR the empty
        // list's hash.
        int hash = 1;
        if (Enabled != false) hash ^= Enabled.GetHashCode();
        if (Kind != global::ValbeLia.Protos.DirectoryKind.ActiveDirectory) hash ^= Kind.GetHashCode();
        if (Domain.Length != 0) hash ^= Domain.GetHashCode();
        if (Host.Length != 0) hash ^= Host.GetHashCode();
        if (Port != 0) hash ^= Port.GetHashCode();
        if (Transport != global::ValbeLia.Protos.DirectoryTransport.Plain) hash ^= Transport.GetHashCode();
        if (CaCertificatePem.Length != 0) hash ^= CaCertificatePem.GetHashCode();
        if (BaseDn.Length != 0) hash ^= BaseDn.GetHashCode();
        if (BindFormat.Length != 0) hash ^= BindFormat.GetHashCode();
        if (UserFilter.Length != 0) hash ^= UserFilter.GetHashCode();
        if (NestedGroups != false) hash ^= NestedGroups.GetHashCode();
        hash ^= groupRoles_.GetHashCode();
        if (SessionHours != 0) hash ^= SessionHours.GetHashCode();
        if (entra_ != null) hash ^= Entra.GetHashCode();
        if (_unknownFields != null)
        {
            hash ^= _unknownFields.GetHashCode();
        }
        return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString()
    {
        return pb::JsonFormatter.ToDiagnosticString(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output)
    {
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output)
    {
      // Fields go out in field-number order, each skipped at its unset value. Each tag is
      // field<<3|wire type: 8 = 1<<3|0 for the Enabled varint, 26 = 3<<3|2 for the Domain string.
      if (Enabled != false) {
        output.WriteRawTag(8);
        output.WriteBool(Enabled);
      }
      if (Kind != global::ValbeLia.Protos.DirectoryKind.ActiveDirectory) {
        output.WriteRawTag(16);
        // The enum is written as its integer value in varint form.
        output.WriteEnum((int) Kind);
      }
      if (Domain.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(Domain);
      }
      if (Host.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(Host);
      }
      if (Port != 0) {
        output.WriteRawTag(40);
        output.WriteUInt32(Port);
      }
      if (Transport != global::ValbeLia.Protos.DirectoryTransport.Plain) {
        output.WriteRawTag(48);
        output.WriteEnum((int) Transport);
      }
      if (CaCertificatePem.Length != 0) {
        output.WriteRawTag(58);
        output.WriteString(CaCertificatePem);
      }
      if (BaseDn.Length != 0) {
        output.WriteRawTag(66);
        output.WriteString(BaseDn);
      }
      if (BindFormat.Length != 0) {
        output.WriteRawTag(74);
        output.WriteString(BindFormat);
      }
      if (UserFilter.Length != 0) {
        output.WriteRawTag(82);
        output.WriteString(UserFilter);
      }
      if (NestedGroups != false) {
        output.WriteRawTag(88);
        output.WriteBool(NestedGroups);
      }
      // Nothing is written for an empty list. Otherwise each DirectoryGroupRoles goes out as tag
      // 98, its CalculateSize length, then its own fields.
      groupRoles_.WriteTo(ref output, _repeated_groupRoles_codec);
      if (SessionHours != 0) {
        output.WriteRawTag(104);
        output.WriteUInt32(SessionHours);
      }
      if (entra_ != null) {
        output.WriteRawTag(114);
        // WriteMessage writes Entra's length prefix followed by Entra's own fields.
        output.WriteMessage(Entra);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize()
    {
        int size = 0;
        if (Enabled != false) {
            // One tag byte plus one byte for the encoded true.
            size += 1 + 1;
        }
        if (Kind != global::ValbeLia.Protos.DirectoryKind.ActiveDirectory) {
            // Every field number here is at most 14, so every tag is below 128 and costs one byte.
            // The enum's varint size depends on its integer value.
            size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Kind);
        }
        if (Domain.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(Domain);
        }
        if (Host.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(Host);
        }
        if (Port != 0) {
            size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Port);
        }
        if (Transport != global::ValbeLia.Protos.DirectoryTransport.Plain) {
            size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Transport);
        }
        if (CaCertificatePem.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(CaCertificatePem);
        }
        if (BaseDn.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(BaseDn);
        }
        if (BindFormat.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(BindFormat);
        }
        if (UserFilter.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(UserFilter);
        }
        if (NestedGroups != false) {
            size += 1 + 1;
        }
        size += groupRoles_.CalculateSize(_repeated_groupRoles_codec);
        if (SessionHours != 0) {
            size += 1 + pb::CodedOutputStream.ComputeUInt32Size(SessionHours);
        }
        if (entra_ != null) {
            // ComputeMessageSize counts the length prefix plus Entra's own CalculateSize.
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(Entra);
        }
        if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
        }
        return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(DirectoryConfig other)
    {
        if (other == null)
        {
            return;
        }
        // Each scalar and string is copied only when the source holds a non-default value. Fields
        // that are unset in other leave this instance's values intact.
        if (other.Enabled != false) {
            Enabled = other.Enabled;
        }
        if (other.Kind != global::ValbeLia.Protos.DirectoryKind.ActiveDirectory) {
            Kind = other.Kind;
        }
        if (other.Domain.Length != 0) {
            Domain = other.Domain;
        }
        if (other.Host.Length != 0) {
            Host = other.Host;
        }
        if (other.Port != 0) {
            Port = other.Port;
        }
        if (other.Transport != global::ValbeLia.Protos.DirectoryTransport.Plain) {
            Transport = other.Transport;
        }
        if (other.CaCertificatePem.Length != 0) {
            CaCertificatePem = other.CaCertificatePem;
        }
        if (other.BaseDn.Length != 0) {
            BaseDn = other.BaseDn;
        }
        if (other.BindFormat.Length != 0) {
            BindFormat = other.BindFormat;
        }
        if (other.UserFilter.Length != 0) {
            UserFilter = other.UserFilter;
        }
        if (other.NestedGroups != false) {
            NestedGroups = other.NestedGroups;
        }
        // Group-role entries are appended after the existing ones; nothing is deduplicated.
        groupRoles_.Add(other.groupRoles_);
        if (other.SessionHours != 0) {
            SessionHours = other.SessionHours;
        }
        // Entra is merged field by field into this instance's own EntraConfig, which is created
        // first when absent, rather than being replaced by other's instance.
        if (other.entra_ != null) {
            if (entra_ == null) {
                Entra = new global::ValbeLia.Protos.EntraConfig();
            }
            Entra.MergeFrom(other.Entra);
        }
        _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input)
    {
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input)
    {
      uint tag;
      while ((tag = input.ReadTag()) != 0)
      if ((tag & 7) == 4)
      {
        // Abort on any end group tag.
        return;
      }
      else
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          // Later occurrences of a scalar field overwrite earlier ones; this holds for every
          // scalar and string case below.
          case 8: {
            Enabled = input.ReadBool();
            break;
          }
          case 16: {
            // The raw integer is cast without checking, so a number with no named DirectoryKind
            // value is kept as that number.
            Kind = (global::ValbeLia.Protos.DirectoryKind) input.ReadEnum();
            break;
          }
          case 26: {
            Domain = input.ReadString();
            break;
          }
          case 34: {
            Host = input.ReadString();
            break;
          }
          case 40: {
            // The value is stored as read, with no range check.
            Port = input.ReadUInt32();
            break;
          }
          case 48: {
            Transport = (global::ValbeLia.Protos.DirectoryTransport) input.ReadEnum();
            break;
          }
          case 58: {
            CaCertificatePem = input.ReadString();
            break;
          }
          case 66: {
            BaseDn = input.ReadString();
            break;
          }
          case 74: {
            BindFormat = input.ReadString();
            break;
          }
          case 82: {
            UserFilter = input.ReadString();
            break;
          }
          case 88: {
            NestedGroups = input.ReadBool();
            break;
          }
          case 98: {
            // Each tag-98 occurrence is parsed with DirectoryGroupRoles.Parser and adds one
            // element.
            groupRoles_.AddEntriesFrom(ref input, _repeated_groupRoles_codec);
            break;
          }
          case 104: {
            SessionHours = input.ReadUInt32();
            break;
          }
          case 114: {
            // Repeated occurrences of field 14 merge into the same EntraConfig instance instead of
            // replacing it.
            if (entra_ == null) {
                Entra = new global::ValbeLia.Protos.EntraConfig();
            }
            input.ReadMessage(Entra);
            break;
          }
        }
    }

}

#endregion

}

#endregion Designer generated code
