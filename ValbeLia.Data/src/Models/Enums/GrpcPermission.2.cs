/*
 * gRPC permissions; Unspecified is zero, then View through Public, numbered 1 to 6.
 */
namespace ValbeLia.Models.Enums;

public enum GrpcPermission
{
    Unspecified,
    View,
    Operate,
    Configure,
    Administer,
    Peer,
    Public,
}
