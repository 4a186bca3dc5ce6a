namespace ValbeLia.Services.Scheduler;

/// <summary>
/// Where a client's key pair came from.
/// </summary>
public enum SchedulerPairSource
{
	/// <summary>
	/// The order of the members gives their numeric values, so inserting a new member in between
	/// changes those values.
	/// </summary>
	DialTime,

	HostPair
}
