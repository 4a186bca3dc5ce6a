using ValbeLia.Protos;
using ValbeLia.Services.LinkTest;

namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>An endpoint a test listens on. `Address` is what the other end connects to; `BindAddress`, when set, is
/// where this side actually listens.</summary>
public class LinkTestEndpointDto
{
    /// <summary>
    /// The address may differ from where this side binds, for example behind NAT, so both are kept.
    /// </summary>
    public string Address { get; set; } = "";

    public int Port { get; set; }

    public string? BindAddress { get; set; }
}

/// <summary>What the browser sends to start a test. `Protocols` is in the order they will be run.</summary>
public class LinkTestStartDto
{
    public long SourceInstanceId { get; set; }

    public long DestinationInstanceId { get; set; }

    public LinkTestEndpointDto Source { get; set; } = new();

    public LinkTestEndpointDto Destination { get; set; } = new();

    /// <summary>
    /// An empty list gives a test with no steps.
    /// </summary>
    public List<LinkTestProtocol> Protocols { get; set; } = [];

    /// <summary>True for a capacity ramp instead of fixed-rate measurement steps.</summary>
    public bool Capacity { get; set; }

    /// <summary>
    /// Null means no ceiling was given; in a capacity ramp the ceiling is what CapacityAtCeiling is
    /// measured against.
    /// </summary>
    public double? MaxMbps { get; set; }

    /// <summary>How long each direction is held at its confirmed rate.</summary>
    public uint SustainedSeconds { get; set; }

    /// <summary>
    /// Unless set, the test may refuse to run while live streams are carried.
    /// </summary>
    public bool AllowWithLiveStreams { get; set; }
}

/// <summary>One planned step — its place in plan order and which transport and which listener it uses.</summary>
public class LinkTestStepDto
{
    /// <summary>
    /// The step's position in plan order; Step and CurrentStep elsewhere refer to this value.
    /// </summary>
    public uint Index { get; set; }

    public LinkTestProtocol Protocol { get; set; }

    public LinkTestRole Listener { get; set; }
}

/// <summary>One measurement, as the page shows it while a step is running.</summary>
public class LinkTestProgressDto
{
    public uint Step { get; set; }

    public LinkTestPhaseKind Phase { get; set; }

    /// <summary>What was being asked for at this moment, in Megabits per second.</summary>
    public double OfferedMbps { get; set; }

    /// <summary>What was actually being received, in Megabits per second.</summary>
    public double ReceivedMbps { get; set; }

    public double RttMs { get; set; }

    /// <summary>
    /// The unit is not fixed here; read it the same way as the report's Loss.
    /// </summary>
    public double Loss { get; set; }

    /// <summary>Seconds into this step so far.</summary>
    public uint ElapsedS { get; set; }

    /// <summary>
    /// ElapsedS against TotalS gives the step's progress; 12 of 30 is 40%.
    /// </summary>
    public uint TotalS { get; set; }
}

/// <summary>An in-flight or finished test session, with each end's own progress.</summary>
public class LinkTestSessionDto
{
    public string TestId { get; set; } = "";

    public long SourceInstanceId { get; set; }

    public long DestinationInstanceId { get; set; }

    public LinkTestState State { get; set; }

    public string? Error { get; set; }

    public DateTime StartedAt { get; set; }

    public DateTime? EndedAt { get; set; }

    /// <summary>
    /// Null before any step starts or once none is running.
    /// </summary>
    public uint? CurrentStep { get; set; }

    /// <summary>How many results each end has produced.</summary>
    public int SourceResults { get; set; }

    public int DestinationResults { get; set; }

    /// <summary>Each end's own running view, or null when it has none.</summary>
    public LinkTestProgressDto? SourceProgress { get; set; }

    public LinkTestProgressDto? DestinationProgress { get; set; }

    /// <summary>Every step the session will run, in plan order.</summary>
    public List<LinkTestStepDto> Steps { get; set; } = [];

    public LinkTestReportDto? Report { get; set; }
}

/// <summary>One sample of a sustained hold.</summary>
public class LinkTestSampleDto
{
    /// <summary>Seconds since holding began.</summary>
    public uint OffsetS { get; set; }

    public double ReceivedMbps { get; set; }

    public double Loss { get; set; }

    public double JitterP99Ms { get; set; }

    public double RttAvgMs { get; set; }
}

/// <summary>One direction of a finished test.</summary>
public class LinkTestDirectionDto
{
    public LinkTestRole From { get; set; }

    public LinkTestRole To { get; set; }

    /// <summary>What the direction carried, in Megabits per second.</summary>
    public double CapacityMbps { get; set; }

    /// <summary>For a capacity test: whether the direction reached the configured rate ceiling.</summary>
    public bool CapacityAtCeiling { get; set; }

    public double NetworkRttMs { get; set; }

    /// <summary>
    /// Declared non-null but only initialised with null!, so it must be set before serialising.
    /// </summary>
    public LinkTestDistributionDto RttIdle { get; set; } = null!;

    public LinkTestDistributionDto RttLoaded { get; set; } = null!;

    public LinkTestDistributionDto Jitter { get; set; } = null!;

    /// <summary>Null where it was not measured.</summary>
    public LinkTestDistributionDto? OneWayLatency { get; set; }

    public double Loss { get; set; }

    public ulong LongestLossBurst { get; set; }

    public ulong Reordered { get; set; }

    public ulong Duplicated { get; set; }

    /// <summary>
    /// Rate and loss over the sustained hold, summarised from the Sustained samples.
    /// </summary>
    public double SustainedMbps { get; set; }

    public double SustainedLoss { get; set; }

    public List<LinkTestSampleDto> Sustained { get; set; } = [];
}

/// <summary>One step of the report, in plan order.</summary>
public class LinkTestStepReportDto
{
    public LinkTestStepDto Step { get; set; } = new();

    /// <summary>The test's own answer for this step.</summary>
    public LinkTestOutcome Outcome { get; set; }

    /// <summary>What each end reported for this step.</summary>
    public LinkTestOutcome SourceOutcome { get; set; }

    public LinkTestOutcome DestinationOutcome { get; set; }

    /// <summary>Each end's own account of what it observed, where it gave one.</summary>
    public string? SourceDetail { get; set; }

    public string? DestinationDetail { get; set; }

    /// <summary>
    /// Null where that UDP path was not examined for this step.
    /// </summary>
    public LinkTestUdpPath? UdpToDestination { get; set; }

    public LinkTestUdpPath? UdpToSource { get; set; }

    public string Explanation { get; set; } = "";

    public List<LinkTestDirectionDto> Directions { get; set; } = [];

    /// <summary>
    /// Whether both ends shared a PTP clock; one-way latency relies on that.
    /// </summary>
    public bool PtpCommonClock { get; set; }
}

/// <summary>The whole exchange once it has ended.</summary>
public class LinkTestReportDto
{
    public string TestId { get; set; } = "";

    public long CreatedUnixMs { get; set; }

    public LinkTestEndpointDto Source { get; set; } = new();

    public LinkTestEndpointDto Destination { get; set; } = new();

    public List<LinkTestStepReportDto> Steps { get; set; } = [];

    /// <summary>
    /// Always present, so the page can read it without a null check.
    /// </summary>
    public LinkTestRecommendationDto Recommendation { get; set; } = new();
}
