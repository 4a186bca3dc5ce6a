namespace ValbeLia.Services.Scheduler;

/// <summary>
/// One core taking part in an event, reduced to what the peer mesh is
/// built from, so every core's outcome is computed from the same values.
/// </summary>
public sealed class SchedulerMeshCore
{
	/// <summary>
	/// Must be unique within an event. BuildFor and VerifyPairing find cores by this key.
	/// </summary>
	public required string PeerKey { get; init; }
	public required string DisplayName { get; init; }
	/// <summary>
	/// Used both as the address peers send to and as the source they expect audio from, so each
	/// core needs its own.
	/// </summary>
	public required string AudioIpAddress { get; init; }
	public required int PortBase { get; init; }
	/// <summary>
	/// Must be unique and lie in 0 to 63.
	/// </summary>
	public required int PeerIndex { get; init; }
}
