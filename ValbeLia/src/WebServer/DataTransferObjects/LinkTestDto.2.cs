/*
 * Defines the REST shapes for starting a link test and reporting on it, plus a static mapper
 * between them and the proto messages. A start request goes through ToPlan, which produces a
 * LinkTestPlan with a fresh test id, trimmed endpoints and a filtered protocol list. Results come
 * back through the ToDto overloads. Those overloads turn a session, read inside its own callback,
 * and its report into nested DTO trees built from new lists. Missing proto parts become defaults:
 * an empty endpoint or recommendation, a null progress or distribution, and null for blank detail
 * text.
 */
using System.Linq;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using ValbeLia.Services.LinkTest;

// Link Test transport types and proto mapping. Enum-valued members
// (`LinkTestProtocol`, `LinkTestState`, `LinkTestPhase`, `LinkTestOutcome`,
// `LinkTestDataListener`) are the proto enums themselves.

namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>
/// ToPlan trims Address and BindAddress before they reach the proto. A missing or blank bind
/// address is stored as "" there and comes back as null when the report is mapped.
/// </summary>
public class LinkTestEndpointDto
{
    public string Address { get; set; } = "";

    public int Port { get; set; }

    /// <summary>Multicast destinations only: the local interface to receive on.</summary>
    public string? BindAddress { get; set; }
}

/// <summary>
/// Source and Destination are declared required, so code that creates this type must set both in
/// its initializer.
/// </summary>
public class LinkTestStartDto
{
    public required LinkTestEndpointDto Source { get; set; }
    public required LinkTestEndpointDto Destination { get; set; }

    /// <summary>Protocols to test; unknown entries and duplicates are dropped.</summary>
    public List<LinkTestProtocol> Protocols { get; set; } = new();

    /// <summary>Capacity sweep on/off.</summary>
    public bool Capacity { get; set; }

    /// <summary>
    /// A null value is sent to the plan as 0, so leaving it out and sending 0 reach the capacity
    /// settings the same way.
    /// </summary>
    public int? MaxMbps { get; set; }
    /// <summary>
    /// This value is copied unchanged into the plan's sustained DurationS, and nothing here checks
    /// its range.
    /// </summary>
    public int SustainedSeconds { get; set; } = 15;

    /// <summary>
    /// Copied straight into the plan; this mapper does nothing else with it.
    /// </summary>
    public bool AllowWithLiveStreams { get; set; }
}

/// <summary>
/// Built from a LinkTestStep. A null step gives Index 0 and default enum values instead of null.
/// </summary>
public class LinkTestStepDto
{
    public int Index { get; set; }
    public LinkTestProtocol Protocol { get; set; }
    public LinkTestDataListener Listener { get; set; }
}

/// <summary>
/// A null proto progress maps to a null DTO, so the session's per-side progress stays null until
/// one is reported.
/// </summary>
public class LinkTestProgressDto
{
    public int Step { get; set; }
    public LinkTestPhase Phase { get; set; }

    /// <summary>Offered Mbit/s of the running phase.</summary>
    public double OfferedMbps { get; set; }

    /// <summary>Received Mbit/s of the running phase.</summary>
    public double ReceivedMbps { get; set; }

    /// <summary>
    /// The nullable value is copied as-is, so a missing RTT stays null rather than becoming 0.
    /// </summary>
    public double? RttMs { get; set; }
    public double Loss { get; set; }
    public double ElapsedS { get; set; }
    public double TotalS { get; set; }
}

/// <summary>
/// A distribution is only produced when the proto one exists and its Count is above zero, so a
/// present DTO always has Count of at least 1.
/// </summary>
public class LinkTestDistributionDto
{
    public ulong Count { get; set; }
    public double? AvgMs { get; set; }
    public double? P50Ms { get; set; }
    public double? P95Ms { get; set; }
    public double? P99Ms { get; set; }
    public double? MaxMs { get; set; }
}

/// <summary>
/// One entry of a direction's sustained series. Entries keep the order of the proto's Sustained
/// list.
/// </summary>
public class LinkTestSampleDto
{
    public double OffsetS { get; set; }
    public double ReceivedMbps { get; set; }
    public double Loss { get; set; }
    public double JitterP99Ms { get; set; }
    public double RttAvgMs { get; set; }
}

/// <summary>
/// One measured direction of a step, filled field by field from the proto direction.
/// </summary>
public class LinkTestDirectionDto
{
    public string From { get; set; } = "";
    public string To { get; set; } = "";

    public double CapacityMbps { get; set; }
    public bool CapacityAtCeiling { get; set; }
    public double NetworkRttMs { get; set; }
    /// <summary>
    /// These four distributions are null when the proto distribution is missing or has a Count of
    /// zero.
    /// </summary>
    public LinkTestDistributionDto? RttIdle { get; set; }
    public LinkTestDistributionDto? RttLoaded { get; set; }
    public LinkTestDistributionDto? Jitter { get; set; }
    public LinkTestDistributionDto? OneWayLatency { get; set; }
    public double Loss { get; set; }
    public uint LongestLossBurst { get; set; }
    public double Reordered { get; set; }
    public ulong Duplicated { get; set; }

    public double SustainedMbps { get; set; }
    public double SustainedLoss { get; set; }
    /// <summary>
    /// Filled with a new list on every mapping, so it never shares storage with the proto's
    /// repeated field.
    /// </summary>
    public List<LinkTestSampleDto> Sustained { get; set; } = new();
}

/// <summary>
/// One step's result in a report: the step itself, its overall and per-side outcomes, and its
/// directions.
/// </summary>
public class LinkTestStepReportDto
{
    public LinkTestStepDto Step { get; set; } = new();
    public LinkTestOutcome Outcome { get; set; }
    public string Explanation { get; set; } = "";
    public LinkTestOutcome SourceOutcome { get; set; }
    public LinkTestOutcome DestinationOutcome { get; set; }
    /// <summary>
    /// Blank or whitespace-only proto detail text becomes null here, for both sides.
    /// </summary>
    public string? SourceDetail { get; set; }
    public string? DestinationDetail { get; set; }

    public bool UdpToDestination { get; set; }
    public bool UdpToSource { get; set; }
    public bool PtpCommonClock { get; set; }

    public List<LinkTestDirectionDto> Directions { get; set; } = new();
}

/// <summary>
/// When the report has no recommendation, a default instance is returned: Usable is false and all
/// three lists are empty.
/// </summary>
public class LinkTestRecommendationDto
{
    public bool Usable { get; set; }
    public LinkTestProtocol Protocol { get; set; }
    public LinkTestDataListener Listener { get; set; }
    public int SrtLatencyMs { get; set; }
    public uint PlayoutDelayMs { get; set; }
    public uint PacketTimeUs { get; set; }
    public int MaxChannelsToDestination { get; set; }
    public int MaxChannelsToSource { get; set; }
    public List<string> Reasons { get; set; } = new();
    public List<string> Warnings { get; set; } = new();
    public List<string> Actions { get; set; } = new();
}

/// <summary>
/// Report body. Source and Destination become empty endpoint DTOs when the proto has none.
/// </summary>
public class LinkTestReportDto
{
    public string TestId { get; set; } = "";
    public long CreatedUnixMs { get; set; }
    public LinkTestEndpointDto Source { get; set; } = new();
    public LinkTestEndpointDto Destination { get; set; } = new();
    public List<LinkTestStepReportDto> Steps { get; set; } = new();
    public LinkTestRecommendationDto Recommendation { get; set; } = new();
}

/// <summary>
/// Snapshot of a running or finished session, built by ToDto(LinkTestSession).
/// </summary>
public class LinkTestSessionDto
{
    public string TestId { get; set; } = "";
    public string SourceInstanceId { get; set; } = "";
    public string DestinationInstanceId { get; set; } = "";
    public LinkTestState State { get; set; }
    public string? Error { get; set; }
    public DateTimeOffset StartedAt { get; set; }
    public DateTimeOffset? EndedAt { get; set; }

    public List<LinkTestStepDto> Steps { get; set; } = new();
    public int CurrentStep { get; set; }
    /// <summary>
    /// These two fields hold the counts of each side's result collections, not the results
    /// themselves.
    /// </summary>
    public int SourceResults { get; set; }
    public int DestinationResults { get; set; }

    public LinkTestProgressDto? SourceProgress { get; set; }
    public LinkTestProgressDto? DestinationProgress { get; set; }

    /// <summary>
    /// Null until the session holds a report.
    /// </summary>
    public LinkTestReportDto? Report { get; set; }
}

/// <summary>Proto <-> REST transport mapping for Link Test.</summary>
public static class LinkTestMapping
{
    /// <summary>
    /// Each call creates a new GUID formatted with "N" (32 hex digits, no hyphens). Two calls on
    /// the same DTO therefore give two different test ids.
    /// </summary>
    public static LinkTestPlan ToPlan(LinkTestStartDto dto)
    {
        var plan = new LinkTestPlan
        {
            TestId = Guid.NewGuid().ToString("N"),
            Source = ToEndpoint(dto.Source),
            Destination = ToEndpoint(dto.Destination),
            AllowWithLiveStreams = dto.AllowWithLiveStreams,
            Capacity = new LinkTestCapacitySettings
            {
                Enabled = dto.Capacity,
                MaxMbps = dto.MaxMbps ?? 0,
            },
            Sustained = new LinkTestSustainedSettings { DurationS = dto.SustainedSeconds },
        };
        // Drops Unknown entries and repeats, keeping first-seen order. For example, [A, Unknown,
        // B, A] becomes [A, B], and an empty list gives a plan with no protocols.
        plan.Protocols.AddRange(dto.Protocols.Where(p => p != LinkTestProtocol.Unknown).Distinct());
        return plan;
    }

    /// <summary>
    /// Maps a request endpoint to the proto. A null bind address becomes "" because the proto field
    /// is a plain string.
    /// </summary>
    static LinkTestEndpoint ToEndpoint(LinkTestEndpointDto dto) => new()
    {
        Address = dto.Address.Trim(),
        Port = dto.Port,
        BindAddress = dto.BindAddress?.Trim() ?? "",
    };

    /// <summary>
    /// Reverse of ToEndpoint. A null proto endpoint yields an endpoint DTO with an empty address
    /// and port 0.
    /// </summary>
    static LinkTestEndpointDto ToDto(LinkTestEndpoint? e) => e is null
        ? new LinkTestEndpointDto()
        : new LinkTestEndpointDto
        {
            Address = e.Address,
            Port = e.Port,
            BindAddress = NullIfEmpty(e.BindAddress),
        };

    /// <summary>
    /// Used both for report steps and, as a method group, for the session's step list.
    /// </summary>
    public static LinkTestStepDto ToDto(LinkTestStep s) => s is null
        ? new LinkTestStepDto()
        : new LinkTestStepDto { Index = s.Index, Protocol = s.Protocol, Listener = s.Listener };

    /// <summary>
    /// Copies each progress value one to one. RttMs keeps its nullability.
    /// </summary>
    public static LinkTestProgressDto? ToDto(LinkTestProgress? p) => p is null
        ? null
        : new LinkTestProgressDto
        {
            Step = p.Step,
            Phase = p.Phase,
            OfferedMbps = p.OfferedMbps,
            ReceivedMbps = p.ReceivedMbps,
            RttMs = p.RttMs,
            Loss = p.Loss,
            ElapsedS = p.ElapsedS,
            TotalS = p.TotalS,
        };

    /// <summary>
    /// Treats an empty distribution as absent, so clients never receive one with Count 0.
    /// </summary>
    static LinkTestDistributionDto? ToDto(LinkTestDistribution? d)
        => d is null || d.Count == 0
            ? null
            : new LinkTestDistributionDto
            {
                Count = d.Count,
                AvgMs = d.AvgMs,
                P50Ms = d.P50Ms,
                P95Ms = d.P95Ms,
                P99Ms = d.P99Ms,
                MaxMs = d.MaxMs,
            };

    /// <summary>
    /// Maps the full report tree. Every collection is rebuilt with Select(...).ToList(), so the DTO
    /// holds its own lists at each level: steps, directions, samples and recommendation strings.
    /// </summary>
    public static LinkTestReportDto ToDto(LinkTestReport report) => new()
    {
        TestId = report.TestId,
        CreatedUnixMs = report.CreatedUnixMs,
        Source = ToDto(report.Source),
        Destination = ToDto(report.Destination),
        Steps = report.Steps.Select(s => new LinkTestStepReportDto
        {
            Step = ToDto(s.Step),
            Outcome = s.Outcome,
            Explanation = s.Explanation,
            SourceOutcome = s.SourceOutcome,
            DestinationOutcome = s.DestinationOutcome,
            SourceDetail = NullIfEmpty(s.SourceDetail),
            DestinationDetail = NullIfEmpty(s.DestinationDetail),
            UdpToDestination = s.UdpToDestination,
            UdpToSource = s.UdpToSource,
            PtpCommonClock = s.PtpCommonClock,
            Directions = s.Directions.Select(d => new LinkTestDirectionDto
            {
                From = d.From,
                To = d.To,
                CapacityMbps = d.CapacityMbps,
                CapacityAtCeiling = d.CapacityAtCeiling,
                NetworkRttMs = d.NetworkRttMs,
                RttIdle = ToDto(d.RttIdle),
                RttLoaded = ToDto(d.RttLoaded),
                Jitter = ToDto(d.Jitter),
                OneWayLatency = ToDto(d.OneWayLatency),
                Loss = d.Loss,
                LongestLossBurst = d.LongestLossBurst,
                Reordered = d.Reordered,
                Duplicated = d.Duplicated,
                SustainedMbps = d.SustainedMbps,
                SustainedLoss = d.SustainedLoss,
                Sustained = d.Sustained.Select(x => new LinkTestSampleDto
                {
                    OffsetS = x.OffsetS,
                    ReceivedMbps = x.ReceivedMbps,
                    Loss = x.Loss,
                    JitterP99Ms = x.JitterP99Ms,
                    RttAvgMs = x.RttAvgMs,
                }).ToList(),
            }).ToList(),
        }).ToList(),
        Recommendation = report.Recommendation is null
            ? new LinkTestRecommendationDto()
            : new LinkTestRecommendationDto
            {
                Usable = report.Recommendation.Usable,
                Protocol = report.Recommendation.Protocol,
                Listener = report.Recommendation.Listener,
                SrtLatencyMs = report.Recommendation.SrtLatencyMs,
                PlayoutDelayMs = report.Recommendation.PlayoutDelayMs,
                PacketTimeUs = report.Recommendation.PacketTimeUs,
                MaxChannelsToDestination = report.Recommendation.MaxChannelsToDestination,
                MaxChannelsToSource = report.Recommendation.MaxChannelsToSource,
                Reasons = report.Recommendation.Reasons.ToList(),
                Warnings = report.Recommendation.Warnings.ToList(),
                Actions = report.Recommendation.Actions.ToList(),
            },
    };

    /// <summary>
    /// The whole snapshot is built inside session.Read's callback, so every field is taken in that
    /// single call. The report is mapped only when the session has one.
    /// </summary>
    public static LinkTestSessionDto ToDto(LinkTestSession session) => session.Read(s => new LinkTestSessionDto
    {
        TestId = s.TestId,
        SourceInstanceId = s.SourceInstanceId,
        DestinationInstanceId = s.DestinationInstanceId,
        State = s.State,
        Error = s.Error,
        StartedAt = s.StartedAt,
        EndedAt = s.EndedAt,
        Steps = s.Steps.Select(ToDto).ToList(),
        CurrentStep = s.CurrentStep,
        SourceResults = s.SourceResults.Count,
        DestinationResults = s.DestinationResults.Count,
        SourceProgress = ToDto(s.SourceProgress),
        DestinationProgress = ToDto(s.DestinationProgress),
        Report = s.Report is null ? null : ToDto(s.Report),
    });

    /// <summary>
    /// Whitespace-only text counts as empty, so "  " becomes null. Any other value is returned
    /// untrimmed, so " x " stays " x ".
    /// </summary>
    static string? NullIfEmpty(string? value) => string.IsNullOrWhiteSpace(value) ? null : value;
}
