/*
 * Kinds of gRPC caller identity; Anonymous is zero and the default.
 */
namespace ValbeLia.Models.Enums;

public enum GrpcAuthPrincipalKind
{
    Anonymous,
    ApiKey,
    Local,
    Certificate,
}
