namespace ValbeLia.Services.Notifications
{
    /// <summary>One attempted delivery of a channel test. The destination is reported back so the
    /// admin sees where the test actually went, rather than assuming it went where the form said.</summary>
    public sealed record NotificationTestResult(long RecipientId, string Recipient, bool Success, string Error);
}
