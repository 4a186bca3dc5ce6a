#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  /// <summary>Holder for reflection information generated from archer.proto</summary>
  public static class ArcherReflection {

    #region Descriptor
    /// <summary>File descriptor for archer.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The getter only returns the cached field and does no work of its own. The first touch of
      // any static member of this class runs the static constructor, so callers never see null
      // here. If that constructor threw, for example on malformed bytes or a type table that does
      // not match them, every later read fails with a TypeInitializationException wrapping the
      // original error, rather than returning a partial descriptor. Reading this property also
      // forces PermissionsReflection.Descriptor to be built first, because the constructor passes
      // it in as a dependency.
      get { return descriptor; }
    }
    /// <summary>
    /// The static constructor is the only place this field is assigned, so it holds one shared
    /// instance for the life of the process. Reads need no locking, because the runtime runs a type
    /// initializer exactly once and blocks other threads that touch the class until it completes.
    /// Callers get the same object on every read, so reference comparison against it is stable.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Steps run in a fixed order: decode the text into bytes, then build the descriptor and store
    /// it. The store happens only after building succeeds. Evaluating the arguments touches other
    /// types: the permissions descriptor, each message class's static Parser, and the typeof
    /// operands. Their initialization therefore happens inside this constructor, before the field
    /// is set.
    /// </summary>
    static ArcherReflection() {
      // The pieces are joined in order into one base64 string, and FromBase64String turns it into
      // the serialized descriptor bytes. Splitting the text into many literals does not change the
      // bytes, but reordering, dropping or editing any piece does. A piece with invalid base64
      // makes decoding throw FormatException. Hand edits that still decode would describe a schema
      // that no longer lines up with the type table below, because the two are matched by
      // position. Schema changes therefore have to update this text and the table together.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CgxhcmNoZXIucHJvdG8SDGF1ZGlvX3dvcmtlchoRcGVybWlzc2lvbnMucHJv",
            "dG8iLwoaR2V0QXJjaGVyRGV2aWNlSW5mb1JlcXVlc3QSEQoJdXNlcl9kYXRh",
            "GAEgASgFIrMBChtHZXRBcmNoZXJEZXZpY2VJbmZvUmVzcG9uc2USEQoJdXNl",
            "cl9kYXRhGAEgASgFEg0KBWJvYXJkGAIgASgJEhkKEWhhcmR3YXJlX3Jldmlz",
            "aW9uGAMgASgJEg0KBW1vZGVsGAQgASgJEg8KB29zX25hbWUYBSABKAkSEgoK",
            "b3NfdmVyc2lvbhgGIAEoCRITCgthY3RpdmVfc2xvdBgHIAEoBRIOCgZzZXJp",
            "YWwYCCABKAkieQoIR3Bpb0xpbmUSDAoEbmFtZRgBIAEoCRIuCglkaXJlY3Rp",
            "b24YAiABKA4yGy5hdWRpb193b3JrZXIuR3Bpb0RpcmVjdGlvbhINCgV2YWx1",
            "ZRgDIAEoCBIRCglhdmFpbGFibGUYBCABKAgSDQoFZXJyb3IYBSABKAkiKQoU",
            "TGlzdEdwaW9MaW5lc1JlcXVlc3QSEQoJdXNlcl9kYXRhGAEgASgFIlEKFUxp",
            "c3RHcGlvTGluZXNSZXNwb25zZRIRCgl1c2VyX2RhdGEYASABKAUSJQoFbGlu",
            "ZXMYAiADKAsyFi5hdWRpb193b3JrZXIuR3Bpb0xpbmUiRgoUU2V0R3Bpb091",
            "dHB1dFJlcXVlc3QSEQoJdXNlcl9kYXRhGAEgASgFEgwKBGxpbmUYAiABKAkS",
            "DQoFdmFsdWUYAyABKAgiRQoVU2V0R3Bpb091dHB1dFJlc3BvbnNlEhEKCXVz",
            "ZXJfZGF0YRgBIAEoBRIKCgJvaxgCIAEoCBINCgVlcnJvchgDIAEoCSJOChZQ",
            "dWxzZUdwaW9PdXRwdXRSZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRIMCgRs",
            "aW5lGAIgASgJEhMKC2R1cmF0aW9uX21zGAMgASgNIkcKF1B1bHNlR3Bpb091",
            "dHB1dFJlc3BvbnNlEhEKCXVzZXJfZGF0YRgBIAEoBRIKCgJvaxgCIAEoCBIN",
            "CgVlcnJvchgDIAEoCSIlChBXYXRjaEdwaW9SZXF1ZXN0EhEKCXVzZXJfZGF0",
            "YRgBIAEoBSJUCglHcGlvRXZlbnQSDAoEbGluZRgBIAEoCRINCgV2YWx1ZRgC",
            "IAEoCBIZChF0aW1lc3RhbXBfdW5peF9tcxgDIAEoAxIPCgdpbml0aWFsGAQg",
            "ASgIIn0KE0FuYWxvZ0lucHV0U2V0dGluZ3MSDQoFaW5wdXQYASABKA0SKwoE",
            "bW9kZRgCIAEoDjIdLmF1ZGlvX3dvcmtlci5BbmFsb2dJbnB1dE1vZGUSDwoH",
            "Z2Fpbl9kYhgDIAEoBRILCgNwYWQYBCABKAgSDAoEbXV0ZRgFIAEoCCJ6ChRB",
            "bmFsb2dPdXRwdXRTZXR0aW5ncxIOCgZvdXRwdXQYASABKA0SLAoEbW9kZRgC",
            "IAEoDjIeLmF1ZGlvX3dvcmtlci5BbmFsb2dPdXRwdXRNb2RlEhYKDmF0dGVu",
            "dWF0aW9uX2RiGAMgASgBEgwKBG11dGUYBCABKAgiLQoYR2V0QW5hbG9nU2V0",
            "dGluZ3NSZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBSKWAQoZR2V0QW5hbG9n",
            "U2V0dGluZ3NSZXNwb25zZRIRCgl1c2VyX2RhdGEYASABKAUSMQoGaW5wdXRz",
            "GAIgAygLMiEuYXVkaW9fd29ya2VyLkFuYWxvZ0lucHV0U2V0dGluZ3MSMwoH",
            "b3V0cHV0cxgDIAMoCzIiLmF1ZGlvX3dvcmtlci5BbmFsb2dPdXRwdXRTZXR0",
            "aW5ncyKVAQoYU2V0QW5hbG9nU2V0dGluZ3NSZXF1ZXN0EhEKCXVzZXJfZGF0",
            "YRgBIAEoBRIxCgZpbnB1dHMYAiADKAsyIS5hdWRpb193b3JrZXIuQW5hbG9n",
            "SW5wdXRTZXR0aW5ncxIzCgdvdXRwdXRzGAMgAygLMiIuYXVkaW9fd29ya2Vy",
            "LkFuYWxvZ091dHB1dFNldHRpbmdzIrEBChlTZXRBbmFsb2dTZXR0aW5nc1Jl",
            "c3BvbnNlEhEKCXVzZXJfZGF0YRgBIAEoBRIKCgJvaxgCIAEoCBINCgVlcnJv",
            "chgDIAEoCRIxCgZpbnB1dHMYBCADKAsyIS5hdWRpb193b3JrZXIuQW5hbG9n",
            "SW5wdXRTZXR0aW5ncxIzCgdvdXRwdXRzGAUgAygLMiIuYXVkaW9fd29ya2Vy",
            "LkFuYWxvZ091dHB1dFNldHRpbmdzInMKE0FyY2hlck5ldHdvcmtDb25maWcS",
            "LQoEbW9kZRgBIAEoDjIfLmF1ZGlvX3dvcmtlci5BcmNoZXJOZXR3b3JrTW9k",
            "ZRIPCgdhZGRyZXNzGAIgASgJEg8KB2dhdGV3YXkYAyABKAkSCwoDZG5zGAQg",
            "AygJIq8CChFBcmNoZXJOZXR3b3JrUG9ydBIRCglpbnRlcmZhY2UYASABKAkS",
            "MQoGY29uZmlnGAIgASgLMiEuYXVkaW9fd29ya2VyLkFyY2hlck5ldHdvcmtD",
            "b25maWcSMAoFc2F2ZWQYAyABKAsyIS5hdWRpb193b3JrZXIuQXJjaGVyTmV0",
            "d29ya0NvbmZpZxIPCgdwcmVzZW50GAQgASgIEg8KB2NhcnJpZXIYBSABKAgS",
            "EgoKc3BlZWRfbWJwcxgGIAEoBRILCgNtYWMYByABKAkSEQoJYWRkcmVzc2Vz",
            "GAggAygJEhQKDGxpdmVfZ2F0ZXdheRgJIAEoCRIQCghsaXZlX2RucxgKIAMo",
            "CRIPCgdwZW5kaW5nGAsgASgIEhMKC3JldmVydF9pbl9zGAwgASgFIiwKF0dl",
            "dEFyY2hlck5ldHdvcmtSZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBSJxChhH",
            "ZXRBcmNoZXJOZXR3b3JrUmVzcG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEi4K",
            "BXBvcnRzGAIgAygLMh8uYXVkaW9fd29ya2VyLkFyY2hlck5ldHdvcmtQb3J0",
            "EhIKCnBlcnNpc3RlbnQYAyABKAgiigEKF1NldEFyY2hlck5ldHdvcmtSZXF1",
            "ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRIRCglpbnRlcmZhY2UYAiABKAkSMQoG",
            "Y29uZmlnGAMgASgLMiEuYXVkaW9fd29ya2VyLkFyY2hlck5ldHdvcmtDb25m",
            "aWcSFgoOcmV2ZXJ0X2FmdGVyX3MYBCABKAUiXQoYU2V0QXJjaGVyTmV0d29y",
            "a1Jlc3BvbnNlEhEKCXVzZXJfZGF0YRgBIAEoBRIKCgJvaxgCIAEoCBINCgVl",
            "cnJvchgDIAEoCRITCgtyZXZlcnRfaW5fcxgEIAEoBSJDChtDb25maXJtQXJj",
            "aGVyTmV0d29ya1JlcXVlc3QSEQoJdXNlcl9kYXRhGAEgASgFEhEKCWludGVy",
            "ZmFjZRgCIAEoCSJMChxDb25maXJtQXJjaGVyTmV0d29ya1Jlc3BvbnNlEhEK",
            "CXVzZXJfZGF0YRgBIAEoBRIKCgJvaxgCIAEoCBINCgVlcnJvchgDIAEoCSJC",
            "ChpSZXZlcnRBcmNoZXJOZXR3b3JrUmVxdWVzdBIRCgl1c2VyX2RhdGEYASAB",
            "KAUSEQoJaW50ZXJmYWNlGAIgASgJIksKG1JldmVydEFyY2hlck5ldHdvcmtS",
            "ZXNwb25zZRIRCgl1c2VyX2RhdGEYASABKAUSCgoCb2sYAiABKAgSDQoFZXJy",
            "b3IYAyABKAkiLQoYR2V0RmlybXdhcmVTdGF0dXNSZXF1ZXN0EhEKCXVzZXJf",
            "ZGF0YRgBIAEoBSLtAQoZR2V0RmlybXdhcmVTdGF0dXNSZXNwb25zZRIRCgl1",
            "c2VyX2RhdGEYASABKAUSKgoFc3RhdGUYAiABKA4yGy5hdWRpb193b3JrZXIu",
            "RmlybXdhcmVTdGF0ZRIPCgdwZXJjZW50GAMgASgFEgwKBHN0ZXAYBCABKAkS",
            "DwoHbWVzc2FnZRgFIAEoCRISCgpvc192ZXJzaW9uGAYgASgJEhMKC2FjdGl2",
            "ZV9zbG90GAcgASgFEhEKCXVwbG9hZF9pZBgIIAEoCRIRCgltYXhfYnl0ZXMY",
            "CSABKAMSEgoKZnJlZV9ieXRlcxgKIAEoAyJpChVVcGxvYWRGaXJtd2FyZVJl",
            "cXVlc3QSEQoJdXNlcl9kYXRhGAEgASgFEgwKBHNpemUYAiABKAMSDgoGc2hh",
            "MjU2GAMgASgJEhEKCWZpbGVfbmFtZRgEIAEoCRIMCgRkYXRhGAUgASgMIlkK",
            "FlVwbG9hZEZpcm13YXJlUmVzcG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEgoK",
            "Am9rGAIgASgIEg0KBWVycm9yGAMgASgJEhEKCXVwbG9hZF9pZBgEIAEoCSI+",
            "ChZJbnN0YWxsRmlybXdhcmVSZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRIR",
            "Cgl1cGxvYWRfaWQYAiABKAkiRwoXSW5zdGFsbEZpcm13YXJlUmVzcG9uc2US",
            "EQoJdXNlcl9kYXRhGAEgASgFEgoKAm9rGAIgASgIEg0KBWVycm9yGAMgASgJ",
            "KmQKDUdwaW9EaXJlY3Rpb24SHgoaR1BJT19ESVJFQ1RJT05fVU5TUEVDSUZJ",
            "RUQQABIYChRHUElPX0RJUkVDVElPTl9JTlBVVBABEhkKFUdQSU9fRElSRUNU",
            "SU9OX09VVFBVVBACKmsKD0FuYWxvZ0lucHV0TW9kZRIhCh1BTkFMT0dfSU5Q",
            "VVRfTU9ERV9VTlNQRUNJRklFRBAAEhoKFkFOQUxPR19JTlBVVF9NT0RFX0xJ",
            "TkUQARIZChVBTkFMT0dfSU5QVVRfTU9ERV9NSUMQAipvChBBbmFsb2dPdXRw",
            "dXRNb2RlEiIKHkFOQUxPR19PVVRQVVRfTU9ERV9VTlNQRUNJRklFRBAAEhsK",
            "F0FOQUxPR19PVVRQVVRfTU9ERV9MSU5FEAESGgoWQU5BTE9HX09VVFBVVF9N",
            "T0RFX01JQxACKpcBChFBcmNoZXJOZXR3b3JrTW9kZRIjCh9BUkNIRVJfTkVU",
            "V09SS19NT0RFX1VOU1BFQ0lGSUVEEAASHAoYQVJDSEVSX05FVFdPUktfTU9E",
            "RV9ESENQEAESHgoaQVJDSEVSX05FVFdPUktfTU9ERV9TVEFUSUMQAhIfChtB",
            "UkNIRVJfTkVUV09SS19NT0RFX0RFRkFVTFQQAyq7AQoNRmlybXdhcmVTdGF0",
            "ZRIXChNGSVJNV0FSRV9TVEFURV9JRExFEAASHAoYRklSTVdBUkVfU1RBVEVf",
            "UkVDRUlWSU5HEAESGwoXRklSTVdBUkVfU1RBVEVfUkVDRUlWRUQQAhIdChlG",
            "SVJNV0FSRV9TVEFURV9JTlNUQUxMSU5HEAMSHAoYRklSTVdBUkVfU1RBVEVf",
            "SU5TVEFMTEVEEAQSGQoVRklSTVdBUkVfU1RBVEVfRkFJTEVEEAUyggEKE0Fy",
            "Y2hlckRldmljZVNlcnZpY2USawoNR2V0RGV2aWNlSW5mbxIoLmF1ZGlvX3dv",
            "cmtlci5HZXRBcmNoZXJEZXZpY2VJbmZvUmVxdWVzdBopLmF1ZGlvX3dvcmtl",
            "ci5HZXRBcmNoZXJEZXZpY2VJbmZvUmVzcG9uc2UiBergGAEBMosDChFBcmNo",
            "ZXJHcGlvU2VydmljZRJfCg1MaXN0R3Bpb0xpbmVzEiIuYXVkaW9fd29ya2Vy",
            "Lkxpc3RHcGlvTGluZXNSZXF1ZXN0GiMuYXVkaW9fd29ya2VyLkxpc3RHcGlv",
            "TGluZXNSZXNwb25zZSIF6uAYAQESXwoNU2V0R3Bpb091dHB1dBIiLmF1ZGlv",
            "X3dvcmtlci5TZXRHcGlvT3V0cHV0UmVxdWVzdBojLmF1ZGlvX3dvcmtlci5T",
            "ZXRHcGlvT3V0cHV0UmVzcG9uc2UiBergGAECEmUKD1B1bHNlR3Bpb091dHB1",
            "dBIkLmF1ZGlvX3dvcmtlci5QdWxzZUdwaW9PdXRwdXRSZXF1ZXN0GiUuYXVk",
            "aW9fd29ya2VyLlB1bHNlR3Bpb091dHB1dFJlc3BvbnNlIgXq4BgBAhJNCglX",
            "YXRjaEdwaW8SHi5hdWRpb193b3JrZXIuV2F0Y2hHcGlvUmVxdWVzdBoXLmF1",
            "ZGlvX3dvcmtlci5HcGlvRXZlbnQiBergGAEBMAEy7wEKE0FyY2hlckFuYWxv",
            "Z1NlcnZpY2USawoRR2V0QW5hbG9nU2V0dGluZ3MSJi5hdWRpb193b3JrZXIu",
            "R2V0QW5hbG9nU2V0dGluZ3NSZXF1ZXN0GicuYXVkaW9fd29ya2VyLkdldEFu",
            "YWxvZ1NldHRpbmdzUmVzcG9uc2UiBergGAEBEmsKEVNldEFuYWxvZ1NldHRp",
            "bmdzEiYuYXVkaW9fd29ya2VyLlNldEFuYWxvZ1NldHRpbmdzUmVxdWVzdBon",
            "LmF1ZGlvX3dvcmtlci5TZXRBbmFsb2dTZXR0aW5nc1Jlc3BvbnNlIgXq4BgB",
            "AzLTAwoUQXJjaGVyTmV0d29ya1NlcnZpY2USaAoQR2V0QXJjaGVyTmV0d29y",
            "axIlLmF1ZGlvX3dvcmtlci5HZXRBcmNoZXJOZXR3b3JrUmVxdWVzdBomLmF1",
            "ZGlvX3dvcmtlci5HZXRBcmNoZXJOZXR3b3JrUmVzcG9uc2UiBergGAEBEmgK",
            "EFNldEFyY2hlck5ldHdvcmsSJS5hdWRpb193b3JrZXIuU2V0QXJjaGVyTmV0",
            "d29ya1JlcXVlc3QaJi5hdWRpb193b3JrZXIuU2V0QXJjaGVyTmV0d29ya1Jl",
            "c3BvbnNlIgXq4BgBBBJ0ChRDb25maXJtQXJjaGVyTmV0d29yaxIpLmF1ZGlv",
            "X3dvcmtlci5Db25maXJtQXJjaGVyTmV0d29ya1JlcXVlc3QaKi5hdWRpb193",
            "b3JrZXIuQ29uZmlybUFyY2hlck5ldHdvcmtSZXNwb25zZSIF6uAYAQQScQoT",
            "UmV2ZXJ0QXJjaGVyTmV0d29yaxIoLmF1ZGlvX3dvcmtlci5SZXZlcnRBcmNo",
            "ZXJOZXR3b3JrUmVxdWVzdBopLmF1ZGlvX3dvcmtlci5SZXZlcnRBcmNoZXJO",
            "ZXR3b3JrUmVzcG9uc2UiBergGAEEMtECChVBcmNoZXJGaXJtd2FyZVNlcnZp",
            "Y2USawoRR2V0RmlybXdhcmVTdGF0dXMSJi5hdWRpb193b3JrZXIuR2V0Rmly",
            "bXdhcmVTdGF0dXNSZXF1ZXN0GicuYXVkaW9fd29ya2VyLkdldEZpcm13YXJl",
            "U3RhdHVzUmVzcG9uc2UiBergGAEBEmQKDlVwbG9hZEZpcm13YXJlEiMuYXVk",
            "aW9fd29ya2VyLlVwbG9hZEZpcm13YXJlUmVxdWVzdBokLmF1ZGlvX3dvcmtl",
            "ci5VcGxvYWRGaXJtd2FyZVJlc3BvbnNlIgXq4BgBBCgBEmUKD0luc3RhbGxG",
            "aXJtd2FyZRIkLmF1ZGlvX3dvcmtlci5JbnN0YWxsRmlybXdhcmVSZXF1ZXN0",
            "GiUuYXVkaW9fd29ya2VyLkluc3RhbGxGaXJtd2FyZVJlc3BvbnNlIgXq4BgB",
            "BEIgqgIdU2lsdmVyRmlzaHN0aWNrU2VydmljZS5Qcm90b3NiBnByb3RvMw=="));
      // FromGeneratedCode parses the bytes and resolves cross-file type names against the
      // dependency array, which holds only the permissions descriptor. It then pairs the CLR table
      // with the file's top-level declarations by index: the first array's five enums, in
      // declaration order, and then 33 message entries. Each message entry's name array lists C#
      // property names in field order, and reflection uses those names to find accessors.
      // ArcherNetworkPort, for example, lists 12 names starting with Interface. The trailing nulls
      // mean no oneofs, nested enums, extensions or nested types, and the outer null means no
      // file-level extensions.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::ValbeLia.Protos.PermissionsReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::ValbeLia.Protos.GpioDirection), typeof(global::ValbeLia.Protos.AnalogInputMode), typeof(global::ValbeLia.Protos.AnalogOutputMode), typeof(global::ValbeLia.Protos.ArcherNetworkMode), typeof(global::ValbeLia.Protos.FirmwareState), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetArcherDeviceInfoRequest), global::ValbeLia.Protos.GetArcherDeviceInfoRequest.Parser, new[]{ "UserData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetArcherDeviceInfoResponse), global::ValbeLia.Protos.GetArcherDeviceInfoResponse.Parser, new[]{ "UserData", "Board", "HardwareRevision", "Model", "OsName", "OsVersion", "ActiveSlot", "Serial" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GpioLine), global::ValbeLia.Protos.GpioLine.Parser, new[]{ "Name", "Direction", "Value", "Available", "Error" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ListGpioLinesRequest), global::ValbeLia.Protos.ListGpioLinesRequest.Parser, new[]{ "UserData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ListGpioLinesResponse), global::ValbeLia.Protos.ListGpioLinesResponse.Parser, new[]{ "UserData", "Lines" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetGpioOutputRequest), global::ValbeLia.Protos.SetGpioOutputRequest.Parser, new[]{ "UserData", "Line", "Value" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetGpioOutputResponse), global::ValbeLia.Protos.SetGpioOutputResponse.Parser, new[]{ "UserData", "Ok", "Error" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.PulseGpioOutputRequest), global::ValbeLia.Protos.PulseGpioOutputRequest.Parser, new[]{ "UserData", "Line", "DurationMs" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.PulseGpioOutputResponse), global::ValbeLia.Protos.PulseGpioOutputResponse.Parser, new[]{ "UserData", "Ok", "Error" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.WatchGpioRequest), global::ValbeLia.Protos.WatchGpioRequest.Parser, new[]{ "UserData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GpioEvent), global::ValbeLia.Protos.GpioEvent.Parser, new[]{ "Line", "Value", "TimestampUnixMs", "Initial" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AnalogInputSettings), global::ValbeLia.Protos.AnalogInputSettings.Parser, new[]{ "Input", "Mode", "GainDb", "Pad", "Mute" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AnalogOutputSettings), global::ValbeLia.Protos.AnalogOutputSettings.Parser, new[]{ "Output", "Mode", "AttenuationDb", "Mute" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetAnalogSettingsRequest), global::ValbeLia.Protos.GetAnalogSettingsRequest.Parser, new[]{ "UserData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetAnalogSettingsResponse), global::ValbeLia.Protos.GetAnalogSettingsResponse.Parser, new[]{ "UserData", "Inputs", "Outputs" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetAnalogSettingsRequest), global::ValbeLia.Protos.SetAnalogSettingsRequest.Parser, new[]{ "UserData", "Inputs", "Outputs" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetAnalogSettingsResponse), global::ValbeLia.Protos.SetAnalogSettingsResponse.Parser, new[]{ "UserData", "Ok", "Error", "Inputs", "Outputs" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ArcherNetworkConfig), global::ValbeLia.Protos.ArcherNetworkConfig.Parser, new[]{ "Mode", "Address", "Gateway", "Dns" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ArcherNetworkPort), global::ValbeLia.Protos.ArcherNetworkPort.Parser, new[]{ "Interface", "Config", "Saved", "Present", "Carrier", "SpeedMbps", "Mac", "Addresses", "LiveGateway", "LiveDns", "Pending", "RevertInS" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetArcherNetworkRequest), global::ValbeLia.Protos.GetArcherNetworkRequest.Parser, new[]{ "UserData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetArcherNetworkResponse), global::ValbeLia.Protos.GetArcherNetworkResponse.Parser, new[]{ "UserData", "Ports", "Persistent" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetArcherNetworkRequest), global::ValbeLia.Protos.SetArcherNetworkRequest.Parser, new[]{ "UserData", "Interface", "Config", "RevertAfterS" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetArcherNetworkResponse), global::ValbeLia.Protos.SetArcherNetworkResponse.Parser, new[]{ "UserData", "Ok", "Error", "RevertInS" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ConfirmArcherNetworkRequest), global::ValbeLia.Protos.ConfirmArcherNetworkRequest.Parser, new[]{ "UserData", "Interface" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ConfirmArcherNetworkResponse), global::ValbeLia.Protos.ConfirmArcherNetworkResponse.Parser, new[]{ "UserData", "Ok", "Error" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RevertArcherNetworkRequest), global::ValbeLia.Protos.RevertArcherNetworkRequest.Parser, new[]{ "UserData", "Interface" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RevertArcherNetworkResponse), global::ValbeLia.Protos.RevertArcherNetworkResponse.Parser, new[]{ "UserData", "Ok", "Error" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetFirmwareStatusRequest), global::ValbeLia.Protos.GetFirmwareStatusRequest.Parser, new[]{ "UserData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetFirmwareStatusResponse), global::ValbeLia.Protos.GetFirmwareStatusResponse.Parser, new[]{ "UserData", "State", "Percent", "Step", "Message", "OsVersion", "ActiveSlot", "UploadId", "MaxBytes", "FreeBytes" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.UploadFirmwareRequest), global::ValbeLia.Protos.UploadFirmwareRequest.Parser, new[]{ "UserData", "Size", "Sha256", "FileName", "Data" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.UploadFirmwareResponse), global::ValbeLia.Protos.UploadFirmwareResponse.Parser, new[]{ "UserData", "Ok", "Error", "UploadId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.InstallFirmwareRequest), global::ValbeLia.Protos.InstallFirmwareRequest.Parser, new[]{ "UserData", "UploadId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.InstallFirmwareResponse), global::ValbeLia.Protos.InstallFirmwareResponse.Parser, new[]{ "UserData", "Ok", "Error" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
