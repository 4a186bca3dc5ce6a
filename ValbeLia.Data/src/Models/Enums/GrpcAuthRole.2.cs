/*
 * gRPC roles; Unspecified is zero, then Viewer through Admin, then Peer.
 */
namespace ValbeLia.Models.Enums;

public enum GrpcAuthRole
{
    Unspecified,
    Viewer,
    Operator,
    Engineer,
    Admin,
    Peer,
}
