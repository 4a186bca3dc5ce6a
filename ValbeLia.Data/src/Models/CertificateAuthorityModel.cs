using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace ValbeLia.Models;

/// <summary>
/// A catalogued CA certificate. It can sign only when a private key is also stored.
/// </summary>
public class CertificateAuthorityModel
{
	/// <summary>
	/// Neither required nor JsonRequired, unlike the other models. A missing Id simply stays null.
	/// </summary>
	public long? Id { get; set; }

	[Required]
	[MaxLength(200)]
	public required string Name { get; set; }

	[Required]
	[MaxLength(32000)]
	public required string CertificatePem { get; set; }

	// CA private key material for the admin CA. Same pattern as
	// AtherInstanceModel.TlsCaCertificatePem. Not exposed on the wire (JsonIgnore);
	// carried only inside the DAO-to-model mapping where the ACRE layer seals it.
	[JsonIgnore]
	[MaxLength(32000)]
	public string? PrivateKeyPem { get; set; }

	/// <summary>
	/// True when this catalogue entry carries an admin-CA private key and
	/// can therefore sign instance certificates. The UI filters on this so
	/// end-user certs are not offered for signing.
	/// </summary>
	[NotMapped]
	public bool AdminIsCa => !string.IsNullOrEmpty(PrivateKeyPem);

	/// <summary>
	/// Times are milliseconds since the Unix epoch, and 0 means unset.
	/// </summary>
	public long NotAfterUnixMs { get; set; }
	public long CreatedUnixMs { get; set; }
	/// <summary>
	/// Nothing in the model limits IsDefault to a single row.
	/// </summary>
	public bool IsDefault { get; set; }

	[MaxLength(500)]
	public string Subject { get; set; } = "";

	[MaxLength(200)]
	public string Sha256Fingerprint { get; set; } = "";
}
