/*
 * Three gRPC authentication modes; Off is zero and so the default.
 */
namespace ValbeLia.Models.Enums;

public enum GrpcAuthMode
{
    Off,
    Permissive,
    Required,
}
