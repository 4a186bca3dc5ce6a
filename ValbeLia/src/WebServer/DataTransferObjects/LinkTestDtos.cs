using System.Text.Json.Serialization;
using ValbeLia.Protos;
using ValbeLia.Services.LinkTest;

namespace ValbeLia.WebServer.DataTransferObjects;

// DTOs of the Link Test admin API (docs/LINK_TEST.md §13). Naming and enum
// conventions mirror the other web controllers: enums are serialized as camelCase
// strings (Program.cs JsonStringEnumConverter), protos keep their proto JSON shape.

/// <summary>Creating a run resolves two of our own cores; the rest comes from the request.</summary>
public class LinkTestStartDto
{
    public long SourceInstanceId { get; set; }
    public long DestinationInstanceId { get; set; }

    /// <summary>Please note that this endpoint is the receiving side of EVERYTHING that is tested (libsrt,
    /// UDP, TCP bidirectional) — including the capacity ramp (a Destination is
    /// required for it) and the test plans of §12.6.1. The source-side receiver
    /// is opened from the first step on regardless; the destination side waits
    /// for the "serve" it gets from the teststream core.</summary>
    public LinkTestEndpointDto Source { get; set; } = new();
    public LinkTestEndpointDto Destination { get; set; } = new();

    /// <summary>The test protocols to run, in display order; empty selects "all".</summary>
    public List<LinkTestProtocol> Protocols { get; set; } = new();

    /// <summary>Capacity: ramp to the network's maximum in both directions.</summary>
    public bool Capacity { get; set; }
    /// <summary>Technical safety cap of the ramp in Mbit/s; null or 0 = "no technical cap".</summary>
    public double? MaxMbps { get; set; }

    /// <summary>Duration of the sustained test in seconds; 0 = the default 60 s.</summary>
    public uint SustainedSeconds { get; set; }

    /// <summary>Please acknowledge that the API user is responsible for the fact, that this
    /// changes the operational system; the responsibility for sufficient network
    /// capacity is also within the data connection between this Core and the client rests  solely 
    /// with the client's operator.</summary>
    public bool AllowWithLiveStreams { get; set; }
}

/// <summary>An endpoint as the Admin UI sees it: the two actionable fields only.
/// Control plane, heartbeat and media ports are derived on the core (§12.2).</summary>
public class LinkTestEndpointDto
{
    /// <summary>
    /// Trimmed by ToPlan before it goes into the plan.
    /// </summary>
    public string Address { get; set; } = "";
    public int Port { get; set; }

    /// <summary>Optional explicit source interface; empty/null lets the OS route.</summary>
    public string? BindAddress { get; set; }
}

/// <summary>One protocol step as displayed, not yet started.</summary>
public class LinkTestStepDto
{
    public uint Index { get; set; }
    public LinkTestProtocol Protocol { get; set; }

    /// <summary>The side that listens for this step.</summary>
    public LinkTestRole Listener { get; set; }
}

/// <summary>Converted from the protobuf view; the client never sees protos (§16.5).</summary>
public class LinkTestProgressDto
{
    public uint Step { get; set; }
    public LinkTestPhaseKind Phase { get; set; }
    public double OfferedMbps { get; set; }
    public double ReceivedMbps { get; set; }
    public double RttMs { get; set; }
    public double Loss { get; set; }
    public uint ElapsedS { get; set; }
    public uint TotalS { get; set; }
}

/// <summary>A run as read by polling; the complete report arrives with the final snapshot.</summary>
public class LinkTestSessionDto
{
    public long SourceInstanceId { get; set; }
    public long DestinationInstanceId { get; set; }
    public LinkTestState State { get; set; }
    public string? Error { get; set; }

    public string TestId { get; set; } = "";

    public List<LinkTestStepDto> Steps { get; set; } = new();

    public DateTime StartedAt { get; set; }
    public DateTime? EndedAt { get; set; }
    public uint? CurrentStep { get; set; }
    /// <summary>
    /// Only the number of results collected so far; the poll response carries no per-result data.
    /// </summary>
    public int SourceResults { get; set; }
    public int DestinationResults { get; set; }
    public LinkTestProgressDto? SourceProgress { get; set; }
    public LinkTestProgressDto? DestinationProgress { get; set; }

    /// <summary>Complete report — present only once the run is finished.</summary>
    public LinkTestReportDto? Report { get; set; }
}

public class LinkTestDistributionDto
{
    public ulong Count { get; set; }
    public double AvgMs { get; set; }
    public double P50Ms { get; set; }
    public double P95Ms { get; set; }
    public double P99Ms { get; set; }
    public double MaxMs { get; set; }
}

public class LinkTestSampleDto
{
    public uint OffsetS { get; set; }
    public double ReceivedMbps { get; set; }
    public double Loss { get; set; }
    public double JitterP99Ms { get; set; }
    public double RttAvgMs { get; set; }
}

/// <summary>Capacity, delay and loss of one direction of one listener pair. Nothing
/// here is aggregated across the two directions or folded into a step verdict.</summary>
public class LinkTestDirectionDto
{
    public LinkTestRole From { get; set; }
    public LinkTestRole To { get; set; }

    public double CapacityMbps { get; set; }
    public bool CapacityAtCeiling { get; set; }

    // Delay (§10): RTT with the listener at rest, valid both directions; the RTT
    // under the link's own load is the StreamStat the listener measured, so it
    // can be absent and stands on its own.
    public double NetworkRttMs { get; set; }
    /// <summary>
    /// Null whenever the measured distribution is absent or holds no samples. It is never sent as a
    /// block of zeros.
    /// </summary>
    public LinkTestDistributionDto? RttIdle { get; set; }
    public LinkTestDistributionDto? RttLoaded { get; set; }

    public LinkTestDistributionDto? Jitter { get; set; }
    public LinkTestDistributionDto? OneWayLatency { get; set; }

    // Loss.
    public double Loss { get; set; }
    public ulong LongestLossBurst { get; set; }
    public ulong Reordered { get; set; }
    public ulong Duplicated { get; set; }

    // Sustained run.
    public double SustainedMbps { get; set; }
    public double SustainedLoss { get; set; }
    public List<LinkTestSampleDto> Sustained { get; set; } = new();
}

/// <summary>One step: the combined outcome, the per-listener verdicts, the UDP path
/// diagnostics and the technical explanation (§6).</summary>
public class LinkTestStepReportDto
{
    public LinkTestStepDto Step { get; set; } = new();
    public LinkTestOutcome Outcome { get; set; }
    public LinkTestOutcome SourceOutcome { get; set; }
    public LinkTestOutcome DestinationOutcome { get; set; }

    /// <summary>Full text — the verdicts themselves carry no free text to truncate.</summary>
    public string? SourceDetail { get; set; }
    public string? DestinationDetail { get; set; }

    public LinkTestUdpPath? UdpToDestination { get; set; }
    public LinkTestUdpPath? UdpToSource { get; set; }
    public bool PtpCommonClock { get; set; }

    public List<LinkTestDirectionDto> Directions { get; set; } = new();
    public string Explanation { get; set; } = "";
}

/// <summary>Which side to push to, the protocol to push and the settings to push
/// with (§7). Settings are direction-scoped: <see cref="MaxChannelsToDestination"/>
/// binds when the source side sends and <see cref="MaxChannelsToSource"/> when the
/// destination side sends — both always carry absolute values.</summary>
public class LinkTestRecommendationDto
{
    public bool Usable { get; set; }
    public LinkTestProtocol Protocol { get; set; }
    public LinkTestRole Listener { get; set; }

    public uint SrtLatencyMs { get; set; }
    public uint PlayoutDelayMs { get; set; }
    public uint PacketTimeUs { get; set; }

    public uint MaxChannelsToDestination { get; set; }
    public uint MaxChannelsToSource { get; set; }

    public List<string> Reasons { get; set; } = new();
    public List<string> Warnings { get; set; } = new();
    public List<string> Actions { get; set; } = new();
}

/// <summary>The complete report: the admin page renders it directly (§12.8).</summary>
public class LinkTestReportDto
{
    public string TestId { get; set; } = "";
    public long CreatedUnixMs { get; set; }

    public LinkTestEndpointDto Source { get; set; } = new();
    public LinkTestEndpointDto Destination { get; set; } = new();

    public List<LinkTestStepReportDto> Steps { get; set; } = new();
    public LinkTestRecommendationDto Recommendation { get; set; } = new();
}

// ---- session → DTO mapping (§16.5: the client never gets protos) ----

public static class LinkTestMapping
{
    /// <summary>The plan the supervisor runs: resolved endpoints plus the settings
    /// the request carried. A run always gets a fresh <c>test_id</c> from here.</summary>
    public static LinkTestPlan ToPlan(this LinkTestStartDto dto)
    {
        // Guid "N" format is 32 hex digits with no hyphens. Every call creates a new id, so
        // starting the same request twice gives two separate runs.
        var plan = new LinkTestPlan
        {
            TestId = Guid.NewGuid().ToString("N"),
            Source = ToEndpoint(dto.Source),
            Destination = ToEndpoint(dto.Destination),
            AllowWithLiveStreams = dto.AllowWithLiveStreams,
            Capacity = new LinkTestCapacitySettings
            {
                Enabled = dto.Capacity,
                MaxMbps = dto.MaxMbps ?? 0.0
            },
            Sustained = new LinkTestSustainedSettings
            {
                DurationS = dto.SustainedSeconds
            }
        };

        plan.Protocols.AddRange(dto.Protocols
            .Where(p => p != LinkTestProtocol.Unspecified)
            .Distinct());    // an empty list means "all" (§5.1)

        return plan;
    }

    /// <summary>
    /// Both addresses are trimmed. A null bind address becomes "", which the plan uses for "let the
    /// OS route".
    /// </summary>
    private static LinkTestEndpoint ToEndpoint(LinkTestEndpointDto dto) => new()
    {
        Address = dto.Address.Trim(),
        Port = dto.Port,
        BindAddress = dto.BindAddress?.Trim() ?? ""
    };

    /// <summary>
    /// A missing endpoint maps to an empty DTO, so Source and Destination in a report are never
    /// null. A blank bind address maps back to null, the reverse of ToEndpoint.
    /// </summary>
    private static LinkTestEndpointDto ToDto(LinkTestEndpoint e) => e == null
        ? new LinkTestEndpointDto()
        : new LinkTestEndpointDto
        {
            Address = e.Address,
            Port = e.Port,
            BindAddress = NullIfEmpty(e.BindAddress)
        };

    /// <summary>
    /// A missing step becomes a step with every field at its default rather than null, so lists of
    /// steps never contain nulls.
    /// </summary>
    public static LinkTestStepDto ToDto(LinkTestStep s) => s == null
        ? new LinkTestStepDto()
        : new LinkTestStepDto { Index = s.Index, Protocol = s.Protocol, Listener = s.Listener };

    /// <summary>
    /// Unlike steps and endpoints, a missing progress stays null, so the client can tell "no
    /// progress yet" from zero progress.
    /// </summary>
    public static LinkTestProgressDto? ToDto(LinkTestProgress p) => p == null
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
            TotalS = p.TotalS
        };

    /// <summary>
    /// Count 0 is treated the same as absent, so the client never shows percentiles computed from
    /// no samples.
    /// </summary>
    private static LinkTestDistributionDto? ToDto(LinkTestDistribution d) =>
        d == null || d.Count == 0 ? null : new LinkTestDistributionDto
        {
            Count = d.Count,
            AvgMs = d.AvgMs,
            P50Ms = d.P50Ms,
            P95Ms = d.P95Ms,
            P99Ms = d.P99Ms,
            MaxMs = d.MaxMs
        };

    /// <summary>
    /// The report itself must not be null; only its Recommendation is checked. The repeated fields
    /// are copied into new lists by ToList, so the DTO does not share them with the report.
    /// </summary>
    public static LinkTestReportDto ToDto(this LinkTestReport report) =>
        new()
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
                        RttAvgMs = x.RttAvgMs
                    }).ToList()
                }).ToList()
            }).ToList(),
            Recommendation = report.Recommendation == null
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
                    Actions = report.Recommendation.Actions.ToList()
                }
        };

    public static LinkTestSessionDto ToDto(this LinkTestSession session) =>
        // Snapshot the session exactly once under its lock; reading public
        // properties piece by piece raced the supervisor and could serve a
        // torn state/report pair.
        session.Read(s => new LinkTestSessionDto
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
            Report = s.Report == null ? null : ToDto(s.Report)
        });

    /// <summary>
    /// Whitespace-only text also becomes null, so "  " turns into null. Non-blank text is returned
    /// untrimmed.
    /// </summary>
    private static string? NullIfEmpty(string value) =>
        string.IsNullOrWhiteSpace(value) ? null : value;
}
