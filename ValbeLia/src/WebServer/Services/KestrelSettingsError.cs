/*
 * Lists why Kestrel endpoint settings were rejected. JsonStringEnumConverter writes each error to
 * JSON by its member name.
 */
using System.Text.Json.Serialization;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Services;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum KestrelSettingsError
{
    NoEndpoint,
    InvalidName,
    DuplicateName,
    InvalidUrl,
    PortConflict,
    CertificateRequired,
    CertificateNotInstalled,
    CertificatePassword,
    CertificateInUse,
    CertificateNotFound
}
