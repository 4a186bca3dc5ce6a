/*
 * Builds a MIME message with both plain-text and HTML parts and delivers it through an SMTP server
 * using MailKit. Connection security and port come from the channel settings, sign-in happens only
 * when a username is set, and the result carries the message's Message-Id. MailKit failures inside
 * the send are rewrapped as NotificationSendException with a retry flag. Sign-in failures, 5xx
 * replies and TLS handshake failures are permanent, while 4xx replies and other network or
 * protocol errors are transient.
 */
using MailKit;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using ValbeLia.Models;

namespace ValbeLia.Services.Notifications.Senders;

/// <summary>
/// Sends notifications through an SMTP server over implicit TLS (465), STARTTLS(587), or plaintext.
/// </summary>
public sealed class SmtpSender : INotificationSender
{
    public NotificationProvider Provider => NotificationProvider.Smtp;

    public async Task<SendResult> SendAsync(
        NotificationChannelContext channel, string address, NotificationMessage message,
        CancellationToken cancellationToken)
    {
        var settings = channel.Settings;

        var mime = new MimeMessage();
        mime.From.Add(new MailboxAddress(settings.FromName ?? "BradaVik", settings.FromAddress));
        // MailboxAddress.Parse sits outside the try below, so a malformed address throws its parse
        // exception unwrapped rather than as a NotificationSendException.
        mime.To.Add(MailboxAddress.Parse(address));
        mime.Subject = message.EmailSubject();
        mime.Body = new BodyBuilder
        {
            TextBody = message.EmailText(),
            HtmlBody = message.EmailHtml()
        }.ToMessageBody();

        // Any TlsMode not listed falls to Auto, which leaves the choice to MailKit.
        var tls = settings.TlsMode switch
        {
            SmtpTlsMode.None => SecureSocketOptions.None,
            SmtpTlsMode.StartTls => SecureSocketOptions.StartTls,
            SmtpTlsMode.Implicit => SecureSocketOptions.SslOnConnect,
            _ => SecureSocketOptions.Auto
        };
        // Without an explicit port, only Implicit defaults to 465; every other mode, None
        // included, defaults to 587.
        var port = settings.Port ?? (settings.TlsMode == SmtpTlsMode.Implicit ? 465 : 587);

        // Timeout is in milliseconds, so each network operation is bounded to 15 seconds.
        using var client = new SmtpClient { Timeout = 15_000 };
        try
        {
            await client.ConnectAsync(settings.Host!, port, tls, cancellationToken);
            if (!string.IsNullOrWhiteSpace(settings.Username))
            {
                // A null secret is sent as an empty password rather than skipping sign-in.
                await client.AuthenticateAsync(settings.Username!, channel.Secret ?? "", cancellationToken);
            }

            await client.SendAsync(mime, cancellationToken);
            await client.DisconnectAsync(true, cancellationToken);
            return new SendResult(mime.MessageId);
        }
        catch (MailKit.Security.AuthenticationException ex)
        {
            throw new NotificationSendException("SMTP sign-in failed: " + ex.Message, transient: false, ex);
        }
        catch (SmtpCommandException ex)
        {
            // 4xx is a temporary rejection (retryable); 5xx is permanent.
            var retryable = (int)ex.StatusCode >= 400 && (int)ex.StatusCode < 500;
            // For example, 421 or 450 marks the failure retryable, while 550 or 554 does not.
            throw new NotificationSendException(
                $"SMTP server refused the message ({(int)ex.StatusCode}): {ex.Message}", retryable, ex);
        }
        catch (Exception ex) when (ex is SmtpProtocolException or System.Net.Sockets.SocketException
            or IOException or TimeoutException or ServiceNotConnectedException or SslHandshakeException)
        {
            // A TLS handshake refusal is a permanent server/policy decision, not a transient
            // network blip — retrying it just hammers the peer.
            throw new NotificationSendException("SMTP: " + ex.Message, transient: ex is not SslHandshakeException, ex);
        }
    }
}
