/*
 * gRPC credential owners: AdminUser (0, the default) or ActiveDirectoryGroup (1).
 */
namespace ValbeLia.Models.Enums;

public enum GrpcCredentialOwnerKind
{
    AdminUser,
    ActiveDirectoryGroup,
}
