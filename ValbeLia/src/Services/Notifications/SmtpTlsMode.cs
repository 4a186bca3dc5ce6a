/*
 * Selects how SMTP connections use TLS; Auto is the default value.
 */
namespace ValbeLia.Services.Notifications;

public enum SmtpTlsMode
{
    Auto,

    None,

    StartTls,

    Implicit
}
