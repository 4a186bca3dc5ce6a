namespace ValbeLia.Security;

/// <summary>An admin's identity as read from a Microsoft Entra ID token.</summary>
public sealed record EntraIdentity(
	string ObjectId,
	string UserName,
	string? DisplayName,
	IReadOnlyList<string> Groups,
	IReadOnlyList<string> Roles,
	bool GroupOverage);
