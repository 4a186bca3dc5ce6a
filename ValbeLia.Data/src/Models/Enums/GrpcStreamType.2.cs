/*
 * gRPC stream kinds; Unspecified is zero, then client, server and bidirectional.
 */
namespace ValbeLia.Models.Enums;

public enum GrpcStreamType
{
    Unspecified,
    ClientStreaming,
    ServerStreaming,
    BidiStreaming,
}
