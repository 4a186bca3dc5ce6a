/*
 * Defines two protobuf message types on the Google.Protobuf buffer path: WriteTo hands the message
 * to the output stream, which calls back into InternalWriteTo, and MergeFrom(CodedInputStream)
 * hands it to the input stream, which calls back into InternalMergeFrom. Any scalar or string
 * field that holds its default (zero, Noaction, empty string, false) is skipped on write, ignored
 * by merge and left out of the hash, so an unset field and one set to its default look the same.
 * CalculateSize must stay in step with InternalWriteTo field for field, or the bytes written will
 * not match the size reserved for them. Tags that no case matches are kept in _unknownFields and
 * written back out, so a round trip keeps data this code does not model.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;

namespace ValbeLia.Protos
{
  /// <summary>
  /// The debugger shows the ToString result, the JSON diagnostic text, without surrounding quotes
  /// because of the nq specifier.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
  public sealed class CreateSigningRequestResponse : pb::IMessage<CreateSigningRequestResponse>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Holds fields read from the wire whose tag no case matches; it stays null until the first
    /// such field arrives, which is why every direct use checks for null and the rest go through
    /// UnknownFieldSet static helpers that accept a null set.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>Field number for the "UserData" field.</summary>
    public const int UserDataFieldNumber = 1;
    private int userData_;

    /// <summary>Field number for the "Status" field.</summary>
    public const int StatusFieldNumber = 2;
    /// <summary>
    /// Noaction is the value treated as absent: the write, size, merge and hash code all skip the
    /// field when it holds Noaction, so it never appears on the wire.
    /// </summary>
    private global::ValbeLia.Protos.AudioActionStatus status_ = global::ValbeLia.Protos.AudioActionStatus.Noaction;

    /// <summary>Field number for the "Error" field.</summary>
    public const int ErrorFieldNumber = 3;
    /// <summary>
    /// Strings start as empty rather than null, so the Length checks in the write, size, merge and
    /// hash code never meet null; the setters keep that rule by rejecting null.
    /// </summary>
    private string error_ = "";

    /// <summary>Field number for the "CsrPem" field.</summary>
    public const int CsrPemFieldNumber = 4;
    private string csrPem_ = "";

    /// <summary>Field number for the "CoreUri" field.</summary>
    public const int CoreUriFieldNumber = 5;
    private string coreUri_ = "";

    /// <summary>
    /// One shared parser whose factory builds an empty message for each parse; Parser exposes it,
    /// for example Parser.ParseFrom(bytes).
    /// </summary>
    private static readonly pb::MessageParser<CreateSigningRequestResponse> _parser = new pb::MessageParser<CreateSigningRequestResponse>(() => new CreateSigningRequestResponse());

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CreateSigningRequestResponse> Parser { get { return _parser; } }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::Reflection.MessageDescriptor Descriptor {
      // The descriptor is looked up by its position in the file descriptor's message list, so the
      // index must match the message order there; if it does not, reflection and the JSON text
      // from ToString describe the wrong type.
      get { return global::ValbeLia.Protos.CertificatesReflection.Descriptor.MessageTypes[5]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pb::Reflection.MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CreateSigningRequestResponse() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CreateSigningRequestResponse(CreateSigningRequestResponse other) : this() {
      userData_ = other.userData_;
      status_ = other.status_;
      error_ = other.error_;
      csrPem_ = other.csrPem_;
      coreUri_ = other.coreUri_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CreateSigningRequestResponse Clone() {
      // Returns an independent copy built by the copy constructor, so changes to the clone do not
      // reach this instance.
      return new CreateSigningRequestResponse(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int UserData {
      get { return userData_; }
      set {
        userData_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.AudioActionStatus Status {
      get { return status_; }
      set {
        status_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Error {
      get { return error_; }
      set {
        // CheckNotNull throws ArgumentNullException on null; to clear the field, assign an empty
        // string instead.
        error_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string CsrPem {
      get { return csrPem_; }
      set {
        csrPem_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string CoreUri {
      get { return coreUri_; }
      set {
        coreUri_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CreateSigningRequestResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CreateSigningRequestResponse other) {
      // Checks null first, then the same reference, then each field in turn; string != compares
      // the characters, not references.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (UserData != other.UserData) return false;
      if (Status != other.Status) return false;
      if (Error != other.Error) return false;
      if (CsrPem != other.CsrPem) return false;
      if (CoreUri != other.CoreUri) return false;
      // Binds to the static object.Equals, so two null unknown-field sets compare equal without a
      // null dereference.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in only the fields that hold non-default values, using the same
      // conditions as the write, so messages that Equals treats as equal get equal hashes; a
      // message whose fields all hold their defaults hashes to 1.
      int hash = 1;
      if (UserData != 0) hash ^= UserData.GetHashCode();
      if (Status != global::ValbeLia.Protos.AudioActionStatus.Noaction) hash ^= Status.GetHashCode();
      if (Error.Length != 0) hash ^= Error.GetHashCode();
      if (CsrPem.Length != 0) hash ^= CsrPem.GetHashCode();
      if (CoreUri.Length != 0) hash ^= CoreUri.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage ends up calling InternalWriteTo with a WriteContext; use this entry point
      // rather than calling that method directly.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Each tag is (field number << 3) | wire type: 8 is field 1 as varint, 16 is field 2 as
      // varint, and 26, 34 and 42 are fields 3, 4 and 5 length-delimited, for example 26 = (3 <<
      // 3) | 2. Fields are written in ascending field-number order.
      if (UserData != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(UserData);
      }
      if (Status != global::ValbeLia.Protos.AudioActionStatus.Noaction) {
        output.WriteRawTag(16);
        // The enum goes out as its integer value in varint form, the same encoding as an int32.
        output.WriteEnum((int) Status);
      }
      if (Error.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(Error);
      }
      if (CsrPem.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(CsrPem);
      }
      if (CoreUri.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(CoreUri);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Each present field costs one tag byte, because every tag here is below 128 and fits in one
      // varint byte, plus its payload; for example UserData = 300 adds 1 + 2 = 3 bytes, and Error
      // = "abc" adds 1 + (1 length byte + 3) = 5.
      int size = 0;
      if (UserData != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(UserData);
      }
      if (Status != global::ValbeLia.Protos.AudioActionStatus.Noaction) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Status);
      }
      if (Error.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Error);
      }
      if (CsrPem.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(CsrPem);
      }
      if (CoreUri.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(CoreUri);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CreateSigningRequestResponse other) {
      // A null source is a no-op. Scalar and string fields are overwritten only when the source
      // holds a non-default value, so a merge can never reset a field back to 0, Noaction or an
      // empty string.
      if (other == null) {
        return;
      }
      if (other.UserData != 0) {
        UserData = other.UserData;
      }
      if (other.Status != global::ValbeLia.Protos.AudioActionStatus.Noaction) {
        Status = other.Status;
      }
      if (other.Error.Length != 0) {
        Error = other.Error;
      }
      if (other.CsrPem.Length != 0) {
        CsrPem = other.CsrPem;
      }
      if (other.CoreUri.Length != 0) {
        CoreUri = other.CoreUri;
      }
      // The unknown-field sets are combined rather than replaced; the helper accepts a null on
      // either side.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Fields read from the stream are merged into the values already present, so parse into a
      // fresh instance, as Parser does, to get exactly what was sent.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or the current length limit, which ends the
      // loop.
      while ((tag = input.ReadTag()) != 0) {
        // Wire type 4 closes a group; returning here leaves that tag for the enclosing group
        // reader to handle.
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }
        switch(tag) {
          default:
            // A tag that no case matches is stored rather than rejected. This includes a known
            // field number sent with another wire type, for example tag 10, which is field 1 sent
            // as length-delimited.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            // When a field occurs more than once, each read overwrites the last, so the final
            // occurrence wins.
            UserData = input.ReadInt32();
            break;
          }
          case 16: {
            // ReadEnum returns the raw integer, and the cast keeps values that AudioActionStatus
            // does not define instead of rejecting them.
            Status = (global::ValbeLia.Protos.AudioActionStatus) input.ReadEnum();
            break;
          }
          case 26: {
            Error = input.ReadString();
            break;
          }
          case 34: {
            CsrPem = input.ReadString();
            break;
          }
          case 42: {
            CoreUri = input.ReadString();
            break;
          }
        }
      }
    }
  }

  #region Messages
  /// <summary>
  /// Same pattern as the message above, with the same first three fields, plus a repeated string
  /// field, a nested message tracked by null, a second string and a bool.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
  public sealed class CertificateActionResponse : pb::IMessage<CertificateActionResponse>
      , pb::IBufferMessage
  {
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>Field number for the "UserData" field.</summary>
    public const int UserDataFieldNumber = 1;
    private int userData_;

    /// <summary>Field number for the "Status" field.</summary>
    public const int StatusFieldNumber = 2;
    /// <summary>
    /// As in the first message, Noaction means absent and is never written.
    /// </summary>
    private global::ValbeLia.Protos.AudioActionStatus status_ = global::ValbeLia.Protos.AudioActionStatus.Noaction;

    /// <summary>Field number for the "Error" field.</summary>
    public const int ErrorFieldNumber = 3;
    private string error_ = "";

    /// <summary>Field number for the "Warnings" field.</summary>
    public const int WarningsFieldNumber = 4;
    /// <summary>
    /// The codec fixes the tag each list element is written with, 34 = (4 &lt;&lt; 3) | 2; it must
    /// agree with WarningsFieldNumber and with case 34 in InternalMergeFrom.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_warnings_codec
        = pb::FieldCodec.ForString(34);
    /// <summary>
    /// Readonly, and Warnings has only a getter, so callers edit the list in place; it is never
    /// null, and the copy constructor replaces it with a clone.
    /// </summary>
    private readonly pbc::RepeatedField<string> warnings_ = new pbc::RepeatedField<string>();

    /// <summary>Field number for the "CertificateStatus" field.</summary>
    public const int CertificateStatusFieldNumber = 5;
    /// <summary>
    /// Null means the nested field is absent. Unlike the scalar fields, presence is tracked by the
    /// reference, so an empty nested message is still written as its tag plus a zero length.
    /// </summary>
    private global::ValbeLia.Protos.CertificateStatus certificateStatus_;

    /// <summary>Field number for the "CaCertificatePem" field.</summary>
    public const int CaCertificatePemFieldNumber = 6;
    private string caCertificatePem_ = "";

    /// <summary>Field number for the "Restarting" field.</summary>
    public const int RestartingFieldNumber = 7;
    private bool restarting_;

    /// <summary>Field number for the "RestartError" field.</summary>
    public const int RestartErrorFieldNumber = 8;
    private string restartError_ = "";

    private static readonly pb::MessageParser<CertificateActionResponse> _parser = new pb::MessageParser<CertificateActionResponse>(() => new CertificateActionResponse());

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CertificateActionResponse> Parser { get { return _parser; } }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::Reflection.MessageDescriptor Descriptor {
      get { return global::ValbeLia.Protos.CertificatesReflection.Descriptor.MessageTypes[6]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pb::Reflection.MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CertificateActionResponse() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CertificateActionResponse(CertificateActionResponse other) : this() {
      userData_ = other.userData_;
      status_ = other.status_;
      error_ = other.error_;
      // The list and the nested message are cloned rather than shared, so edits to the copy do not
      // reach the source.
      warnings_ = other.warnings_.Clone();
      certificateStatus_ = other.certificateStatus_ != null ? other.certificateStatus_.Clone() : null;
      caCertificatePem_ = other.caCertificatePem_;
      restarting_ = other.restarting_;
      restartError_ = other.restartError_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CertificateActionResponse Clone() {
      return new CertificateActionResponse(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int UserData {
      get { return userData_; }
      set {
        userData_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.AudioActionStatus Status {
      get { return status_; }
      set {
        status_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Error {
      get { return error_; }
      set {
        error_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<string> Warnings {
      get { return warnings_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ValbeLia.Protos.CertificateStatus CertificateStatus {
      get { return certificateStatus_; }
      set {
        certificateStatus_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string CaCertificatePem {
      get { return caCertificatePem_; }
      set {
        caCertificatePem_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Restarting {
      get { return restarting_; }
      set {
        restarting_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string RestartError {
      get { return restartError_; }
      set {
        restartError_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CertificateActionResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CertificateActionResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (UserData != other.UserData) return false;
      if (Status != other.Status) return false;
      if (Error != other.Error) return false;
      // RepeatedField equality compares the count and then each element in order, so the same
      // warnings in a different order are not equal.
      if(!warnings_.Equals(other.warnings_)) return false;
      // object.Equals treats two nulls as equal and otherwise defers to CertificateStatus.Equals.
      if (!object.Equals(CertificateStatus, other.CertificateStatus)) return false;
      if (CaCertificatePem != other.CaCertificatePem) return false;
      if (Restarting != other.Restarting) return false;
      if (RestartError != other.RestartError) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (UserData != 0) hash ^= UserData.GetHashCode();
      if (Status != global::ValbeLia.Protos.AudioActionStatus.Noaction) hash ^= Status.GetHashCode();
      if (Error.Length != 0) hash ^= Error.GetHashCode();
      // The list's hash is always mixed in, even when the list is empty.
      hash ^= warnings_.GetHashCode();
      if (certificateStatus_ != null) hash ^= CertificateStatus.GetHashCode();
      if (CaCertificatePem.Length != 0) hash ^= CaCertificatePem.GetHashCode();
      if (Restarting != false) hash ^= Restarting.GetHashCode();
      if (RestartError.Length != 0) hash ^= RestartError.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (UserData != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(UserData);
      }
      if (Status != global::ValbeLia.Protos.AudioActionStatus.Noaction) {
        output.WriteRawTag(16);
        output.WriteEnum((int) Status);
      }
      if (Error.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(Error);
      }
      // Each warning is written as its own tag-34 record, in list order; an empty list writes
      // nothing.
      warnings_.WriteTo(ref output, _repeated_warnings_codec);
      if (certificateStatus_ != null) {
        output.WriteRawTag(42);
        // WriteMessage writes a length prefix and then the nested message's fields.
        output.WriteMessage(CertificateStatus);
      }
      if (CaCertificatePem.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(CaCertificatePem);
      }
      if (Restarting != false) {
        output.WriteRawTag(56);
        output.WriteBool(Restarting);
      }
      if (RestartError.Length != 0) {
        output.WriteRawTag(66);
        output.WriteString(RestartError);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (UserData != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(UserData);
      }
      if (Status != global::ValbeLia.Protos.AudioActionStatus.Noaction) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Status);
      }
      if (Error.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Error);
      }
      size += warnings_.CalculateSize(_repeated_warnings_codec);
      if (certificateStatus_ != null) {
        // ComputeMessageSize includes the nested message's length prefix, matching what
        // WriteMessage emits.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(CertificateStatus);
      }
      if (CaCertificatePem.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(CaCertificatePem);
      }
      if (Restarting != false) {
        // A true bool costs one tag byte, 56 = (7 << 3) | 0, plus one byte for the value 1.
        size += 1 + 1;
      }
      if (RestartError.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(RestartError);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CertificateActionResponse other) {
      if (other == null) {
        return;
      }
      if (other.UserData != 0) {
        UserData = other.UserData;
      }
      if (other.Status != global::ValbeLia.Protos.AudioActionStatus.Noaction) {
        Status = other.Status;
      }
      if (other.Error.Length != 0) {
        Error = other.Error;
      }
      // The source's warnings are appended, not substituted; for example ["a"] merged with ["a",
      // "b"] gives ["a", "a", "b"].
      warnings_.Add(other.warnings_);
      if (other.certificateStatus_ != null) {
        // The nested message is created if missing and then merged field by field, not replaced,
        // so fields set only on this side survive.
        if (certificateStatus_ == null) {
          CertificateStatus = new global::ValbeLia.Protos.CertificateStatus();
        }
        CertificateStatus.MergeFrom(other.CertificateStatus);
      }
      if (other.CaCertificatePem.Length != 0) {
        CaCertificatePem = other.CaCertificatePem;
      }
      // A merge can set Restarting to true but never back to false.
      if (other.Restarting != false) {
        Restarting = other.Restarting;
      }
      if (other.RestartError.Length != 0) {
        RestartError = other.RestartError;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Goes through ReadRawMessage to InternalMergeFrom, merging into the current values.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute,
     global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            UserData = input.ReadInt32();
            break;
          }
          case 16: {
            Status = (global::ValbeLia.Protos.AudioActionStatus) input.ReadEnum();
            break;
          }
          case 26: {
            Error = input.ReadString();
            break;
          }
          case 34: {
            // AddEntriesFrom appends, so each tag-34 record adds one element in the order
            // received.
            warnings_.AddEntriesFrom(ref input, _repeated_warnings_codec);
            break;
          }
          case 42: {
            // Repeated occurrences of field 5 merge into the same nested instance instead of
            // replacing it, so later records add to fields set by earlier ones.
            if (certificateStatus_ == null) {
              CertificateStatus = new global::ValbeLia.Protos.CertificateStatus();
            }
            input.ReadMessage(CertificateStatus);
            break;
          }
          case 50: {
            CaCertificatePem = input.ReadString();
            break;
          }
          case 56: {
            // The value is read as a varint, and any nonzero value gives true.
            Restarting = input.ReadBool();
            break;
          }
          case 66: {
            RestartError = input.ReadString();
            break;
          }
        }
      }
    }
  }
  #endregion
}
