using System.Security.Cryptography;
using System.Text;

namespace ValbeLia.Security;

/// <summary>
/// Windows DPAPI wrapper for protecting the database connection string on disk.
///
/// DPAPI ties the ciphertext to the machine (LocalMachine scope);
/// an extra entropy value adds a second layer so another process on the
/// same machine can't accidentally decrypt it.
/// </summary>
public static class DpapiSecretProtector
{
	private static readonly byte[] Entropy =
	[
		0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
		0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
		0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
		0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
	];

	public static bool IsSupported => OperatingSystem.IsWindows();

	public static string ProtectToBase64(string plaintext)
	{
		if (!OperatingSystem.IsWindows())
		{
			throw new PlatformNotSupportedException("DPAPI credential encryption is only available on Windows. Use the ConnectionStrings__DefaultConnection environment variable instead.");
		}

		byte[] plain = Encoding.UTF8.GetBytes(plaintext);
		// With LocalMachine scope, any account on this machine can decrypt given the same entropy,
		// and the ciphertext only opens on this machine.
		byte[] cipher = ProtectedData.Protect(plain, Entropy, DataProtectionScope.LocalMachine);
		return Convert.ToBase64String(cipher);
	}

	public static bool TryUnprotectFromBase64(string b64, out string plaintext)
	{
		plaintext = null;
		// Non-Windows hosts and null, empty or whitespace input return false without throwing,
		// with plaintext left null.
		if (!OperatingSystem.IsWindows() || string.IsNullOrWhiteSpace(b64))
		{
			return false;
		}

		try
		{
			// Bad base64 raises FormatException, while a different machine or entropy raises
			// CryptographicException. Both end in false.
			byte[] cipher = Convert.FromBase64String(b64);
			byte[] plain = ProtectedData.Unprotect(cipher, Entropy, DataProtectionScope.LocalMachine);
			plaintext = Encoding.UTF8.GetString(plain);
			return true;
		}
		catch (FormatException)
		{
			return false;
		}
		catch (CryptographicException)
		{
			return false;
		}
	}
}
