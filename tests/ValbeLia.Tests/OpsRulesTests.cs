using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Services.Notifications;
using ValbeLia.Services.Updates;
using ValbeLia.WebServer.Services;

namespace ValbeLia.Tests;

/// <summary>Rules the settings-and-operations jobs rest on: notification pacing and release ordering.</summary>
public class OpsRulesTests
{
    /// <summary>
    /// A TimeProvider with a settable Now, so the windows can be crossed without waiting.
    /// </summary>
    private sealed class Clock(DateTimeOffset now) : TimeProvider
    {
        public DateTimeOffset Now = now;
        public override DateTimeOffset GetUtcNow() => Now;
    }

    private static NotificationMessage Raised(string condition) => new()
    {
        Source = "core-1", SourceId = 1, Severity = SystemEventSeverity.Alarm, Category = SystemEventCategory.Ptp,
        Kind = SystemEventKind.Raised, Title = "PTP lost", ConditionId = condition, Timestamp = DateTimeOffset.UnixEpoch,
    };

    private static NotificationMessage Cleared(string condition) => new()
    {
        Source = "core-1", SourceId = 1, Severity = SystemEventSeverity.Alarm, Category = SystemEventCategory.Ptp,
        Kind = SystemEventKind.Cleared, Title = "PTP lost", ConditionId = condition, Timestamp = DateTimeOffset.UnixEpoch,
    };

    [Fact]
    public void A_recipient_past_its_burst_is_held_and_gets_one_digest_when_the_window_has_passed()
    {
        var clock = new Clock(DateTimeOffset.Parse("2026-01-01T00:00:00Z"));
        var limiter = new NotificationRateLimiter(clock);
        // Two messages per recipient within 15 minutes, and the rest are held for a digest.
        var settings = new NotificationSettingsModel { Id = 1, RecipientBurst = 2, RecipientWindowMinutes = 15, ChannelMaxPerHour = 60 };

        Assert.Equal(RateDecision.Send, limiter.Decide(settings, 10, 20, Raised("a")));
        Assert.Equal(RateDecision.Send, limiter.Decide(settings, 10, 20, Raised("b")));
        // This is the third message inside the 15-minute window, so it is held rather than sent.
        Assert.Equal(RateDecision.RateLimited, limiter.Decide(settings, 10, 20, Raised("c")));
        // No digest is due while the window is still open.
        Assert.Empty(limiter.TakeDueDigests(settings));

        // Sixteen minutes passes the 15-minute window.
        clock.Now = clock.Now.AddMinutes(16);
        var digest = Assert.Single(limiter.TakeDueDigests(settings));
        // The digest is for the recipient pair (10, 20), covers the one held message and keeps its
        // severity.
        Assert.Equal((10L, 20L, 1, SystemEventSeverity.Alarm), digest);
    }

    [Fact]
    public void The_same_raised_condition_inside_the_dedupe_window_is_a_duplicate()
    {
        var clock = new Clock(DateTimeOffset.Parse("2026-01-01T00:00:00Z"));
        var limiter = new NotificationRateLimiter(clock);
        var settings = new NotificationSettingsModel { Id = 1, DedupeMinutes = 30 };

        Assert.Equal(RateDecision.Send, limiter.Decide(settings, 10, 20, Raised("ptp")));
        clock.Now = clock.Now.AddMinutes(29);
        // 29 minutes is still inside the 30-minute dedupe window.
        Assert.Equal(RateDecision.Duplicate, limiter.Decide(settings, 10, 20, Raised("ptp")));
        clock.Now = clock.Now.AddMinutes(2);
        // Now 31 minutes have passed, so the same raise is sent again.
        Assert.Equal(RateDecision.Send, limiter.Decide(settings, 10, 20, Raised("ptp")));
    }

    [Fact]
    public void A_condition_raised_again_after_its_clear_is_sent_inside_the_dedupe_window()
    {
        var clock = new Clock(DateTimeOffset.Parse("2026-01-01T00:00:00Z"));
        var limiter = new NotificationRateLimiter(clock);
        var settings = new NotificationSettingsModel { Id = 1, DedupeMinutes = 30 };

        Assert.Equal(RateDecision.Send, limiter.Decide(settings, 10, 20, Raised("ptp")));
        // The clear ends the condition, so the dedupe window no longer holds back its next raise.
        Assert.Equal(RateDecision.Send, limiter.Decide(settings, 10, 20, Cleared("ptp")));
        clock.Now = clock.Now.AddMinutes(5);
        Assert.Equal(RateDecision.Send, limiter.Decide(settings, 10, 20, Raised("ptp")));
    }

    /// <summary>
    /// 2.10 sorts above 2.9 because the parts compare as numbers. A pre-release sorts below its
    /// release. A leading "v" and a missing patch part make no difference. An unparsable version
    /// sorts below any real one.
    /// </summary>
    [Theory]
    [InlineData("2.10.0", "2.9.1", 1)]
    [InlineData("2.5.0-rc1", "2.5.0", -1)]
    [InlineData("v2.4", "2.4.0", 0)]
    [InlineData("garbage", "0.0.1", -1)]
    public void Release_versions_order_numerically_with_pre_releases_first(string a, string b, int sign)
        => Assert.Equal(sign, Math.Sign(ReleaseVersions.Compare(a, b)));

    /// <summary>
    /// The first case is an unbracketed IPv6 host. When a URL has no port, it takes its scheme's
    /// default, as in https giving 443.
    /// </summary>
    [Theory]
    [InlineData("https://::5010", 5010)]
    [InlineData("http://[::]:80", 80)]
    [InlineData("https://localhost", 443)]
    public void Kestrel_urls_give_their_port(string url, int port)
        => Assert.Equal(port, KestrelSettingsFile.ParseUrl(url)?.Item3);

    [Fact]
    public async Task A_bad_endpoint_url_is_refused_with_its_code_and_the_file_is_left_alone()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        var path = Path.Join(folder, "appsettings.json");
        await File.WriteAllTextAsync(path, "{\"Kestrel\":{\"Endpoints\":{\"Http\":{\"Url\":\"http://::5010\"}}}}");
        var file = new KestrelSettingsFile(path, Path.Join(folder, "certificates"), folder);

        var model = await file.LoadAsync();
        // Missing the colon after the scheme.
        model.Endpoints[0].Url = "http//nowhere";
        var refused = await Assert.ThrowsAsync<KestrelSettingsException>(() => file.SaveAsync(model));

        Assert.Equal(KestrelSettingsError.InvalidUrl, refused.Code);
        // The refused save left the file as it was written above.
        Assert.Equal("http://::5010", (await file.LoadAsync()).Endpoints.Single().Url);
    }
}
