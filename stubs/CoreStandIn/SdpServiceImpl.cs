// CoreStandIn: the stand-in core's SdpService. A scan listens for SAP announcements (RFC 2974) on
// the SDP address and port of its settings (SAP's 239.255.255.255:9875 when unset) and keeps the
// SDP of each until it is deleted; its own records are the SDP of the outbound streams it holds,
// which it announces nowhere. Records travel as SDP text. See Program.cs.
using System.Net;
using System.Net.Sockets;
using System.Text;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using ValbeLia.Protos;

namespace CoreStandIn;

public sealed class SdpServiceImpl(CoreState state, ControlState control) : SdpService.SdpServiceBase
{
    private const string SapAddress = "239.255.255.255";
    private const int SapPort = 9875;

    /// <summary>A new scan starts with no records; a scan already running goes on.</summary>
    public override Task<Empty> StartSdpScan(Empty request, ServerCallContext context)
    {
        string address;
        int port;
        lock (state.Gate)
        {
            address = state.Settings.SdpAddress is { Length: > 0 } set ? set : SapAddress;
            port = state.Settings.SdpPort > 0 ? (int)state.Settings.SdpPort : SapPort;
        }
        lock (control.Gate)
            if (control.SdpScan is not null)
                return Task.FromResult(new Empty());
        if (!IPAddress.TryParse(address, out var group))
            throw new RpcException(new Status(StatusCode.FailedPrecondition, $"The SDP address '{address}' isn't an IP address."));
        var udp = new UdpClient(group.AddressFamily);
        try
        {
            udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            udp.Client.Bind(new IPEndPoint(group.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, port));
            if (group.IsIPv6Multicast || (group.AddressFamily == AddressFamily.InterNetwork && group.GetAddressBytes()[0] is >= 224 and <= 239))
                udp.JoinMulticastGroup(group);
        }
        catch (SocketException e)
        {
            udp.Dispose();
            throw new RpcException(new Status(StatusCode.Unavailable, $"Can't listen for SAP on {address}:{port}: {e.Message}"));
        }
        var scan = new CancellationTokenSource();
        lock (control.Gate)
        {
            control.SdpRecords.Clear();
            control.SdpScan = scan;
        }
        _ = Listen(udp, scan.Token);
        return Task.FromResult(new Empty());
    }

    public override Task<Empty> StopSdpScan(Empty request, ServerCallContext context)
    {
        lock (control.Gate)
        {
            control.SdpScan?.Cancel();
            control.SdpScan = null;
        }
        return Task.FromResult(new Empty());
    }

    public override Task<GetSdpRecordsResponse> GetSdpRecords(Empty request, ServerCallContext context)
    {
        lock (control.Gate)
            return Task.FromResult(new GetSdpRecordsResponse { SdpRecords = { control.SdpRecords.Values.Select(ByteString.CopyFrom) } });
    }

    public override Task<GetSdpRecordsResponse> GetMySdpRecords(Empty request, ServerCallContext context)
    {
        var response = new GetSdpRecordsResponse();
        lock (state.Gate)
        {
            var origin = state.Settings.AudioInterfaceAddress is { Length: > 0 } set ? set : "127.0.0.1";
            foreach (var stream in state.Configuration.OutboundStreams)
            {
                var destination = stream.DestinationAddresses.FirstOrDefault() ?? new RemoteAddress();
                var multicast = IPAddress.TryParse(destination.IpAddress, out var ip) && ip.AddressFamily == AddressFamily.InterNetwork && ip.GetAddressBytes()[0] is >= 224 and <= 239;
                var codec = stream.Codec switch { Codec.L16 => "L16", Codec.L24 => "L24", Codec.Opus => "opus", Codec.G711U => "PCMU", Codec.G711A => "PCMA", _ => stream.Codec.ToString() };
                response.SdpRecords.Add(ByteString.CopyFromUtf8(string.Join("\r\n",
                    "v=0",
                    $"o=- {stream.SessionId} {stream.SessionVersion} IN IP4 {origin}",
                    $"s={(stream.StreamName.Length > 0 ? stream.StreamName : $"Stream {stream.SessionId}")}",
                    $"c=IN IP4 {destination.IpAddress}{(multicast ? $"/{state.Settings.MulticastTtl}" : "")}",
                    "t=0 0",
                    $"m=audio {destination.Port} RTP/AVP 96",
                    $"a=rtpmap:96 {codec}/{stream.SampleRate}/{stream.NumberOfChannels}",
                    "") + "\r\n"));
            }
        }
        return Task.FromResult(response);
    }

    /// <summary>The records held, then each one the scan hears, until the caller cancels.</summary>
    public override async Task StreamSdpRecords(Empty request, IServerStreamWriter<SdpRecordMessage> responseStream, ServerCallContext context)
    {
        var (next, stop) = control.Follow(control.SdpFollowers);
        try
        {
            List<byte[]> held;
            lock (control.Gate) held = control.SdpRecords.Values.ToList();
            foreach (var record in held)
                await responseStream.WriteAsync(new SdpRecordMessage { SdpRecord = ByteString.CopyFrom(record) }, context.CancellationToken);
            await foreach (var record in next.ReadAllAsync(context.CancellationToken))
                await responseStream.WriteAsync(new SdpRecordMessage { SdpRecord = ByteString.CopyFrom(record) }, context.CancellationToken);
        }
        catch (OperationCanceledException)
        {
        }
        finally
        {
            stop();
        }
    }

    private async Task Listen(UdpClient udp, CancellationToken token)
    {
        using (udp)
        {
            try
            {
                while (true)
                {
                    var packet = await udp.ReceiveAsync(token);
                    if (Announcement(packet.Buffer) is not { } heard) continue;
                    lock (control.Gate)
                    {
                        if (heard.Deleted) control.SdpRecords.Remove(heard.Key);
                        else control.SdpRecords[heard.Key] = heard.Sdp;
                    }
                    if (!heard.Deleted) control.Tell(control.SdpFollowers, heard.Sdp);
                }
            }
            catch (OperationCanceledException)
            {
            }
        }
    }

    /// <summary>
    /// A SAP packet of version 1, neither encrypted nor compressed: its origin and message id
    /// name the announcement, T says whether it deletes it, and the SDP follows the optional
    /// payload type.
    /// </summary>
    private static (string Key, bool Deleted, byte[] Sdp)? Announcement(byte[] packet)
    {
        if (packet.Length < 4 || packet[0] >> 5 != 1 || (packet[0] & 0x03) != 0) return null;
        var originLength = (packet[0] & 0x10) != 0 ? 16 : 4;
        var at = 4 + originLength + packet[1] * 4;
        if (packet.Length < at) return null;
        var payload = packet.AsSpan(at);
        if (!payload.StartsWith("v=0"u8))
        {
            var end = payload.IndexOf((byte)0);
            if (end < 0) return null;
            payload = payload[(end + 1)..];
        }
        var key = $"{new IPAddress(packet.AsSpan(4, originLength))}/{packet[2] << 8 | packet[3]}";
        return (key, (packet[0] & 0x04) != 0, payload.ToArray());
    }
}
