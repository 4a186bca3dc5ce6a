namespace ValbeLia.Models.Enums;

/// <summary>
/// Streaming kinds for gRPC methods: client, server and bidirectional, with Unspecified as zero.
/// </summary>
public enum GrpcStreamType
{
    Unspecified = 0,
    ClientStreaming = 1,
    ServerStreaming = 2,
    BidiStreaming = 3,
}
