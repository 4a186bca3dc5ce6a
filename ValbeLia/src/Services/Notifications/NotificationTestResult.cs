namespace ValbeLia.Services.Notifications;

// One recipient's outcome from a test send through a configured channel.
public sealed record NotificationTestResult(long RecipientId, string Recipient, bool Success,
    string? Error);
