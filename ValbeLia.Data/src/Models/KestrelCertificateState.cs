using System.Text.Json.Serialization;

namespace ValbeLia.Models;

/// <summary>
/// Where the admin UI's TLS certificate comes from.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum KestrelCertificateState
{
    /// <summary>No TLS configured.</summary>
    None = 0,

    /// <summary>Certificate loaded from a file path.</summary>
    File = 1,

    /// <summary>Certificate loaded from the Windows certificate store.</summary>
    Store = 2,

    /// <summary>
    /// A certificate source is configured but its backing file or store entry is absent.
    /// </summary>
    Missing = 3,

    /// <summary>
    /// Certificate or key is configured but cannot be read.
    /// </summary>
    Unreadable = 4,
}
