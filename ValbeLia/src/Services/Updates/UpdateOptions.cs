/*
 * Settings for the release catalog: where manifests are fetched from, which channel to follow, and
 * whether and how often to check.
 */
namespace ValbeLia.Services.Updates
{
    public sealed class UpdateOptions
    {
        public string ManifestBaseUrl { get; set; } = "https://cdn.updates.example/";
        public string Channel { get; set; } = "stable";
        public double CheckIntervalHours { get; set; } = 6;
        public bool AutoCheck { get; set; } = true;
    }
}
