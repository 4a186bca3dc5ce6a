namespace ValbeLia.Models.Enums;

/// <summary>
/// gRPC roles from Viewer (1) to Admin (4), plus Peer (5); zero is Unspecified.
/// </summary>
public enum GrpcAuthRole
{
    Unspecified = 0,
    Viewer = 1,
    Operator = 2,
    Engineer = 3,
    Admin = 4,
    Peer = 5,
}
