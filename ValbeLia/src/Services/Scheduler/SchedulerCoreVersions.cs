using ValbeLia.Models.Enums;
using ValbeLia.Versioning;

namespace ValbeLia.Services.Scheduler;

/// <summary>
/// The versions of running cores that a scheduler event carries about itself,
/// in the shape they are compared and stored in.
/// </summary>
public static class SchedulerCoreVersions
{
	/// <summary>A core as the event compares them: major.minor.build, whichever of the renderings reported.</summary>
	public static string? Normalize(string? version)
	{
		// Only three components are kept, so a fourth one reported by one side and not by the
		// other does not count as a difference.
		System.Version? parsed = QuameniaVersion.ParseRelease(version);

		return parsed is null ? null : $"{parsed.Major}.{parsed.Minor}.{parsed.Build}";
	}

	/// <summary>
	/// The distinct, comparable cores of a set, in version order.
	/// </summary>
	public static List<string> Known(IEnumerable<string?> versions)
	{
		// Versions that cannot be parsed become null and are dropped. Sorting is by parsed
		// version, not by text, so "1.9.0" comes before "1.10.0".
		return versions
			.Select(Normalize)
			.OfType<string>()
			.Distinct(StringComparer.Ordinal)
			.OrderBy(v => QuameniaVersion.Parse(v))
			.ToList();
	}

	public static string? Join(IEnumerable<string?> versions)
	{
		List<string> cores = Known(versions);
		// An empty set is stored as null, not as an empty string.
		return cores.Count == 0 ? null : string.Join(",", cores);
	}

	public static List<string> Split(string? joined)
	{
		// The stored string is passed through Known again, so entries are normalized and
		// deduplicated the same way Join wrote them.
		return Known((joined ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
	}

	/// <summary>
	/// Whether two sets of cores differ: either side holding more than one core,
	/// or the single cores not matching. An *empty* side is no judgement at all.
	/// </summary>
	public static bool Differ(IEnumerable<string?> ours, IEnumerable<string?> theirs)
	{
		List<string> local = Known(ours);
		List<string> remote = Known(theirs);

		// For example, ours ["1.2.3"] against theirs ["1.2.3", "1.3.0"] differs because theirs
		// holds two cores.
		return local.Count > 0 && remote.Count > 0 && (local.Count > 1 || remote.Count > 1 || local[0] != remote[0]);
	}

	/// <summary>
	/// What a participant has chosen to do with an event hosted under another
	/// core, or null for any string that is not a defined policy.
	/// </summary>
	public static SchedulerMismatchedCorePolicy? ParsePolicy(string? name)
	{
		// TryParse also accepts numeric strings outside the enum. IsDefined turns those into null.
		// Case is ignored.
		return Enum.TryParse<SchedulerMismatchedCorePolicy>(name, true, out SchedulerMismatchedCorePolicy policy) && Enum.IsDefined(policy)
			? policy
			: null;
	}

	/// <summary>
	/// The core a local instance reported at its last assessment, in the shape
	/// the event is compared in - or null while it has not reported one.
	/// </summary>
	public static string? OfLocalCore(AtherInstanceManager? instances, long? atherInstanceId)
	{
		// A missing manager, id or assessment gives null, and no lookup is made without both the
		// manager and the id.
		return instances is not null && atherInstanceId.HasValue
			? Normalize(instances.GetAssessment(atherInstanceId.Value)?.ReportedCoreVersion)
			: null;
	}
}
