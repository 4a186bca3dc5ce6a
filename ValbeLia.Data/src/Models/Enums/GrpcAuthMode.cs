/*
 * gRPC authentication modes Off, Permissive and Required; Off is the zero default.
 */
namespace ValbeLia.Models.Enums;

public enum GrpcAuthMode
{
    Off = 0,
    Permissive = 1,
    Required = 2,
}
