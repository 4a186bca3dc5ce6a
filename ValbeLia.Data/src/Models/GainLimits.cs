using System;
using System.ComponentModel.DataAnnotations;

namespace ValbeLia.Models {

	public static class GainLimits {

		/// <summary>Lowest allowed gain (full mute).</summary>
		public const int MinDb = -72;
		/// <summary>Hard top end of the allowed gain range.</summary>
		public const int MaxDb = 18;
		/// <summary>Level above which a warning is shown.</summary>
		public const int WarnDb = 12;

		/// <summary>
		/// Bounds are inclusive: -72 and 18 pass, while 18.5, the infinities and NaN are rejected.
		/// </summary>
		public static bool IsValid(double db) => !double.IsNaN(db) && db >= MinDb && db <= MaxDb;

		/// <summary>
		/// Example: "Gain 20 dB is outside the allowed range of -72 to +18 dB."
		/// </summary>
		public static string OutOfRangeMessage(string field, double db) =>
			$"{field} {db} dB is outside the allowed range of {MinDb} to +{MaxDb} dB.";

		/// <summary>
		/// Hard range check.
		/// </summary>
		public static void EnsureValid(string field, double db) {
			if (!IsValid(db)) {
				throw new ArgumentOutOfRangeException(field, db, OutOfRangeMessage(field, db));
			}
		}
	}

	/// <summary>
	/// [Range] on every gain field, the attribute equivalent of EnsureValid.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
	public sealed class GainDbAttribute : RangeAttribute
	{
		public GainDbAttribute() : base((double)GainLimits.MinDb, (double)GainLimits.MaxDb) {
			// {{0}} leaves {0}, which RangeAttribute fills with the display name, e.g. "Gain must
			// be between -72 and +18 dB."
			ErrorMessage = $"{{0}} must be between {GainLimits.MinDb} and +{GainLimits.MaxDb} dB.";
		}
	}
}
