/*
 * Carries an issued certificate's PEM text, private key PEM and facts together.
 */
namespace ValbeLia.Security;

public sealed record IssuedCertificate(string CertificatePem, string PrivateKeyPem, CertificateFacts Facts);
