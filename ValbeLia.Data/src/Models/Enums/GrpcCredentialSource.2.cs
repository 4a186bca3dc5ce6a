/*
 * gRPC credential origin: Generated (0, the default) or Uploaded (1).
 */
namespace ValbeLia.Models.Enums;

public enum GrpcCredentialSource
{
    Generated,
    Uploaded,
}
