/*
 * Certificate states for Kestrel; the converter makes System.Text.Json read and write them as
 * names rather than numbers.
 */
using System.Text.Json.Serialization;

namespace ValbeLia.Models;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum KestrelCertificateState
{
    None,
    File,
    Store,
    Missing,
    Unreadable,
}
