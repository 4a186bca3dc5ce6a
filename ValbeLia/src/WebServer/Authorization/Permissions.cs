namespace ValbeLia.WebServer.Authorization;

/// <summary>
/// The read and write policy names of a section, as declared by AuthorizationPolicies and
/// registered by SectionAuthorizationRegistration.
/// </summary>
public static class Permissions
{
    public static class AudioNetworkConfigurations
    {
        public const string Read = PermissionGroups.AudioNetworkConfigurations + Access.ReadSuffix;
        public const string Write = PermissionGroups.AudioNetworkConfigurations + Access.WriteSuffix;
    }

    public static class SystemConfiguration
    {
        public const string Read = PermissionGroups.SystemConfiguration + Access.ReadSuffix;
        public const string Write = PermissionGroups.SystemConfiguration + Access.WriteSuffix;
    }
}
