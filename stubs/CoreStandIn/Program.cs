// CoreStandIn: a stand-in for the audio engine core ("core") that the server commands over gRPC.
// It is a plain gRPC server on loopback (HTTP/2 without TLS) built from the server's own .proto
// files, with gRPC server reflection. It keeps in memory what it is sent and answers reads from
// it; it is not a rebuild of the engine and moves no audio.
//
// Start: dotnet run --project stubs/CoreStandIn -- <port>   (the server reaches it at http://127.0.0.1:<port>)

if (args.Length != 1 || !int.TryParse(args[0], out var port) || port is < 1 or > 65535)
{
    Console.Error.WriteLine("usage: CoreStandIn <port>");
    return 2;
}

var app = CoreStandIn.StandInCore.Build(port);
await app.RunAsync();
return 0;
