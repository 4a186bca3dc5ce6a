namespace ValbeLia.Models.Enums;

/// <summary>
/// Kinds of gRPC principal; Anonymous is zero, the default enum value.
/// </summary>
public enum GrpcAuthPrincipalKind
{
    Anonymous = 0,
    ApiKey = 1,
    Local = 2,
    Certificate = 3,
}
