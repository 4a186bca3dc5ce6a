namespace ValbeLia.Models.Enums;

/// <summary>
/// Owner of a gRPC credential: an admin user (0) or a directory group (1).
/// </summary>
public enum GrpcCredentialOwnerKind
{
    AdminUser = 0,
    ActiveDirectoryGroup = 1,
}
