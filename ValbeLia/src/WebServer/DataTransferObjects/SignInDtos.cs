using ValbeLia.Models;

namespace ValbeLia.WebServer.DataTransferObjects;

// Sign-in and directory server DTOs of AuthenticationController and DirectoryServerController,
// with the members they read and set.

public class LoginRequestDto
{
    public string Username { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
    /// <summary>The local domain, or a directory's domain when no DirectoryServerId is given.</summary>
    public string? Domain { get; set; }
    public long? DirectoryServerId { get; set; }
}

public class ChangePasswordRequestDto
{
    public string CurrentPassword { get; set; } = string.Empty;
    public string NewPassword { get; set; } = string.Empty;
    public string ConfirmPassword { get; set; } = string.Empty;
}

public class SignInDirectoryDto
{
    public long Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Domain { get; set; } = string.Empty;
    public bool IsEntra { get; set; }
}

/// <summary>The directories offered on the sign-in page besides the local accounts.</summary>
public class SignInOptionsDto
{
    public List<SignInDirectoryDto> Directories { get; set; } = new();
}

public class DirectoryServerDto
{
    public long Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public DirectoryServerKind Kind { get; set; }
    public bool Enabled { get; set; } = true;
    public bool UseForAdmin { get; set; }
    public bool UseForPanelUsers { get; set; }
    public int SortOrder { get; set; }

    public string? Domain { get; set; }
    public string Host { get; set; } = string.Empty;
    public int Port { get; set; }
    public DirectoryServerTransport Transport { get; set; } = DirectoryServerTransport.Ldaps;
    public string? CaCertificatePem { get; set; }
    public string BaseDn { get; set; } = string.Empty;
    public string? BindFormat { get; set; }
    public string? UserFilter { get; set; }
    public bool NestedGroups { get; set; } = true;
    public int SessionHours { get; set; } = 12;

    public string? TenantId { get; set; }
    public string? ClientId { get; set; }
    /// <summary>Sent to set a new secret; null keeps the stored one. Never sent back.</summary>
    public string? ClientSecret { get; set; }
    public bool HasClientSecret { get; set; }
    public string? AuthorityHost { get; set; }
    public string? AdminRedirectUri { get; set; }
}

public class DirectoryServerTestRequestDto
{
    public string Username { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
}

public class DirectoryServerTestResultDto
{
    public bool Ok { get; set; }
    public string? Error { get; set; }
    public string? UserDn { get; set; }
    public List<string> Groups { get; set; } = new();
    public List<string> AdminGroups { get; set; } = new();
}
