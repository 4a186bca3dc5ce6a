namespace ValbeLia.Services.PanelUsers;

/// <summary>The panel's public key (SPKI) and the license key's endorsement of it.</summary>
public sealed record PanelAuthMaterial(byte[] PublicKey, byte[] Endorsement);
