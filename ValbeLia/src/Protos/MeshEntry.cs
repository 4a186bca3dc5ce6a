/*
 * Defines a Google.Protobuf message that holds an unsigned 32-bit value, Magic, and a oneof named
 * op. The oneof carries at most one of 23 sub-message payloads. Every typed property, the copy
 * constructor, equality, hashing, sizing, writing and both merge paths share the op_ object and
 * the opCase_ tag, so the tag alone decides which payload is live. Writing runs WriteTo →
 * InternalWriteTo, and CalculateSize must predict those bytes exactly. Parsing runs through Parser
 * or MergeFrom(CodedInputStream) into InternalMergeFrom, which dispatches on wire tags and keeps
 * unrecognised fields in _unknownFields so they are written back out and survive a round trip.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  #region Messages
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class MeshEntry : pb::IMessage<MeshEntry>
      , pb::IBufferMessage
  {
    /// <summary>
    /// The factory hands the shared parser a new, empty MeshEntry for each parse. InternalMergeFrom
    /// then fills that instance, so parsed entries never share state with one another or with
    /// earlier results.
    /// </summary>
    private static readonly pb::MessageParser<MeshEntry> _parser = new pb::MessageParser<MeshEntry>(() => new MeshEntry());
    /// <summary>
    /// Stays null until parsing or MergeFrom meets a field this class has no case for. Every member
    /// that touches it either checks for null first or passes it to an UnknownFieldSet helper, so a
    /// null set simply means nothing extra to carry.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    /// <summary>
    /// Exposes the single static parser, so every caller reuses the same factory-backed instance
    /// instead of building one per parse.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<MeshEntry> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Looks the message type up by its position in the file-level descriptor's list of message
      // types. The index has to match the order in which MeshStateReflection's descriptor lists
      // its messages, or reflection-based code would describe the wrong message.
      get { return global::ValbeLia.Protos.MeshStateReflection.Descriptor.MessageTypes[46]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      // The interface member forwards to the static Descriptor, so instance-based and type-based
      // reflection see the same descriptor object.
      get { return Descriptor; }
    }

    /// <summary>
    /// A new entry starts with Magic 0, no live case (opCase_ None, op_ null) and no unknown
    /// fields, which is also the state that CalculateSize reports as zero bytes.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public MeshEntry() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public MeshEntry(MeshEntry other) : this() {
      // Magic is a plain value, so assigning it already gives the copy its own value.
      magic_ = other.magic_;
      // Only the live case is copied, and its payload is cloned rather than shared, so later edits
      // to the copy's sub-message do not reach the source. When other.OpCase is None no branch
      // runs and the copy keeps op_ null with case None.
      switch (other.OpCase) {
        case OpOneofCase.SetCoreExports:
          SetCoreExports = other.SetCoreExports.Clone();
          break;
        case OpOneofCase.SetCoreImports:
          SetCoreImports = other.SetCoreImports.Clone();
          break;
        case OpOneofCase.WebUsersSeed:
          WebUsersSeed = other.WebUsersSeed.Clone();
          break;
        case OpOneofCase.WebUserSetPassword:
          WebUserSetPassword = other.WebUserSetPassword.Clone();
          break;
        case OpOneofCase.WebUserCreate:
          WebUserCreate = other.WebUserCreate.Clone();
          break;
        case OpOneofCase.WebUserReset:
          WebUserReset = other.WebUserReset.Clone();
          break;
        case OpOneofCase.WebUserDelete:
          WebUserDelete = other.WebUserDelete.Clone();
          break;
        case OpOneofCase.SetCoreConfiguration:
          SetCoreConfiguration = other.SetCoreConfiguration.Clone();
          break;
        case OpOneofCase.SetFailoverGroup:
          SetFailoverGroup = other.SetFailoverGroup.Clone();
          break;
        case OpOneofCase.RemoveFailoverGroup:
          RemoveFailoverGroup = other.RemoveFailoverGroup.Clone();
          break;
        case OpOneofCase.FailoverActivate:
          FailoverActivate = other.FailoverActivate.Clone();
          break;
        case OpOneofCase.ReportStandby:
          ReportStandby = other.ReportStandby.Clone();
          break;
        case OpOneofCase.WebUserUpdate:
          WebUserUpdate = other.WebUserUpdate.Clone();
          break;
        case OpOneofCase.WebRolesSet:
          WebRolesSet = other.WebRolesSet.Clone();
          break;
        case OpOneofCase.WebRolesRemove:
          WebRolesRemove = other.WebRolesRemove.Clone();
          break;
        case OpOneofCase.SetClientRouting:
          SetClientRouting = other.SetClientRouting.Clone();
          break;
        case OpOneofCase.SetPanelCredentials:
          SetPanelCredentials = other.SetPanelCredentials.Clone();
          break;
        case OpOneofCase.SetPanelSessions:
          SetPanelSessions = other.SetPanelSessions.Clone();
          break;
        case OpOneofCase.SetCoreSecurity:
          SetCoreSecurity = other.SetCoreSecurity.Clone();
          break;
        case OpOneofCase.SetMemberIdentity:
          SetMemberIdentity = other.SetMemberIdentity.Clone();
          break;
        case OpOneofCase.SetCoreRuntime:
          SetCoreRuntime = other.SetCoreRuntime.Clone();
          break;
        case OpOneofCase.SetCoreKeyStates:
          SetCoreKeyStates = other.SetCoreKeyStates.Clone();
          break;
        case OpOneofCase.SetCoreAudioEncryption:
          SetCoreAudioEncryption = other.SetCoreAudioEncryption.Clone();
          break;
      }

      // Unknown fields are cloned as well, so data kept from an earlier parse travels with the
      // copy and is written out again from it.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public MeshEntry Clone() {
      // Clone is the copy constructor, so it inherits the deep copy of the live payload and of the
      // unknown fields.
      return new MeshEntry(this);
    }

    /// <summary>Field number for the "SetCoreExports" field.</summary>
    public const int SetCoreExportsFieldNumber = 1;
    /// <summary>Field number for the "SetCoreImports" field.</summary>
    public const int SetCoreImportsFieldNumber = 2;
    /// <summary>Field number for the "WebUsersSeed" field.</summary>
    public const int WebUsersSeedFieldNumber = 3;
    /// <summary>Field number for the "WebUserSetPassword" field.</summary>
    public const int WebUserSetPasswordFieldNumber = 4;
    /// <summary>Field number for the "WebUserCreate" field.</summary>
    public const int WebUserCreateFieldNumber = 5;
    /// <summary>Field number for the "WebUserReset" field.</summary>
    public const int WebUserResetFieldNumber = 6;
    /// <summary>Field number for the "WebUserDelete" field.</summary>
    public const int WebUserDeleteFieldNumber = 7;
    /// <summary>Field number for the "SetCoreConfiguration" field.</summary>
    public const int SetCoreConfigurationFieldNumber = 8;
    /// <summary>Field number for the "SetFailoverGroup" field.</summary>
    public const int SetFailoverGroupFieldNumber = 9;
    /// <summary>Field number for the "RemoveFailoverGroup" field.</summary>
    public const int RemoveFailoverGroupFieldNumber = 10;
    /// <summary>Field number for the "FailoverActivate" field.</summary>
    public const int FailoverActivateFieldNumber = 11;
    /// <summary>Field number for the "ReportStandby" field.</summary>
    public const int ReportStandbyFieldNumber = 12;
    /// <summary>Field number for the "WebUserUpdate" field.</summary>
    public const int WebUserUpdateFieldNumber = 13;
    /// <summary>Field number for the "WebRolesSet" field.</summary>
    public const int WebRolesSetFieldNumber = 14;
    /// <summary>Field number for the "WebRolesRemove" field.</summary>
    public const int WebRolesRemoveFieldNumber = 16;
    /// <summary>Field number for the "SetClientRouting" field.</summary>
    public const int SetClientRoutingFieldNumber = 17;
    /// <summary>Field number for the "SetPanelCredentials" field.</summary>
    public const int SetPanelCredentialsFieldNumber = 18;
    /// <summary>Field number for the "SetPanelSessions" field.</summary>
    public const int SetPanelSessionsFieldNumber = 19;
    /// <summary>Field number for the "SetCoreSecurity" field.</summary>
    public const int SetCoreSecurityFieldNumber = 20;
    /// <summary>Field number for the "SetMemberIdentity" field.</summary>
    public const int SetMemberIdentityFieldNumber = 21;
    /// <summary>Field number for the "SetCoreRuntime" field.</summary>
    public const int SetCoreRuntimeFieldNumber = 22;
    /// <summary>Field number for the "SetCoreKeyStates" field.</summary>
    public const int SetCoreKeyStatesFieldNumber = 23;
    /// <summary>Field number for the "SetCoreAudioEncryption" field.</summary>
    public const int SetCoreAudioEncryptionFieldNumber = 24;
    /// <summary>Field number for the "Magic" field.</summary>
    public const int MagicFieldNumber = 15;

    /// <summary>
    /// Each oneof property follows one pattern. The getter returns op_ cast to its own type only
    /// while opCase_ names that case, and null otherwise, so reading an inactive case never throws
    /// an invalid cast.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.SetCoreExports SetCoreExports {
      get { return opCase_ == OpOneofCase.SetCoreExports ? (global::ValbeLia.Protos.SetCoreExports) op_ : null; }
      // Because op_ and opCase_ are shared by all cases, setting any case replaces whatever was
      // live before. Assigning null clears the whole oneof to None even when another case was
      // live: setting SetCoreImports = null on an entry holding SetCoreExports leaves OpCase None
      // and op_ null.
      set {
        op_ = value;
        opCase_ = value == null ? OpOneofCase.None : OpOneofCase.SetCoreExports;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.SetCoreImports SetCoreImports {
      get { return opCase_ == OpOneofCase.SetCoreImports ? (global::ValbeLia.Protos.SetCoreImports) op_ : null; }
      set {
        op_ = value;
        opCase_ = value == null ? OpOneofCase.None : OpOneofCase.SetCoreImports;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.WebUsersSeed WebUsersSeed {
      get { return opCase_ == OpOneofCase.WebUsersSeed ? (global::ValbeLia.Protos.WebUsersSeed) op_ : null; }
      set {
        op_ = value;
        opCase_ = value == null ? OpOneofCase.None : OpOneofCase.WebUsersSeed;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.WebUserSetPassword WebUserSetPassword {
      get { return opCase_ == OpOneofCase.WebUserSetPassword ? (global::ValbeLia.Protos.WebUserSetPassword) op_ : null; }
      set {
        op_ = value;
        opCase_ = value == null ? OpOneofCase.None : OpOneofCase.WebUserSetPassword;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.WebUserCreate WebUserCreate {
      get { return opCase_ == OpOneofCase.WebUserCreate ? (global::ValbeLia.Protos.WebUserCreate) op_ : null; }
      set {
        op_ = value;
        opCase_ = value == null ? OpOneofCase.None : OpOneofCase.WebUserCreate;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.WebUserReset WebUserReset {
      get { return opCase_ == OpOneofCase.WebUserReset ? (global::ValbeLia.Protos.WebUserReset) op_ : null; }
      set {
        op_ = value;
        opCase_ = value == null ? OpOneofCase.None : OpOneofCase.WebUserReset;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.WebUserDelete WebUserDelete {
      get { return opCase_ == OpOneofCase.WebUserDelete ? (global::ValbeLia.Protos.WebUserDelete) op_ : null; }
      set {
        op_ = value;
        opCase_ = value == null ? OpOneofCase.None : OpOneofCase.WebUserDelete;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.SetCoreConfiguration SetCoreConfiguration {
      get { return opCase_ == OpOneofCase.SetCoreConfiguration ? (global::ValbeLia.Protos.SetCoreConfiguration) op_ : null; }
      set {
        op_ = value;
        opCase_ = value == null ? OpOneofCase.None : OpOneofCase.SetCoreConfiguration;
      }
    }

    /// <summary>
    /// Like every case property, this one is read by Equals, GetHashCode, CalculateSize,
    /// InternalWriteTo and both MergeFrom paths. A new case needs a matching branch in each of them
    /// and a member in OpOneofCase.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.SetFailoverGroup SetFailoverGroup {
      get { return opCase_ == OpOneofCase.SetFailoverGroup ? (global::ValbeLia.Protos.SetFailoverGroup) op_ : null; }
      set {
        op_ = value;
        opCase_ = value == null ? OpOneofCase.None : OpOneofCase.SetFailoverGroup;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.RemoveFailoverGroup RemoveFailoverGroup {
      get { return opCase_ == OpOneofCase.RemoveFailoverGroup ? (global::ValbeLia.Protos.RemoveFailoverGroup) op_ : null; }
      set {
        op_ = value;
        opCase_ = value == null ? OpOneofCase.None : OpOneofCase.RemoveFailoverGroup;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.FailoverActivate FailoverActivate {
      get { return opCase_ == OpOneofCase.FailoverActivate ? (global::ValbeLia.Protos.FailoverActivate) op_ : null; }
      set {
        op_ = value;
        opCase_ = value == null ? OpOneofCase.None : OpOneofCase.FailoverActivate;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.ReportStandby ReportStandby {
      get { return opCase_ == OpOneofCase.ReportStandby ? (global::ValbeLia.Protos.ReportStandby) op_ : null; }
      set {
        op_ = value;
        opCase_ = value == null ? OpOneofCase.None : OpOneofCase.ReportStandby;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.WebUserUpdate WebUserUpdate {
      get { return opCase_ == OpOneofCase.WebUserUpdate ? (global::ValbeLia.Protos.WebUserUpdate) op_ : null; }
      set {
        op_ = value;
        opCase_ = value == null ? OpOneofCase.None : OpOneofCase.WebUserUpdate;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.WebRolesSet WebRolesSet {
      get { return opCase_ == OpOneofCase.WebRolesSet ? (global::ValbeLia.Protos.WebRolesSet) op_ : null; }
      set {
        op_ = value;
        opCase_ = value == null ? OpOneofCase.None : OpOneofCase.WebRolesSet;
      }
    }

    /// <summary>
    /// WebRolesRemove has field number 16 rather than 15, because 15 belongs to Magic outside the
    /// oneof. From here on every case needs a two-byte tag on the wire, which CalculateSize
    /// accounts for with 2 instead of 1.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.WebRolesRemove WebRolesRemove {
      get { return opCase_ == OpOneofCase.WebRolesRemove ? (global::ValbeLia.Protos.WebRolesRemove) op_ : null; }
      set {
        op_ = value;
        opCase_ = value == null ? OpOneofCase.None : OpOneofCase.WebRolesRemove;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.SetClientRouting SetClientRouting {
      get { return opCase_ == OpOneofCase.SetClientRouting ? (global::ValbeLia.Protos.SetClientRouting) op_ : null; }
      set {
        op_ = value;
        opCase_ = value == null ? OpOneofCase.None : OpOneofCase.SetClientRouting;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.SetPanelCredentials SetPanelCredentials {
      get { return opCase_ == OpOneofCase.SetPanelCredentials ? (global::ValbeLia.Protos.SetPanelCredentials) op_ : null; }
      set {
        op_ = value;
        opCase_ = value == null ? OpOneofCase.None : OpOneofCase.SetPanelCredentials;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.SetPanelSessions SetPanelSessions {
      get { return opCase_ == OpOneofCase.SetPanelSessions ? (global::ValbeLia.Protos.SetPanelSessions) op_ : null; }
      set {
        op_ = value;
        opCase_ = value == null ? OpOneofCase.None : OpOneofCase.SetPanelSessions;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.SetCoreSecurity SetCoreSecurity {
      get { return opCase_ == OpOneofCase.SetCoreSecurity ? (global::ValbeLia.Protos.SetCoreSecurity) op_ : null; }
      set {
        op_ = value;
        opCase_ = value == null ? OpOneofCase.None : OpOneofCase.SetCoreSecurity;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.SetMemberIdentity SetMemberIdentity {
      get { return opCase_ == OpOneofCase.SetMemberIdentity ? (global::ValbeLia.Protos.SetMemberIdentity) op_ : null; }
      set {
        op_ = value;
        opCase_ = value == null ? OpOneofCase.None : OpOneofCase.SetMemberIdentity;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.SetCoreRuntime SetCoreRuntime {
      get { return opCase_ == OpOneofCase.SetCoreRuntime ? (global::ValbeLia.Protos.SetCoreRuntime) op_ : null; }
      set {
        op_ = value;
        opCase_ = value == null ? OpOneofCase.None : OpOneofCase.SetCoreRuntime;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.SetCoreKeyStates SetCoreKeyStates {
      get { return opCase_ == OpOneofCase.SetCoreKeyStates ? (global::ValbeLia.Protos.SetCoreKeyStates) op_ : null; }
      set {
        op_ = value;
        opCase_ = value == null ? OpOneofCase.None : OpOneofCase.SetCoreKeyStates;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.SetCoreAudioEncryption SetCoreAudioEncryption {
      get { return opCase_ == OpOneofCase.SetCoreAudioEncryption ? (global::ValbeLia.Protos.SetCoreAudioEncryption) op_ : null; }
      set {
        op_ = value;
        opCase_ = value == null ? OpOneofCase.None : OpOneofCase.SetCoreAudioEncryption;
      }
    }

    /// <summary>
    /// Magic lives outside the oneof, so it can be set alongside any case or with no case. Zero is
    /// its default and counts as absent: a zero Magic is not written, not folded into the hash, and
    /// does not overwrite a non-zero value during MergeFrom.
    /// </summary>
    private uint magic_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint Magic {
      get { return magic_; }
      set {
        magic_ = value;
      }
    }

    /// <summary>
    /// These two fields form one unit. Through the setters and ClearOp, opCase_ is None exactly
    /// when op_ is null, and otherwise op_ holds an object of the type that opCase_ names, which is
    /// what makes the getters' casts hold.
    /// </summary>
    private object op_;  private global::ValbeLia.Protos.MeshEntry.OpOneofCase opCase_ = global::ValbeLia.Protos.MeshEntry.OpOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public OpOneofCase OpCase {
      // The enum's numeric values equal the wire field numbers, so (int)OpCase gives the field
      // number of the live payload, or 0 when there is none.
      get { return opCase_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearOp() {
      // Resetting both fields together keeps the invariant. Afterwards every case getter returns
      // null and nothing from the oneof is written or counted in size.
      opCase_ = global::ValbeLia.Protos.MeshEntry.OpOneofCase.None;
      op_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // An argument that is not a MeshEntry becomes null through the as cast, and the typed
      // overload then reports it unequal.
      return Equals(other as MeshEntry);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(MeshEntry other) {
      // Comparing to null is false by definition, which also covers the failed cast from the
      // object overload.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      // Same instance: true without walking the fields.
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Comparing every case property is enough to cover the oneof. For each case that is not live
      // on a side the getter yields null, so a pair passes only when both sides hold equal
      // payloads under that case or both leave it unset. object.Equals handles null on either side
      // and otherwise uses the payload's own Equals.
      if (!object.Equals(SetCoreExports, other.SetCoreExports)) return false;
      if (!object.Equals(SetCoreImports, other.SetCoreImports)) return false;
      if (!object.Equals(WebUsersSeed, other.WebUsersSeed)) return false;
      if (!object.Equals(WebUserSetPassword, other.WebUserSetPassword)) return false;
      if (!object.Equals(WebUserCreate, other.WebUserCreate)) return false;
      if (!object.Equals(WebUserReset, other.WebUserReset)) return false;
      if (!object.Equals(WebUserDelete, other.WebUserDelete)) return false;
      if (!object.Equals(SetCoreConfiguration, other.SetCoreConfiguration)) return false;
      if (!object.Equals(SetFailoverGroup, other.SetFailoverGroup)) return false;
      if (!object.Equals(RemoveFailoverGroup, other.RemoveFailoverGroup)) return false;
      if (!object.Equals(FailoverActivate, other.FailoverActivate)) return false;
      if (!object.Equals(ReportStandby, other.ReportStandby)) return false;
      if (!object.Equals(WebUserUpdate, other.WebUserUpdate)) return false;
      if (!object.Equals(WebRolesSet, other.WebRolesSet)) return false;
      if (!object.Equals(WebRolesRemove, other.WebRolesRemove)) return false;
      if (!object.Equals(SetClientRouting, other.SetClientRouting)) return false;
      if (!object.Equals(SetPanelCredentials, other.SetPanelCredentials)) return false;
      if (!object.Equals(SetPanelSessions, other.SetPanelSessions)) return false;
      if (!object.Equals(SetCoreSecurity, other.SetCoreSecurity)) return false;
      if (!object.Equals(SetMemberIdentity, other.SetMemberIdentity)) return false;
      if (!object.Equals(SetCoreRuntime, other.SetCoreRuntime)) return false;
      if (!object.Equals(SetCoreKeyStates, other.SetCoreKeyStates)) return false;
      if (!object.Equals(SetCoreAudioEncryption, other.SetCoreAudioEncryption)) return false;
      // Magic is compared by value, so a stored zero and a never-set Magic are the same thing.
      if (Magic != other.Magic) return false;
      // The case tags are compared directly as well as through the payload properties above.
      if (OpCase != other.OpCase) return false;
      // Unknown fields count toward equality, so two entries that differ only in unrecognised data
      // they picked up while parsing are not equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts from 1 and XORs in each present part. For example, an entry with no case, Magic 0
      // and no unknown fields hashes to 1 ^ 0 = 1.
      int hash = 1;
      // At most one of these lines contributes, since opCase_ holds a single value. Because each
      // test is on the tag, the getter it calls is never null here.
      if (opCase_ == OpOneofCase.SetCoreExports) hash ^= SetCoreExports.GetHashCode();
      if (opCase_ == OpOneofCase.SetCoreImports) hash ^= SetCoreImports.GetHashCode();
      if (opCase_ == OpOneofCase.WebUsersSeed) hash ^= WebUsersSeed.GetHashCode();
      if (opCase_ == OpOneofCase.WebUserSetPassword) hash ^= WebUserSetPassword.GetHashCode();
      if (opCase_ == OpOneofCase.WebUserCreate) hash ^= WebUserCreate.GetHashCode();
      if (opCase_ == OpOneofCase.WebUserReset) hash ^= WebUserReset.GetHashCode();
      if (opCase_ == OpOneofCase.WebUserDelete) hash ^= WebUserDelete.GetHashCode();
      if (opCase_ == OpOneofCase.SetCoreConfiguration) hash ^= SetCoreConfiguration.GetHashCode();
      if (opCase_ == OpOneofCase.SetFailoverGroup) hash ^= SetFailoverGroup.GetHashCode();
      if (opCase_ == OpOneofCase.RemoveFailoverGroup) hash ^= RemoveFailoverGroup.GetHashCode();
      if (opCase_ == OpOneofCase.FailoverActivate) hash ^= FailoverActivate.GetHashCode();
      if (opCase_ == OpOneofCase.ReportStandby) hash ^= ReportStandby.GetHashCode();
      if (opCase_ == OpOneofCase.WebUserUpdate) hash ^= WebUserUpdate.GetHashCode();
      if (opCase_ == OpOneofCase.WebRolesSet) hash ^= WebRolesSet.GetHashCode();
      if (opCase_ == OpOneofCase.WebRolesRemove) hash ^= WebRolesRemove.GetHashCode();
      if (opCase_ == OpOneofCase.SetClientRouting) hash ^= SetClientRouting.GetHashCode();
      if (opCase_ == OpOneofCase.SetPanelCredentials) hash ^= SetPanelCredentials.GetHashCode();
      if (opCase_ == OpOneofCase.SetPanelSessions) hash ^= SetPanelSessions.GetHashCode();
      if (opCase_ == OpOneofCase.SetCoreSecurity) hash ^= SetCoreSecurity.GetHashCode();
      if (opCase_ == OpOneofCase.SetMemberIdentity) hash ^= SetMemberIdentity.GetHashCode();
      if (opCase_ == OpOneofCase.SetCoreRuntime) hash ^= SetCoreRuntime.GetHashCode();
      if (opCase_ == OpOneofCase.SetCoreKeyStates) hash ^= SetCoreKeyStates.GetHashCode();
      if (opCase_ == OpOneofCase.SetCoreAudioEncryption) hash ^= SetCoreAudioEncryption.GetHashCode();
      // Skipping a zero Magic matches Equals, where zero and unset are indistinguishable, so equal
      // entries still hash alike.
      if (Magic != 0) hash ^= Magic.GetHashCode();
      // The case number is folded in even when it is None (0), which keeps entries whose payload
      // hashes coincide under different cases from colliding on that alone.
      hash ^= (int) opCase_;
      if (_unknownFields != null) {
        // Unknown fields take part in the hash because they take part in Equals.
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Produces the library's diagnostic JSON form. The DebuggerDisplay attribute on the class
      // shows this string in the debugger.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage routes back into InternalWriteTo through the IBufferMessage interface, so
      // all byte layout decisions live in that one method.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Fields go out in ascending field-number order. Each tag is the field number shifted left
      // three bits, with the wire type in the low three bits, and every payload here uses wire
      // type 2 (length-delimited). SetCoreExports is field 1, so 1 << 3 | 2 = 10; WebRolesSet is
      // field 14, so 14 << 3 | 2 = 114.
      if (opCase_ == OpOneofCase.SetCoreExports) {
        output.WriteRawTag(10);
        // WriteMessage emits the payload's length as a varint and then its body, which is the same
        // count ComputeMessageSize adds up in CalculateSize.
        output.WriteMessage(SetCoreExports);
      }
      if (opCase_ == OpOneofCase.SetCoreImports) {
        output.WriteRawTag(18);
        output.WriteMessage(SetCoreImports);
      }
      if (opCase_ == OpOneofCase.WebUsersSeed) {
        output.WriteRawTag(26);
        output.WriteMessage(WebUsersSeed);
      }
      if (opCase_ == OpOneofCase.WebUserSetPassword) {
        output.WriteRawTag(34);
        output.WriteMessage(WebUserSetPassword);
      }
      if (opCase_ == OpOneofCase.WebUserCreate) {
        output.WriteRawTag(42);
        output.WriteMessage(WebUserCreate);
      }
      if (opCase_ == OpOneofCase.WebUserReset) {
        output.WriteRawTag(50);
        output.WriteMessage(WebUserReset);
      }
      if (opCase_ == OpOneofCase.WebUserDelete) {
        output.WriteRawTag(58);
        output.WriteMessage(WebUserDelete);
      }
      if (opCase_ == OpOneofCase.SetCoreConfiguration) {
        output.WriteRawTag(66);
        output.WriteMessage(SetCoreConfiguration);
      }
      if (opCase_ == OpOneofCase.SetFailoverGroup) {
        output.WriteRawTag(74);
        output.WriteMessage(SetFailoverGroup);
      }
      if (opCase_ == OpOneofCase.RemoveFailoverGroup) {
        output.WriteRawTag(82);
        output.WriteMessage(RemoveFailoverGroup);
      }
      if (opCase_ == OpOneofCase.FailoverActivate) {
        output.WriteRawTag(90);
        output.WriteMessage(FailoverActivate);
      }
      if (opCase_ == OpOneofCase.ReportStandby) {
        output.WriteRawTag(98);
        output.WriteMessage(ReportStandby);
      }
      if (opCase_ == OpOneofCase.WebUserUpdate) {
        output.WriteRawTag(106);
        output.WriteMessage(WebUserUpdate);
      }
      if (opCase_ == OpOneofCase.WebRolesSet) {
        output.WriteRawTag(114);
        output.WriteMessage(WebRolesSet);
      }
      // Magic, field 15, is written between fields 14 and 16 to keep ascending order. It uses wire
      // type 5 for a fixed 32-bit value, so its tag is 15 << 3 | 5 = 125, followed by exactly four
      // little-endian bytes whatever the value.
      if (Magic != 0) {
        output.WriteRawTag(125);
        output.WriteFixed32(Magic);
      }
      if (opCase_ == OpOneofCase.WebRolesRemove) {
        // From field 16 the tag no longer fits in one varint byte: 16 << 3 | 2 = 130. It is
        // written as 130 then 1, because the low seven bits (2) go out with the continuation bit
        // set (2 + 128 = 130) and the remaining 130 >> 7 = 1 follows.
        output.WriteRawTag(130, 1);
        output.WriteMessage(WebRolesRemove);
      }
      if (opCase_ == OpOneofCase.SetClientRouting) {
        output.WriteRawTag(138, 1);
        output.WriteMessage(SetClientRouting);
      }
      if (opCase_ == OpOneofCase.SetPanelCredentials) {
        output.WriteRawTag(146, 1);
        output.WriteMessage(SetPanelCredentials);
      }
      if (opCase_ == OpOneofCase.SetPanelSessions) {
        output.WriteRawTag(154, 1);
        output.WriteMessage(SetPanelSessions);
      }
      if (opCase_ == OpOneofCase.SetCoreSecurity) {
        output.WriteRawTag(162, 1);
        output.WriteMessage(SetCoreSecurity);
      }
      if (opCase_ == OpOneofCase.SetMemberIdentity) {
        output.WriteRawTag(170, 1);
        output.WriteMessage(SetMemberIdentity);
      }
      if (opCase_ == OpOneofCase.SetCoreRuntime) {
        output.WriteRawTag(178, 1);
        output.WriteMessage(SetCoreRuntime);
      }
      if (opCase_ == OpOneofCase.SetCoreKeyStates) {
        output.WriteRawTag(186, 1);
        output.WriteMessage(SetCoreKeyStates);
      }
      if (opCase_ == OpOneofCase.SetCoreAudioEncryption) {
        // Field 24 gives 24 << 3 | 2 = 194. Its low seven bits are 66, so the first byte is 66 +
        // 128 = 194 and the second is 194 >> 7 = 1.
        output.WriteRawTag(194, 1);
        output.WriteMessage(SetCoreAudioEncryption);
      }
      // Unknown fields are appended after all known fields, carrying forward whatever the parser
      // could not map to a case or to Magic.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // The total must match, byte for byte, what InternalWriteTo produces. When this entry is
      // nested in another message or written to a pre-sized buffer, a length prefix computed from
      // this value comes before those bytes.
      int size = 0;
      if (opCase_ == OpOneofCase.SetCoreExports) {
        // Each case adds its one-byte tag plus the payload size from ComputeMessageSize, which
        // includes the payload's own varint length prefix. For example, a SetCoreExports body of 3
        // bytes counts 1 + (1 + 3) = 5.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(SetCoreExports);
      }
      if (opCase_ == OpOneofCase.SetCoreImports) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(SetCoreImports);
      }
      if (opCase_ == OpOneofCase.WebUsersSeed) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(WebUsersSeed);
      }
      if (opCase_ == OpOneofCase.WebUserSetPassword) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(WebUserSetPassword);
      }
      if (opCase_ == OpOneofCase.WebUserCreate) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(WebUserCreate);
      }
      if (opCase_ == OpOneofCase.WebUserReset) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(WebUserReset);
      }
      if (opCase_ == OpOneofCase.WebUserDelete) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(WebUserDelete);
      }
      if (opCase_ == OpOneofCase.SetCoreConfiguration) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(SetCoreConfiguration);
      }
      if (opCase_ == OpOneofCase.SetFailoverGroup) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(SetFailoverGroup);
      }
      if (opCase_ == OpOneofCase.RemoveFailoverGroup) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(RemoveFailoverGroup);
      }
      if (opCase_ == OpOneofCase.FailoverActivate) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(FailoverActivate);
      }
      if (opCase_ == OpOneofCase.ReportStandby) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ReportStandby);
      }
      if (opCase_ == OpOneofCase.WebUserUpdate) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(WebUserUpdate);
      }
      if (opCase_ == OpOneofCase.WebRolesSet) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(WebRolesSet);
      }
      if (opCase_ == OpOneofCase.WebRolesRemove) {
        // Fields 16 to 24 use two-byte tags, as the 130, 1 pair in InternalWriteTo shows, so these
        // branches add 2 instead of 1.
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(WebRolesRemove);
      }
      if (opCase_ == OpOneofCase.SetClientRouting) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SetClientRouting);
      }
      if (opCase_ == OpOneofCase.SetPanelCredentials) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SetPanelCredentials);
      }
      if (opCase_ == OpOneofCase.SetPanelSessions) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SetPanelSessions);
      }
      if (opCase_ == OpOneofCase.SetCoreSecurity) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SetCoreSecurity);
      }
      if (opCase_ == OpOneofCase.SetMemberIdentity) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SetMemberIdentity);
      }
      if (opCase_ == OpOneofCase.SetCoreRuntime) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SetCoreRuntime);
      }
      if (opCase_ == OpOneofCase.SetCoreKeyStates) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SetCoreKeyStates);
      }
      if (opCase_ == OpOneofCase.SetCoreAudioEncryption) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SetCoreAudioEncryption);
      }
      if (Magic != 0) {
        // One tag byte (125) plus four fixed bytes, so any non-zero Magic costs 5 bytes, whether
        // it is 1 or the largest uint.
        size += 1 + 4;
      }
      if (_unknownFields != null) {
        // Unknown fields report their own encoded size, matching the bytes they append at the end
        // of InternalWriteTo.
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(MeshEntry other) {
      // Merging from null changes nothing.
      if (other == null) {
        return;
      }
      // Only a non-zero Magic overwrites, so merging an entry whose Magic is 0 cannot reset a
      // value already set here.
      if (other.Magic != 0) {
        Magic = other.Magic;
      }
      // If other holds no case, this entry's case and payload are left as they are.
      switch (other.OpCase) {
        case OpOneofCase.SetCoreExports:
          // The getter returns null both when this entry has no case and when it holds a different
          // one. In either situation a fresh payload is assigned, and the setter discards the
          // previous case. Only when both sides hold the same case does the merge go field by
          // field into the existing payload.
          if (SetCoreExports == null) {
            SetCoreExports = new global::ValbeLia.Protos.SetCoreExports();
          }
          // The payload this entry already held is modified in place rather than replaced, so code
          // holding a reference to it sees the merged values.
          SetCoreExports.MergeFrom(other.SetCoreExports);
          break;
        case OpOneofCase.SetCoreImports:
          if (SetCoreImports == null) {
            SetCoreImports = new global::ValbeLia.Protos.SetCoreImports();
          }
          SetCoreImports.MergeFrom(other.SetCoreImports);
          break;
        case OpOneofCase.WebUsersSeed:
          if (WebUsersSeed == null) {
            WebUsersSeed = new global::ValbeLia.Protos.WebUsersSeed();
          }
          WebUsersSeed.MergeFrom(other.WebUsersSeed);
          break;
        case OpOneofCase.WebUserSetPassword:
          if (WebUserSetPassword == null) {
            WebUserSetPassword = new global::ValbeLia.Protos.WebUserSetPassword();
          }
          WebUserSetPassword.MergeFrom(other.WebUserSetPassword);
          break;
        case OpOneofCase.WebUserCreate:
          if (WebUserCreate == null) {
            WebUserCreate = new global::ValbeLia.Protos.WebUserCreate();
          }
          WebUserCreate.MergeFrom(other.WebUserCreate);
          break;
        case OpOneofCase.WebUserReset:
          if (WebUserReset == null) {
            WebUserReset = new global::ValbeLia.Protos.WebUserReset();
          }
          WebUserReset.MergeFrom(other.WebUserReset);
          break;
        case OpOneofCase.WebUserDelete:
          if (WebUserDelete == null) {
            WebUserDelete = new global::ValbeLia.Protos.WebUserDelete();
          }
          WebUserDelete.MergeFrom(other.WebUserDelete);
          break;
        case OpOneofCase.SetCoreConfiguration:
          if (SetCoreConfiguration == null) {
            SetCoreConfiguration = new global::ValbeLia.Protos.SetCoreConfiguration();
          }
          SetCoreConfiguration.MergeFrom(other.SetCoreConfiguration);
          break;
        case OpOneofCase.SetFailoverGroup:
          if (SetFailoverGroup == null) {
            SetFailoverGroup = new global::ValbeLia.Protos.SetFailoverGroup();
          }
          SetFailoverGroup.MergeFrom(other.SetFailoverGroup);
          break;
        case OpOneofCase.RemoveFailoverGroup:
          if (RemoveFailoverGroup == null) {
            RemoveFailoverGroup = new global::ValbeLia.Protos.RemoveFailoverGroup();
          }
          RemoveFailoverGroup.MergeFrom(other.RemoveFailoverGroup);
          break;
        case OpOneofCase.FailoverActivate:
          if (FailoverActivate == null) {
            FailoverActivate = new global::ValbeLia.Protos.FailoverActivate();
          }
          FailoverActivate.MergeFrom(other.FailoverActivate);
          break;
        case OpOneofCase.ReportStandby:
          if (ReportStandby == null) {
            ReportStandby = new global::ValbeLia.Protos.ReportStandby();
          }
          ReportStandby.MergeFrom(other.ReportStandby);
          break;
        case OpOneofCase.WebUserUpdate:
          if (WebUserUpdate == null) {
            WebUserUpdate = new global::ValbeLia.Protos.WebUserUpdate();
          }
          WebUserUpdate.MergeFrom(other.WebUserUpdate);
          break;
        case OpOneofCase.WebRolesSet:
          if (WebRolesSet == null) {
            WebRolesSet = new global::ValbeLia.Protos.WebRolesSet();
          }
          WebRolesSet.MergeFrom(other.WebRolesSet);
          break;
        case OpOneofCase.WebRolesRemove:
          if (WebRolesRemove == null) {
            WebRolesRemove = new global::ValbeLia.Protos.WebRolesRemove();
          }
          WebRolesRemove.MergeFrom(other.WebRolesRemove);
          break;
        case OpOneofCase.SetClientRouting:
          if (SetClientRouting == null) {
            SetClientRouting = new global::ValbeLia.Protos.SetClientRouting();
          }
          SetClientRouting.MergeFrom(other.SetClientRouting);
          break;
        case OpOneofCase.SetPanelCredentials:
          if (SetPanelCredentials == null) {
            SetPanelCredentials = new global::ValbeLia.Protos.SetPanelCredentials();
          }
          SetPanelCredentials.MergeFrom(other.SetPanelCredentials);
          break;
        case OpOneofCase.SetPanelSessions:
          if (SetPanelSessions == null) {
            SetPanelSessions = new global::ValbeLia.Protos.SetPanelSessions();
          }
          SetPanelSessions.MergeFrom(other.SetPanelSessions);
          break;
        case OpOneofCase.SetCoreSecurity:
          if (SetCoreSecurity == null) {
            SetCoreSecurity = new global::ValbeLia.Protos.SetCoreSecurity();
          }
          SetCoreSecurity.MergeFrom(other.SetCoreSecurity);
          break;
        case OpOneofCase.SetMemberIdentity:
          if (SetMemberIdentity == null) {
            SetMemberIdentity = new global::ValbeLia.Protos.SetMemberIdentity();
          }
          SetMemberIdentity.MergeFrom(other.SetMemberIdentity);
          break;
        case OpOneofCase.SetCoreRuntime:
          if (SetCoreRuntime == null) {
            SetCoreRuntime = new global::ValbeLia.Protos.SetCoreRuntime();
          }
          SetCoreRuntime.MergeFrom(other.SetCoreRuntime);
          break;
        case OpOneofCase.SetCoreKeyStates:
          if (SetCoreKeyStates == null) {
            SetCoreKeyStates = new global::ValbeLia.Protos.SetCoreKeyStates();
          }
          SetCoreKeyStates.MergeFrom(other.SetCoreKeyStates);
          break;
        case OpOneofCase.SetCoreAudioEncryption:
          if (SetCoreAudioEncryption == null) {
            SetCoreAudioEncryption = new global::ValbeLia.Protos.SetCoreAudioEncryption();
          }
          SetCoreAudioEncryption.MergeFrom(other.SetCoreAudioEncryption);
          break;
      }

      // Unknown fields from other are added to this entry's set, and a null set on either side is
      // handled by the helper.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // ReadRawMessage leads into InternalMergeFrom through the IBufferMessage interface. Because
      // this is a merge, values already present are combined with or replaced by what is read, as
      // described there.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop. Each tag arrives as its
      // full varint value, so a two-byte tag such as 130, 1 shows up here as the single number
      // 130.
      while ((tag = input.ReadTag()) != 0) {
        // Wire type 4 marks the end of a group. Returning here makes this message's fields stop at
        // that closing tag when it is read as a group.
        if ((tag & 7) == 4) {
          return;
        }
        switch(tag) {
          // Unrecognised tags are stored instead of rejected. This includes a known field number
          // arriving with an unexpected wire type: field 15 sent as a varint has tag 15 << 3 | 0 =
          // 120, not 125, so it lands in _unknownFields and Magic stays unchanged.
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // A fresh builder is made for each occurrence of the tag. If the same case is already
            // live, its content is merged in first, so repeated occurrences of one field
            // accumulate instead of the last one replacing the rest.
            global::ValbeLia.Protos.SetCoreExports subBuilder = new global::ValbeLia.Protos.SetCoreExports();
            if (opCase_ == OpOneofCase.SetCoreExports) {
              subBuilder.MergeFrom(SetCoreExports);
            }
            // ReadMessage consumes the varint length and parses exactly that many bytes into the
            // builder.
            input.ReadMessage(subBuilder);
            // Assigning through the setter switches opCase_ as well, so a different case that was
            // live before this tag is dropped. The last case seen on the wire wins.
            SetCoreExports = subBuilder;
            break;
          }
          case 18: {
            global::ValbeLia.Protos.SetCoreImports subBuilder = new global::ValbeLia.Protos.SetCoreImports();
            if (opCase_ == OpOneofCase.SetCoreImports) {
              subBuilder.MergeFrom(SetCoreImports);
            }
            input.ReadMessage(subBuilder);
            SetCoreImports = subBuilder;
            break;
          }
          case 26: {
            global::ValbeLia.Protos.WebUsersSeed subBuilder = new global::ValbeLia.Protos.WebUsersSeed();
            if (opCase_ == OpOneofCase.WebUsersSeed) {
              subBuilder.MergeFrom(WebUsersSeed);
            }
            input.ReadMessage(subBuilder);
            WebUsersSeed = subBuilder;
            break;
          }
          case 34: {
            global::ValbeLia.Protos.WebUserSetPassword subBuilder = new global::ValbeLia.Protos.WebUserSetPassword();
            if (opCase_ == OpOneofCase.WebUserSetPassword) {
              subBuilder.MergeFrom(WebUserSetPassword);
            }
            input.ReadMessage(subBuilder);
            WebUserSetPassword = subBuilder;
            break;
          }
          case 42: {
            global::ValbeLia.Protos.WebUserCreate subBuilder = new global::ValbeLia.Protos.WebUserCreate();
            if (opCase_ == OpOneofCase.WebUserCreate) {
              subBuilder.MergeFrom(WebUserCreate);
            }
            input.ReadMessage(subBuilder);
            WebUserCreate = subBuilder;
            break;
          }
          case 50: {
            global::ValbeLia.Protos.WebUserReset subBuilder = new global::ValbeLia.Protos.WebUserReset();
            if (opCase_ == OpOneofCase.WebUserReset) {
              subBuilder.MergeFrom(WebUserReset);
            }
            input.ReadMessage(subBuilder);
            WebUserReset = subBuilder;
            break;
          }
          case 58: {
            global::ValbeLia.Protos.WebUserDelete subBuilder = new global::ValbeLia.Protos.WebUserDelete();
            if (opCase_ == OpOneofCase.WebUserDelete) {
              subBuilder.MergeFrom(WebUserDelete);
            }
            input.ReadMessage(subBuilder);
            WebUserDelete = subBuilder;
            break;
          }
          case 66: {
            global::ValbeLia.Protos.SetCoreConfiguration subBuilder = new global::ValbeLia.Protos.SetCoreConfiguration();
            if (opCase_ == OpOneofCase.SetCoreConfiguration) {
              subBuilder.MergeFrom(SetCoreConfiguration);
            }
            input.ReadMessage(subBuilder);
            SetCoreConfiguration = subBuilder;
            break;
          }
          case 74: {
            global::ValbeLia.Protos.SetFailoverGroup subBuilder = new global::ValbeLia.Protos.SetFailoverGroup();
            if (opCase_ == OpOneofCase.SetFailoverGroup) {
              subBuilder.MergeFrom(SetFailoverGroup);
            }
            input.ReadMessage(subBuilder);
            SetFailoverGroup = subBuilder;
            break;
          }
          case 82: {
            global::ValbeLia.Protos.RemoveFailoverGroup subBuilder = new global::ValbeLia.Protos.RemoveFailoverGroup();
            if (opCase_ == OpOneofCase.RemoveFailoverGroup) {
              subBuilder.MergeFrom(RemoveFailoverGroup);
            }
            input.ReadMessage(subBuilder);
            RemoveFailoverGroup = subBuilder;
            break;
          }
          case 90: {
            global::ValbeLia.Protos.FailoverActivate subBuilder = new global::ValbeLia.Protos.FailoverActivate();
            if (opCase_ == OpOneofCase.FailoverActivate) {
              subBuilder.MergeFrom(FailoverActivate);
            }
            input.ReadMessage(subBuilder);
            FailoverActivate = subBuilder;
            break;
          }
          case 98: {
            global::ValbeLia.Protos.ReportStandby subBuilder = new global::ValbeLia.Protos.ReportStandby();
            if (opCase_ == OpOneofCase.ReportStandby) {
              subBuilder.MergeFrom(ReportStandby);
            }
            input.ReadMessage(subBuilder);
            ReportStandby = subBuilder;
            break;
          }
          case 106: {
            global::ValbeLia.Protos.WebUserUpdate subBuilder = new global::ValbeLia.Protos.WebUserUpdate();
            if (opCase_ == OpOneofCase.WebUserUpdate) {
              subBuilder.MergeFrom(WebUserUpdate);
            }
            input.ReadMessage(subBuilder);
            WebUserUpdate = subBuilder;
            break;
          }
          case 114: {
            global::ValbeLia.Protos.WebRolesSet subBuilder = new global::ValbeLia.Protos.WebRolesSet();
            if (opCase_ == OpOneofCase.WebRolesSet) {
              subBuilder.MergeFrom(WebRolesSet);
            }
            input.ReadMessage(subBuilder);
            WebRolesSet = subBuilder;
            break;
          }
          case 125: {
            // A repeated Magic tag simply overwrites, so the last value read wins. Unlike
            // MergeFrom(MeshEntry), a zero read from the wire is stored as it is.
            Magic = input.ReadFixed32();
            break;
          }
          case 130: {
            // Tag 130 is field 16 with wire type 2, the first case whose tag needed two bytes on
            // the wire.
            global::ValbeLia.Protos.WebRolesRemove subBuilder = new global::ValbeLia.Protos.WebRolesRemove();
            if (opCase_ == OpOneofCase.WebRolesRemove) {
              subBuilder.MergeFrom(WebRolesRemove);
            }
            input.ReadMessage(subBuilder);
            WebRolesRemove = subBuilder;
            break;
          }
          case 138: {
            global::ValbeLia.Protos.SetClientRouting subBuilder = new global::ValbeLia.Protos.SetClientRouting();
            if (opCase_ == OpOneofCase.SetClientRouting) {
              subBuilder.MergeFrom(SetClientRouting);
            }
            input.ReadMessage(subBuilder);
            SetClientRouting = subBuilder;
            break;
          }
          case 146: {
            global::ValbeLia.Protos.SetPanelCredentials subBuilder = new global::ValbeLia.Protos.SetPanelCredentials();
            if (opCase_ == OpOneofCase.SetPanelCredentials) {
              subBuilder.MergeFrom(SetPanelCredentials);
            }
            input.ReadMessage(subBuilder);
            SetPanelCredentials = subBuilder;
            break;
          }
          case 154: {
            global::ValbeLia.Protos.SetPanelSessions subBuilder = new global::ValbeLia.Protos.SetPanelSessions();
            if (opCase_ == OpOneofCase.SetPanelSessions) {
              subBuilder.MergeFrom(SetPanelSessions);
            }
            input.ReadMessage(subBuilder);
            SetPanelSessions = subBuilder;
            break;
          }
          case 162: {
            global::ValbeLia.Protos.SetCoreSecurity subBuilder = new global::ValbeLia.Protos.SetCoreSecurity();
            if (opCase_ == OpOneofCase.SetCoreSecurity) {
              subBuilder.MergeFrom(SetCoreSecurity);
            }
            input.ReadMessage(subBuilder);
            SetCoreSecurity = subBuilder;
            break;
          }
          case 170: {
            global::ValbeLia.Protos.SetMemberIdentity subBuilder = new global::ValbeLia.Protos.SetMemberIdentity();
            if (opCase_ == OpOneofCase.SetMemberIdentity) {
              subBuilder.MergeFrom(SetMemberIdentity);
            }
            input.ReadMessage(subBuilder);
            SetMemberIdentity = subBuilder;
            break;
          }
          case 178: {
            global::ValbeLia.Protos.SetCoreRuntime subBuilder = new global::ValbeLia.Protos.SetCoreRuntime();
            if (opCase_ == OpOneofCase.SetCoreRuntime) {
              subBuilder.MergeFrom(SetCoreRuntime);
            }
            input.ReadMessage(subBuilder);
            SetCoreRuntime = subBuilder;
            break;
          }
          case 186: {
            global::ValbeLia.Protos.SetCoreKeyStates subBuilder = new global::ValbeLia.Protos.SetCoreKeyStates();
            if (opCase_ == OpOneofCase.SetCoreKeyStates) {
              subBuilder.MergeFrom(SetCoreKeyStates);
            }
            input.ReadMessage(subBuilder);
            SetCoreKeyStates = subBuilder;
            break;
          }
          case 194: {
            global::ValbeLia.Protos.SetCoreAudioEncryption subBuilder = new global::ValbeLia.Protos.SetCoreAudioEncryption();
            if (opCase_ == OpOneofCase.SetCoreAudioEncryption) {
              subBuilder.MergeFrom(SetCoreAudioEncryption);
            }
            input.ReadMessage(subBuilder);
            // As with every case, the assignment happens only after the payload has been read. If
            // ReadMessage throws, op_ and opCase_ still describe the case that was live before
            // this tag.
            SetCoreAudioEncryption = subBuilder;
            break;
          }
        }
      }
    }

    #region Nested types
    /// <summary>
    /// Names which payload the oneof holds. Each value equals that payload's wire field number, and
    /// there is no member 15 because that number belongs to Magic.
    /// </summary>
    public enum OpOneofCase {
      /// <summary>
      /// None is the default of opCase_ and means op_ is null. It is the state after construction,
      /// after ClearOp, and after assigning null to any case property.
      /// </summary>
      None = 0,
      SetCoreExports = 1,
      SetCoreImports = 2,
      WebUsersSeed = 3,
      WebUserSetPassword = 4,
      WebUserCreate = 5,
      WebUserReset = 6,
      WebUserDelete = 7,
      SetCoreConfiguration = 8,
      SetFailoverGroup = 9,
      RemoveFailoverGroup = 10,
      FailoverActivate = 11,
      ReportStandby = 12,
      WebUserUpdate = 13,
      WebRolesSet = 14,
      /// <summary>
      /// The numbering skips from 14 to 16, matching the field numbers, so casting OpCase to int
      /// still yields the field number.
      /// </summary>
      WebRolesRemove = 16,
      SetClientRouting = 17,
      SetPanelCredentials = 18,
      SetPanelSessions = 19,
      SetCoreSecurity = 20,
      SetMemberIdentity = 21,
      SetCoreRuntime = 22,
      SetCoreKeyStates = 23,
      SetCoreAudioEncryption = 24,
    }

    #endregion

  }

  #endregion


}

#endregion Designer generated code
