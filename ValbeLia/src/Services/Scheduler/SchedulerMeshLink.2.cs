namespace ValbeLia.Services.Scheduler;

/// <summary>
/// One pair of cores joined by a partyline.
/// </summary>
public sealed class SchedulerMeshLink
{
	public required string PeerKey { get; init; }
	public required string PeerLabel { get; init; }

	/// <summary>The peer's audio address.</summary>
	public required string SendToIpAddress { get; init; }

	/// <summary>
	/// The port the peer listens on for this partyline's slot, worked out from the peer's own port
	/// base.
	/// </summary>
	public required int SendToPort { get; init; }
	/// <summary>
	/// This core's own port for the slot. It is the same for every peer on one partyline.
	/// </summary>
	public required int ListenPort { get; init; }
	public required string ExpectSourceIpAddress { get; init; }
}
