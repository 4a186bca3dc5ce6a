using System.Collections.Generic;

namespace ValbeLia.WebServer.Services
{
    /// <param name="Ports">The ports of the endpoints that use TLS schemes.</param>
    /// <param name="HttpsPort">The port HTTPS redirects point to.</param>
    public sealed record HttpsRedirectState(IReadOnlySet<int> Ports, int HttpsPort);
}
