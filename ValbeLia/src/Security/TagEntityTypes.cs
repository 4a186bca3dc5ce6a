namespace ValbeLia.Security;

/// <summary>The entity types a panel security tag can be attached to.</summary>
/// <remarks>These are the <i>entity</i> names, unlike the permission sections which are
/// their controllers' names.</remarks>
public static class TagEntityTypes
{
    public const string Partition = "Partition";
    public const string Instance = "QuameniaInstance";
    public const string Configuration = "AudioNetworkConfiguration";
    public const string SchedulerEvent = "SchedulerEvent";
    public const string PanelUser = "PanelUser";
    public const string AdminUser = "AdminUser";
    public const string AdminGroup = "AdminGroup";
    public const string AdminApiKey = "AdminApiKey";
    public const string DirectoryServer = "DirectoryServer";
    public const string CertificateAuthority = "CertificateAuthority";
    public const string Credential = "GrpcCredential";
    public const string LicenseProfile = "LicenseProfile";

    /// <summary>Folds an entity-type name onto its canonical form by trimming it and
    /// dropping a trailing "Controller".</summary>
    public static string Normalize(string type)
    {
        // Trims first, then removes a single trailing "Controller", matched case-sensitively; for
        // example " QuameniaInstanceController" becomes "QuameniaInstance".
        return type.Trim().EndsWith("Controller", StringComparison.Ordinal)
            ? type.Trim()[..^"Controller".Length]
            : type.Trim();
    }

    /// <summary>Whether a name is usable as an entity type: non-blank, at most 64
    /// characters, letters and digits only.</summary>
    public static bool IsValid(string type)
    {
        // Tests the string as given, without normalizing it. char.IsLetterOrDigit accepts any
        // Unicode letter or digit, so underscores, dashes and spaces fail.
        return !string.IsNullOrWhiteSpace(type) && type.Length <= 64 && type.All(char.IsLetterOrDigit);
    }
}
