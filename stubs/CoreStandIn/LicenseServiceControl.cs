// CoreStandIn: what the stand-in core uses of its licence - the interface channels, recording
// channels and SIP clients of its running configuration, within the licence held and beyond it
// (demo). It refuses nothing, so nothing is counted as refused. See Program.cs.
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using ValbeLia.Protos;

namespace CoreStandIn;

public sealed partial class LicenseServiceImpl
{
    public override Task<GetLicenseUsageResponse> GetLicenseUsage(Empty request, ServerCallContext context)
    {
        var response = new GetLicenseUsageResponse();
        lock (state.Gate)
        {
            var held = state.Configuration;
            var used = new Dictionary<string, int>
            {
                ["interface_channels"] = held.InboundStreams.Sum(s => Math.Max(1, s.NumberOfChannels)) + held.OutboundStreams.Sum(s => Math.Max(1, s.NumberOfChannels))
                    + held.DuplexStreams.Sum(d => Math.Max(1, (int)d.NumberOfChannels)),
                ["recording_channels"] = held.AudioRecordings.Sum(r => Math.Max(1, r.NumberOfChannels)),
                ["sip_clients"] = held.SipAccounts.Count,
            };
            var licensed = (state.License?.LICENSEINFO?.QUANTITIES?.ITEMS ?? [])
                .GroupBy(i => i.ITEM).ToDictionary(g => g.Key, g => g.Sum(i => i.QUANTITY));
            foreach (var item in used.Keys.Union(licensed.Keys))
            {
                var inUse = used.GetValueOrDefault(item);
                var withinLicence = Math.Min(inUse, Math.Max(0, licensed.GetValueOrDefault(item)));
                response.Items.Add(new LicenseItemUsage { Item = item, UsedLicensed = withinLicence, UsedDemo = inUse - withinLicence });
            }
        }
        return Task.FromResult(response);
    }
}
