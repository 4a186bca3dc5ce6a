/*
 * Lists why an override code was rejected; None means no error.
 */
namespace ValbeLia.Services.Licensing;

public enum OverrideCodeError
{
    None,
    BadCharacter,
    TooShort,
    UnknownVersion,
    BadPadding,
    BadChecksum,
    NoConfirmationCode
}
