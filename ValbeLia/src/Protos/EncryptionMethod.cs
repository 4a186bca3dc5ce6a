using global::System.Diagnostics;
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;

#region Designer generated code
namespace ValbeLia.Protos {
  #region Enums
  /// <summary>
  /// The encryption method for the data stream
  /// </summary>
  public enum EncryptionMethod {
    /// <summary>
    /// EncryptionNone is 0, so a message that omits the method declares no encryption. The
    /// ENCRYPTION prefix does not match the enum name, so the generator kept it in the member
    /// names.
    /// </summary>
    [pbr::OriginalName("ENCRYPTION_NONE")] EncryptionNone = 0,
    [pbr::OriginalName("ENCRYPTION_MLKEM")] EncryptionMlkem = 1,
    [pbr::OriginalName("ENCRYPTION_SRT_AES")] EncryptionSrtAes = 2,
    /// <summary>
    ///A single AES key shared across every destination row of a (source,
    ///multiplicity). Requires MLKEM as the encap; per-destination encap is
    ///unchanged. enc_iv is 8 bytes: 4-byte nonce prefix || 32-bit BE packet
    ///id. Built only in Catalyst; cores without it reject this key.
    /// </summary>
    [pbr::OriginalName("ENCRYPTION_MLKEM_GROUP")] EncryptionMlkemGroup = 3,
  }

  #endregion

}

#endregion Designer generated code
