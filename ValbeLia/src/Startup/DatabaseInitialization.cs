using System;

namespace ValbeLia.Startup;

public static partial class DatabaseInitialization
{
    // The database server may still be coming up when this host starts, so a failed
    // connection attempt is retried a few times with a growing delay.
    internal const int StartupAttempts = 8;

    /// <summary>
    /// Doubles from 2 s and caps at 30 s. Attempts 1 to 7 wait 2, 4, 8, 16, 30, 30 and 30 seconds,
    /// 120 in all.
    /// </summary>
    internal static TimeSpan StartupDelay(int attempt) =>
        TimeSpan.FromSeconds(Math.Min(30, 2 * Math.Pow(2, attempt - 1)));

    internal static T RetryUntilReachable<T>(
        Func<T> action,
        int attempts,
        Func<int, TimeSpan> delay,
        Action<TimeSpan> sleep,
        Action<int, Exception> onFailure)
    {
        for (var attempt = 1; ; attempt++)
        {
            try
            {
                return action();
            }
            catch (Exception exception) when (attempt < attempts)
            {
                onFailure(attempt, exception);
                sleep(delay(attempt));
            }
        }
    }
}
