using Microsoft.Extensions.Logging;

namespace ValbeLia.Security;

/// Turns secrets that could not be decrypted into a loud failure — see
/// <see cref="SecretColumns"/>.
public static class SecretGuard
{
    /// Compares the process-wide count of undecryptable secrets with the count
    /// taken before the action; if it moved, logs the error and throws
    /// InvalidOperationException.
    public static void RefuseIfUndecryptable(
        ILogger logger, long undecryptableBefore, string action)
    {
        // Any change counts. Because the count is process-wide, a failure recorded by concurrent
        // work during the action also makes this throw.
        if (SecretColumns.UndecryptableCount == undecryptableBefore)
        {
            return;
        }

        logger.LogError("Won't {Action}: {Message}", action, SecretColumns.UndecryptableMessage);
        throw new InvalidOperationException(SecretColumns.UndecryptableMessage);
    }
}
