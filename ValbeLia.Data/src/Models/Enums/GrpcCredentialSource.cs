namespace ValbeLia.Models.Enums;

/// <summary>
/// Whether a gRPC credential was Generated (0, the default) or Uploaded.
/// </summary>
public enum GrpcCredentialSource
{
    Generated = 0,
    Uploaded = 1,
}
