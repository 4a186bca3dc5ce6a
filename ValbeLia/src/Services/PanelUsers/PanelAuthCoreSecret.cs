namespace ValbeLia.Services.PanelUsers;

/// <summary>A core's shared secret, and whether it was made by the call that returned it.</summary>
public sealed record PanelAuthCoreSecret(long InstanceId, string CoreId, byte[] Secret, bool Created);
