/*
 * Maps the retired ASIO provider identifier to the WASAPI one, passing every other value,
 * including null, through unchanged.
 */
using System;

namespace ValbeLia.Startup
{
    public static class RetiredAudioProviders
    {
        public const string Asio = "WINDOWS_ASIO";
        public const string Wasapi = "WINDOWS_WASAPI";

        public static string Normalize(string? provider)
        {
            return string.Equals(provider, Asio, StringComparison.Ordinal) ? Wasapi : provider!;
        }
    }
}
