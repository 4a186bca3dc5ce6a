namespace ValbeLia
{
    public static class GrpcAddress
    {
        public static int? PortOf(string address)
        {
            if (!TryParse(address, out Uri uri) || uri.IsDefaultPort || uri.Port <= 0)
            {
                return null;
            }

            return uri.Port;
        }

        /// <summary>
        /// Returns the normalized address with its port replaced, or null when parsing fails.
        /// </summary>
        public static string WithPort(string address, int port)
        {
            if (!TryParse(address, out Uri uri) || port < 1 || port > 65535)
            {
                return null;
            }

            // IPv6 hosts are wrapped in exactly one pair of brackets.
            string authority = uri.HostNameType == UriHostNameType.IPv6
                ? $"[{uri.IdnHost.Trim('[', ']')}]"
                : uri.Host;
            string pathAndQuery = uri.PathAndQuery == "/" && !address.TrimEnd().EndsWith('/')
                ? string.Empty
                : uri.PathAndQuery;

            return $"{uri.Scheme}://{authority}:{port}{pathAndQuery}";
        }

        private static bool TryParse(string address, out Uri uri)
        {
            uri = null;

            // Absolute URIs with an empty host, such as file paths, fail.
            return !string.IsNullOrWhiteSpace(address) &&
                Uri.TryCreate(address.Trim(), UriKind.Absolute, out uri) &&
                !string.IsNullOrEmpty(uri.Host);
        }
    }
}
