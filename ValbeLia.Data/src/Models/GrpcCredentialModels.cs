using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using ValbeLia.Models.Enums;

namespace ValbeLia.Models {
	/// <summary>
	/// A local certificate authority the service trusts for mTLS client authentication.
	/// Either administered locally (PrivateKeyPem set → AdminIsCa, usable for signing) or
	/// trust-only (imported CA cert, no key).
	/// </summary>
	public class CertificateAuthorityModel
	{
		/// <summary>
		/// Nullable and not JSON-required, unlike most models here, so JSON may omit it.
		/// </summary>
		public long? Id { get; set; }

		[Required]
		[MaxLength(200)]
		public required string Name { get; set; }

		/// <summary>PEM X509 CA certificate the service trusts.</summary>
		[Required]
		[MaxLength(32000)]
		public required string CertificatePem { get; set; }

		/// <summary>PEM key. Set only for an administered CA. SECRET: never serialized over the API.</summary>
		[MaxLength(32000)]
		[JsonIgnore]
		public string? PrivateKeyPem { get; set; }

		/// <summary>
		/// Empty rather than null when unset.
		/// </summary>
		[MaxLength(500)]
		public string Subject { get; set; } = "";

		[MaxLength(200)]
		public string Sha256Fingerprint { get; set; } = "";

		/// <summary>True when the service can sign certificates with this CA.</summary>
		[NotMapped]
		public bool AdminIsCa => !string.IsNullOrEmpty(PrivateKeyPem);

		/// <summary>
		/// Unix time in milliseconds; 0 unless set.
		/// </summary>
		public long NotAfterUnixMs { get; set; }

		public long CreatedUnixMs { get; set; }

		/// <summary>The default client CA.</summary>
		public bool IsDefault { get; set; }
	}

	/// <summary>
	/// A managed gRPC TLS client identity (certificate + key) assigned to a Core or a
	/// controlling system. SECRET: PrivateKeyPem is never returned by the API.
	/// </summary>
	public class GrpcCredentialModel
	{
		public long? Id { get; set; }

		public GrpcCredentialOwnerKind OwnerKind { get; set; }

		[Required]
		[MaxLength(200)]
		public required string OwnerName { get; set; }

		public GrpcCredentialSource Source { get; set; }

		/// <summary>Issuer CA for a Generated credential.</summary>
		public long? CertificateAuthorityId { get; set; }

		/// <summary>
		/// The certificate is included in JSON, but System.Text.Json ignores PrivateKeyPem below in
		/// both directions, so JSON can neither read nor set the key.
		/// </summary>
		[MaxLength(32000)]
		public string? CertificatePem { get; set; }

		/// <summary>SECRET: never serialized over the API.</summary>
		[MaxLength(32000)]
		[JsonIgnore]
		public string? PrivateKeyPem { get; set; }

		[MaxLength(500)]
		public string Subject { get; set; } = "";

		[MaxLength(100)]
		public string SerialNumber { get; set; } = "";

		[MaxLength(200)]
		public string Sha256Fingerprint { get; set; } = "";

		/// <summary>
		/// Falls back to Operator when not given.
		/// </summary>
		public GrpcAuthRole Role { get; set; } = GrpcAuthRole.Operator;

		/// <summary>
		/// 0 unless set, on the same millisecond scale as CreatedUnixMs.
		/// </summary>
		public long NotAfterUnixMs { get; set; }

		public long CreatedUnixMs { get; set; }

		/// <summary>Set when the credential is revoked.</summary>
		public long? RevokedUnixMs { get; set; }
	}
}
