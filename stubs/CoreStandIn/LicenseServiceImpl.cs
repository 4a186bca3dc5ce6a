// CoreStandIn: the stand-in core's LicenseService - it keeps the last licence pushed and reports
// it back. It checks no signature and grants nothing: it only says whether the licence it holds
// has expired. See Program.cs.
using System.Globalization;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using ValbeLia.Protos;

namespace CoreStandIn;

public sealed partial class LicenseServiceImpl(CoreState state) : LicenseService.LicenseServiceBase
{
    public override Task<Empty> PushLicense(PushLicenseRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            state.License = request.Clone();
        return Task.FromResult(new Empty());
    }

    /// <summary>
    /// A core holds one licence, so this answers with it whatever id is asked for; with none held
    /// it answers in demo mode.
    /// </summary>
    public override Task<LicenseInfo> GetLicenseById(GetLicenseByIdRequest request, ServerCallContext context)
    {
        LicenseInfo? held;
        lock (state.Gate)
            held = state.License?.LICENSEINFO?.Clone();
        if (held is null)
            return Task.FromResult(new LicenseInfo { LICENSEMODE = LicenseMode.Demo });

        held.LICENSEMODE = Expired(held.DATETIMEOFEXPIRY) ? LicenseMode.Expired : LicenseMode.Licensed;
        return Task.FromResult(held);
    }

    /// <summary>An expiry that is blank or can't be read is taken as none.</summary>
    private static bool Expired(string expiry) =>
        DateTimeOffset.TryParse(expiry, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var at)
        && at <= DateTimeOffset.UtcNow;
}
