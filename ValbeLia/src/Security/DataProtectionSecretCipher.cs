using System.Security.Cryptography;

using Microsoft.AspNetCore.DataProtection;

namespace ValbeLia.Security;

/// <summary>
/// ASP.NET Core Data Protection for secrets at rest.
///
/// Keys live under <c>{appdata}/keys/secrets</c> — never in the config database:
/// anything that could read the key ring could also read the ciphertext it unprotects.
/// Old keys stay on disk to decrypt existing secrets; new ones encrypt with the current key.
/// </summary>
public sealed class DataProtectionSecretCipher : ISecretCipher
{
	private readonly IDataProtector _protector;

	public DataProtectionSecretCipher(string applicationDataBasePath)
	{
		KeyDirectory = Path.Join(applicationDataBasePath, "keys", "secrets");
		Directory.CreateDirectory(KeyDirectory);

		IDataProtectionProvider roots = DataProtectionProvider.Create(new DirectoryInfo(KeyDirectory), builder =>
		{
			// The application name keys the on-disk key ring, so changing it leaves every stored
			// secret unreadable, and Unprotect then reports them as null.
			builder.SetApplicationName("bradavik-secrets");

			// On Windows, additionally wrap the key ring with DPAPI (LocalMachine scope),
			// so copying the key directory off the box is useless.
			if (OperatingSystem.IsWindows())
			{
				builder.ProtectKeysWithDpapi();
			}
		});
		// The purpose string is part of key derivation, so renaming it has the same effect as
		// changing the application name.
		_protector = roots.CreateProtector("ValbeLia.SecretColumns.v1");
	}

	public string KeyDirectory
	{
		get;
	}

	public string Protect(string plaintext) => _protector.Protect(plaintext);

	public string? Unprotect(string ciphertext)
	{
		try
		{
			return _protector.Unprotect(ciphertext);
		}
		catch (CryptographicException)
		{
			// Corrupt ciphertext, or a key that's gone: treated as "not set".
			return null;
		}
	}
}
