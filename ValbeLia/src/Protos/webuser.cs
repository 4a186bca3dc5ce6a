/*
 * Defines WebUser, a protocol buffer message with twelve fields: eleven single values and one
 * repeated list of uint role ids, together with its binary encoding, decoding, merging, copying,
 * equality and hashing. Parsing goes through the static Parser, whose factory makes an empty
 * instance that MergeFrom(CodedInputStream) fills through InternalMergeFrom. Writing goes through
 * WriteTo into InternalWriteTo, and CalculateSize counts the bytes that the same skipping rules
 * produce. Every path treats a field at its default (empty string, false, zero, no role ids,
 * AuthSource Local) as absent: it is not written, not hashed, and does not overwrite on merge.
 * Tags that match no field are kept in _unknownFields and written back after the known fields.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  #region Messages
  /// <summary>
  /// The debugger shows an instance through ToString, so the watch window displays the JSON
  /// diagnostic form rather than the type name.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class WebUser : pb::IMessage<WebUser>
      , pb::IBufferMessage
  {
    /// <summary>
    /// The factory gives each parse a fresh, all-default instance before the input is merged into
    /// it.
    /// </summary>
    private static readonly pb::MessageParser<WebUser> _parser = new pb::MessageParser<WebUser>(() => new WebUser());
    /// <summary>
    /// Stays null until a tag with no matching field is read or merged in; every use checks for
    /// null first, so a message with no unknown data carries no extra set.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGeneratedAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<WebUser> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGeneratedAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 0 selects the first message type in the descriptor that WebUserReflection holds for
      // this proto file.
      get { return WebUserReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGeneratedAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      pbr::MessageDescriptor pb::IMessage.Descriptor {
        get { return Descriptor; }
      }

    private string userId_ = "";
    private bool passwordIsReset_;
    private string resetToken_ = "";
    private long createdAt_;
    private string passwordHash_ = "";
    private uint authGeneration_;
    /// <summary>
    /// Readonly and exposed only through a getter, so callers change its contents in place and
    /// cannot replace the list.
    /// </summary>
    private readonly pbc::RepeatedField<uint> roleIds_ = new pbc::RepeatedField<uint>();
    /// <summary>
    /// 58 is the tag for field 7 with wire type 2 ((7 &lt;&lt; 3) | 2), so role ids are written as
    /// one packed, length-prefixed block of varints.
    /// </summary>
    private static readonly pb::FieldCodec<uint> _repeated_roleIds_codec
        = pb::FieldCodec.ForUInt32(58);
    private uint forcedRoleId_;
    private bool allowEmptyPassword_;
    private long lastLogin_;
    private uint defaultRoleId_;
    /// <summary>
    /// Starts at Local, the value this code treats as the default; Local is never written, hashed
    /// or merged over.
    /// </summary>
    private global::ValbeLia.Protos.WebUserAuthSource authSource_ = global::ValbeLia.Protos.WebUserAuthSource.Local;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGeneratedAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public WebUser() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGeneratedAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public WebUser(WebUser other) : this() {
      userId_ = other.userId_;
      passwordIsReset_ = other.passwordIsReset_;
      resetToken_ = other.resetToken_;
      createdAt_ = other.createdAt_;
      passwordHash_ = other.passwordHash_;
      authGeneration_ = other.authGeneration_;
      roleIds_ = other.roleIds_.Clone();
      forcedRoleId_ = other.forcedRoleId_;
      allowEmptyPassword_ = other.allowEmptyPassword_;
      lastLogin_ = other.lastLogin_;
      defaultRoleId_ = other.defaultRoleId_;
      authSource_ = other.authSource_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGeneratedAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public WebUser Clone() {
      return new WebUser(this);
    }

    /// <summary>Field number for the "UserId" field.</summary>
    public const int UserIdFieldNumber = 1;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGeneratedAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string UserId {
      get { return userId_; }
      set {
        // Null throws here, so the string fields are never null, which lets the write, size and
        // hash code call .Length without checks.
        userId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "PasswordIsReset" field.</summary>
    public const int PasswordIsResetFieldNumber = 2;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGeneratedAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool PasswordIsReset {
      get { return passwordIsReset_; }
      set {
        passwordIsReset_ = value;
      }
    }

    /// <summary>Field number for the "ResetToken" field.</summary>
    public const int ResetTokenFieldNumber = 3;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGeneratedAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ResetToken {
      get { return resetToken_; }
      set {
        resetToken_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "CreatedAt" field.</summary>
    public const int CreatedAtFieldNumber = 4;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGeneratedAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public long CreatedAt {
      get { return createdAt_; }
      set {
        createdAt_ = value;
      }
    }

    /// <summary>Field number for the "PasswordHash" field.</summary>
    public const int PasswordHashFieldNumber = 5;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGeneratedAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string PasswordHash {
      get { return passwordHash_; }
      set {
        passwordHash_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "AuthGeneration" field.</summary>
    public const int AuthGenerationFieldNumber = 6;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGeneratedAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint AuthGeneration {
      get { return authGeneration_; }
      set {
        authGeneration_ = value;
      }
    }

    /// <summary>Field number for the "RoleIds" field.</summary>
    public const int RoleIdsFieldNumber = 7;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGeneratedAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<uint> RoleIds {
      // No setter is offered; to replace the ids, clear the list and add new ones.
      get { return roleIds_; }
    }

    /// <summary>Field number for the "ForcedRoleId" field.</summary>
    public const int ForcedRoleIdFieldNumber = 8;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGeneratedAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint ForcedRoleId {
      get { return forcedRoleId_; }
      set {
        forcedRoleId_ = value;
      }
    }

    /// <summary>Field number for the "AllowEmptyPassword" field.</summary>
    public const int AllowEmptyPasswordFieldNumber = 9;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGeneratedAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool AllowEmptyPassword {
      get { return allowEmptyPassword_; }
      set {
        allowEmptyPassword_ = value;
      }
    }

    /// <summary>Field number for the "LastLogin" field.</summary>
    public const int LastLoginFieldNumber = 10;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGeneratedAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public long LastLogin {
      get { return lastLogin_; }
      set {
        lastLogin_ = value;
      }
    }

    /// <summary>Field number for the "DefaultRoleId" field.</summary>
    public const int DefaultRoleIdFieldNumber = 11;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGeneratedAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint DefaultRoleId {
      get { return defaultRoleId_; }
      set {
        defaultRoleId_ = value;
      }
    }

    /// <summary>Field number for the "AuthSource" field.</summary>
    public const int AuthSourceFieldNumber = 12;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGeneratedAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.WebUserAuthSource AuthSource {
      get { return authSource_; }
      set {
        authSource_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGeneratedAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // Any object that is not a WebUser, including null, becomes null through the cast and so
      // compares unequal.
      return Equals(other as WebUser);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGeneratedAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(WebUser other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      // Same instance short-circuits to true without comparing fields.
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (UserId != other.UserId) return false;
      if (PasswordIsReset != other.PasswordIsReset) return false;
      if (ResetToken != other.ResetToken) return false;
      if (CreatedAt != other.CreatedAt) return false;
      if (PasswordHash != other.PasswordHash) return false;
      if (AuthGeneration != other.AuthGeneration) return false;
      // RepeatedField equality compares count and each element in order, so [1,2] and [2,1] are
      // unequal.
      if(!roleIds_.Equals(other.roleIds_)) return false;
      if (ForcedRoleId != other.ForcedRoleId) return false;
      if (AllowEmptyPassword != other.AllowEmptyPassword) return false;
      if (LastLogin != other.LastLogin) return false;
      if (DefaultRoleId != other.DefaultRoleId) return false;
      if (AuthSource != other.AuthSource) return false;
      // Unknown fields take part in equality too: two messages with the same known values but
      // different unread data are unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGeneratedAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Default-valued fields add nothing, so equal messages always give equal hashes. XOR lets
      // contributions cancel: true hashes to 1, so with only PasswordIsReset set the hash is 1 ^ 1
      // = 0.
      int hash = 1;
      if (UserId.Length != 0) hash ^= UserId.GetHashCode();
      if (PasswordIsReset != false) hash ^= PasswordIsReset.GetHashCode();
      if (ResetToken.Length != 0) hash ^= ResetToken.GetHashCode();
      if (CreatedAt != 0L) hash ^= CreatedAt.GetHashCode();
      if (PasswordHash.Length != 0) hash ^= PasswordHash.GetHashCode();
      if (AuthGeneration != 0) hash ^= AuthGeneration.GetHashCode();
      // The list is always mixed in, even when empty, since an empty list hashes to the same value
      // every time.
      hash ^= roleIds_.GetHashCode();
      if (ForcedRoleId != 0) hash ^= ForcedRoleId.GetHashCode();
      if (AllowEmptyPassword != false) hash ^= AllowEmptyPassword.GetHashCode();
      if (LastLogin != 0L) hash ^= LastLogin.GetHashCode();
      if (DefaultRoleId != 0) hash ^= DefaultRoleId.GetHashCode();
      if (AuthSource != global::ValbeLia.Protos.WebUserAuthSource.Local) hash ^= AuthSource.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGeneratedAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Gives the JSON form for logging and debugging, which includes every set field.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGeneratedAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage calls back into InternalWriteTo below through the IBufferMessage
      // interface.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGeneratedAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Each tag is one byte because every field number is at most 15: tag = (field << 3) | wire
      // type, so 10 is field 1 as a length-delimited string and 16 is field 2 as a varint.
      if (UserId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(UserId);
      }
      if (PasswordIsReset != false) {
        output.WriteRawTag(16);
        output.WriteBool(PasswordIsReset);
      }
      if (ResetToken.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(ResetToken);
      }
      if (CreatedAt != 0L) {
        output.WriteRawTag(32);
        output.WriteInt64(CreatedAt);
      }
      if (PasswordHash.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(PasswordHash);
      }
      if (AuthGeneration != 0) {
        output.WriteRawTag(48);
        output.WriteUInt32(AuthGeneration);
      }
      // Writes nothing when the list is empty; otherwise writes tag 58, the byte length, then
      // every id as a varint.
      roleIds_.WriteTo(ref output, _repeated_roleIds_codec);
      if (ForcedRoleId != 0) {
        output.WriteRawTag(64);
        output.WriteUInt32(ForcedRoleId);
      }
      if (AllowEmptyPassword != false) {
        output.WriteRawTag(72);
        output.WriteBool(AllowEmptyPassword);
      }
      if (LastLogin != 0L) {
        output.WriteRawTag(80);
        output.WriteInt64(LastLogin);
      }
      if (DefaultRoleId != 0) {
        output.WriteRawTag(88);
        output.WriteUInt32(DefaultRoleId);
      }
      // The enum is written as its int value, field 12 varint (96 = 12 << 3), and only when it
      // differs from Local.
      if (AuthSource != global::ValbeLia.Protos.WebUserAuthSource.Local) {
        output.WriteRawTag(96);
        output.WriteEnum((int) AuthSource);
      }
      // Unknown fields go last, after all known fields, in the form they were read.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGeneratedAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Mirrors InternalWriteTo step by step; if one skips a field and the other does not, the
      // length prefix a caller writes from this size will not match the bytes.
      int size = 0;
      if (UserId.Length != 0) {
        // One tag byte plus the length varint plus the UTF-8 bytes; "abc" gives 1 + 1 + 3 = 5.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(UserId);
      }
      if (PasswordIsReset != false) {
        // One tag byte and one byte for the bool value.
        size += 1 + 1;
      }
      if (ResetToken.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ResetToken);
      }
      if (CreatedAt != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(CreatedAt);
      }
      if (PasswordHash.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(PasswordHash);
      }
      if (AuthGeneration != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(AuthGeneration);
      }
      // For a non-empty list this counts tag, length prefix and payload; for [1, 300] the payload
      // is 1 + 2 = 3 bytes, so the total is 1 + 1 + 3 = 5.
      size += roleIds_.CalculateSize(_repeated_roleIds_codec);
      if (ForcedRoleId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(ForcedRoleId);
      }
      if (AllowEmptyPassword != false) {
        size += 1 + 1;
      }
      if (LastLogin != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(LastLogin);
      }
      if (DefaultRoleId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(DefaultRoleId);
      }
      if (AuthSource != global::ValbeLia.Protos.WebUserAuthSource.Local) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) AuthSource);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGeneratedAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(WebUser other) {
      // Merging null leaves this message unchanged instead of throwing.
      if (other == null) {
        return;
      }
      // Only non-default values overwrite, so a merge can never reset a field to "", false, 0 or
      // Local; assign the property directly to clear one.
      if (other.UserId.Length != 0) {
        UserId = other.UserId;
      }
      if (other.PasswordIsReset != false) {
        PasswordIsReset = other.PasswordIsReset;
      }
      if (other.ResetToken.Length != 0) {
        ResetToken = other.ResetToken;
      }
      if (other.CreatedAt != 0L) {
        CreatedAt = other.CreatedAt;
      }
      if (other.PasswordHash.Length != 0) {
        PasswordHash = other.PasswordHash;
      }
      if (other.AuthGeneration != 0) {
        AuthGeneration = other.AuthGeneration;
      }
      // Role ids are appended, not replaced, so merging twice from the same message duplicates
      // them.
      roleIds_.Add(other.roleIds_);
      if (other.ForcedRoleId != 0) {
        ForcedRoleId = other.ForcedRoleId;
      }
      if (other.AllowEmptyPassword != false) {
        AllowEmptyPassword = other.AllowEmptyPassword;
      }
      if (other.LastLogin != 0L) {
        LastLogin = other.LastLogin;
      }
      if (other.DefaultRoleId != 0) {
        DefaultRoleId = other.DefaultRoleId;
      }
      if (other.AuthSource != global::ValbeLia.Protos.WebUserAuthSource.Local) {
        AuthSource = other.AuthSource;
      }
      // Unknown fields from both sides are combined; other's set is left as it was.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGeneratedAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // ReadRawMessage drives InternalMergeFrom below; fields already set here are kept unless the
      // input carries them.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGeneratedAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop normally.
      while ((tag = input.ReadTag()) != 0) {
        // Wire type 4 marks an end group tag; when this message is read inside a group, that tag
        // is where its data ends.
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }
        switch(tag) {
          default:
            // Tags with no case here, including known field numbers sent with a different wire
            // type, are stored as unknown fields rather than dropped.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // A repeated scalar field keeps the last value read, so two UserId entries in the
            // input leave the second one.
            UserId = input.ReadString();
            break;
          }
          case 16: {
            PasswordIsReset = input.ReadBool();
            break;
          }
          case 26: {
            ResetToken = input.ReadString();
            break;
          }
          case 32: {
            CreatedAt = input.ReadInt64();
            break;
          }
          case 42: {
            PasswordHash = input.ReadString();
            break;
          }
          case 48: {
            AuthGeneration = input.ReadUInt32();
            break;
          }
          // Both forms of field 7 are accepted: 58 is the packed block and 56 is one unpacked
          // varint per entry; either form appends to the list.
          case 58:
          case 56: {
            roleIds_.AddEntriesFrom(ref input, _repeated_roleIds_codec);
            break;
          }
          case 64: {
            ForcedRoleId = input.ReadUInt32();
            break;
          }
          case 72: {
            AllowEmptyPassword = input.ReadBool();
            break;
          }
          case 80: {
            LastLogin = input.ReadInt64();
            break;
          }
          case 88: {
            DefaultRoleId = input.ReadUInt32();
            break;
          }
          case 96: {
            // The int is cast without a range check, so a number outside the enum's named values
            // is kept as is and survives a later write.
            AuthSource = (global::ValbeLia.Protos.WebUserAuthSource) input.ReadEnum();
            break;
          }
        }
      }
    }
  }
  #endregion
}
#endregion Designer generated code
