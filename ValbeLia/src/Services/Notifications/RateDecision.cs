/*
 * Lists what a notification rate check decides: send, duplicate, or rate-limited.
 */
using System.Collections.Concurrent;

namespace ValbeLia.Services.Notifications;

public enum RateDecision { Send, Duplicate, RateLimited }
