extern alias CoreStandIn;

using System.Net;
using System.Net.Sockets;
using Google.Protobuf.Reflection;
using ValbeLia.Compatibility;
using ValbeLia.Protos;
using ValbeLia.WebServer.Services;

namespace ValbeLia.Tests;

public class GrpcCoreTests
{
    // The server's own client against the stand-in core on loopback: server info, a heartbeat, a
    // configuration pushed and read back, a licence pushed and read back, and the core's schema,
    // read through reflection, checked against the one this server was built from.
    [Fact]
    public async Task ClientRoundTripsThroughStandInCore()
    {
        var port = FreeLoopbackPort();
        await using var core = CoreStandIn::CoreStandIn.StandInCore.Build(port);
        await core.StartAsync();
        using var client = new AudioEngineGrpcClient(1, $"http://127.0.0.1:{port}", new WebsocketsService());
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(30));
        var ct = timeout.Token;

        var info = await client.GetServerInfo(ct);
        Assert.False(string.IsNullOrEmpty(info.Semver));

        using (var heartbeat = client.GetHeartbeatStream(ct))
        {
            Assert.True(await heartbeat.ResponseStream.MoveNext(ct));
            Assert.True(heartbeat.ResponseStream.Current.Timestamp > 0);
        }

        // Duplex streams travel under field 28 here and 27 in the read-back, so they show that the
        // configuration is read back by field, not echoed as bytes.
        var pushed = new FullConfigurationRequest
        {
            ConfigurationName = "Studio",
            ConfigurationVersion = 7,
            ToneChannels = { new ToneChannel { SessionId = 3, StreamName = "tone", Frequency = 1000, Shape = ToneShape.SineWave } },
            DuplexStreams = { new DuplexStream { SessionId = 9, StreamName = "link", NumberOfChannels = 2 } },
        };
        Assert.Equal(SystemActionStatus.Success, await client.FullConfiguration(pushed));
        var running = await client.GetFullConfiguration(ct);
        Assert.Equal(("Studio", 7L), (running.ConfigurationName, running.ConfigurationVersion));
        Assert.Equal(pushed.ToneChannels, running.ToneChannels);
        Assert.Equal(pushed.DuplexStreams, running.DuplexStreams);

        var licence = new LicenseInfo
        {
            LICENSEID = "lic-1",
            QUANTITIES = new LicenseQuantities { ITEMS = { new LicenseQuantity { ITEM = "sip_clients", QUANTITY = 4 } } },
        };
        await new LicenseService.LicenseServiceClient(client.Channel)
            .PushLicenseAsync(new PushLicenseRequest { LICENSEINFO = licence }, cancellationToken: ct);
        var held = await client.GetCoreLicenseInfo("lic-1", ct);
        Assert.Equal(licence.QUANTITIES, held.QUANTITIES);
        Assert.Equal(("lic-1", LicenseMode.Licensed), (held.LICENSEID, held.LICENSEMODE));

        var coreSchema = await ProtoSchema.FromServerReflectionAsync(client.Channel, ct);
        var findings = ProtoContract.Compare(ProtoSchema.FromAssembly(typeof(AudioEngineGrpcClient).Assembly), coreSchema);
        Assert.True(findings.Count == 0, ProtoContract.Format(findings));
    }

    // A core whose contract lacks a field the server reads and an RPC it calls is reported as
    // breaking on both, and on nothing else.
    [Fact]
    public void ContractCheckReportsWhatTheCoreLacks()
    {
        var files = new List<FileDescriptorProto>();
        var pending = new Stack<FileDescriptor>([SystemReflection.Descriptor]);
        while (pending.TryPop(out var file))
        {
            if (files.Any(f => f.Name == file.Name)) continue;
            files.Add(FileDescriptorProto.Parser.ParseFrom(file.SerializedData));
            foreach (var dependency in file.Dependencies) pending.Push(dependency);
        }
        var core = files.Select(f => f.Clone()).ToList();
        var system = core.Single(f => f.Name == "system.proto");
        var serverInfo = system.MessageType.Single(m => m.Name == "ServerInfo");
        serverInfo.Field.Remove(serverInfo.Field.Single(f => f.Name == "semver"));
        var service = system.Service.Single(s => s.Name == "SystemService");
        service.Method.Remove(service.Method.Single(m => m.Name == "GetHeartbeatStream"));

        var findings = ProtoContract.Compare(ProtoSchema.FromFiles(files), ProtoSchema.FromFiles(core));

        Assert.Equal(
            [("audio_worker.ServerInfo.semver", ContractElement.Field), ("audio_worker.SystemService/GetHeartbeatStream", ContractElement.Method)],
            findings.Select(f => (f.Path, f.Element)).Order());
        Assert.All(findings, f => Assert.Equal((ContractSeverity.Breaking, ContractChange.MissingOnCore), (f.Severity, f.Change)));
    }

    // Two instances registered on one address: removing the older one leaves the newer one's TLS
    // and CA on that address.
    [Fact]
    public void RemovingAnInstanceKeepsTheNewerOneOnTheSameAddress()
    {
        using var key = System.Security.Cryptography.ECDsa.Create();
        using var ca = new System.Security.Cryptography.X509Certificates.CertificateRequest("CN=Shared CA", key,
            System.Security.Cryptography.HashAlgorithmName.SHA256).CreateSelfSigned(DateTimeOffset.UtcNow, DateTimeOffset.UtcNow.AddDays(1));
        const string address = "http://shared-core.test:7001";
        Security.CoreTrust.Set(9001, address, ca.ExportCertificatePem(), true, "older");
        Security.CoreTrust.Set(9002, address, ca.ExportCertificatePem(), true, "newer");

        Security.CoreTrust.Remove(9001);

        Assert.Equal((true, true), Security.CoreTrust.Describe(address));
        Security.CoreTrust.Remove(9002);
    }

    internal static int FreeLoopbackPort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
