namespace ValbeLia.Models.Enums;

/// <summary>
/// gRPC permission levels with Unspecified as zero; Public has the highest code, 6.
/// </summary>
public enum GrpcPermission
{
    Unspecified = 0,
    View = 1,
    Operate = 2,
    Configure = 3,
    Administer = 4,
    Peer = 5,
    Public = 6,
}
