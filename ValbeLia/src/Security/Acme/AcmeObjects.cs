using System.Text.Json.Nodes;

namespace ValbeLia.Security.Acme;

// The ACME resources AcmeClient reads back (RFC 8555 7.1.3, 7.1.4, 7.1.5), parsed from the server's JSON.

/// <summary>An order: its URL (kept by the caller, since POST-as-GET answers carry no Location), status and the URLs it points at.</summary>
public sealed record AcmeOrder(string Url, string Status, IReadOnlyList<string> AuthorizationUrls, string FinalizeUrl, string? CertificateUrl)
{
    public static AcmeOrder Parse(string url, JsonObject json) => new(
        url,
        json["status"]?.GetValue<string>() ?? "",
        json["authorizations"]?.AsArray().Select(a => a!.GetValue<string>()).ToList() ?? [],
        json["finalize"]?.GetValue<string>() ?? throw new AcmeException("malformed", "The ACME order has no finalize URL."),
        json["certificate"]?.GetValue<string>());
}

/// <summary>An authorization of one identifier, with the challenges offered for it.</summary>
public sealed record AcmeAuthorization(string Url, string Status, string Identifier, IReadOnlyList<AcmeChallenge> Challenges)
{
    public static AcmeAuthorization Parse(string url, JsonObject json) => new(
        url,
        json["status"]?.GetValue<string>() ?? "",
        json["identifier"]?["value"]?.GetValue<string>() ?? "",
        json["challenges"]?.AsArray().Select(c => AcmeChallenge.Parse(c!.AsObject())).ToList() ?? []);
}

/// <summary>One challenge (dns-01, http-01 …): where to answer it, its token and status, and the error the server gave, if any.</summary>
public sealed record AcmeChallenge(string Type, string Url, string Token, string Status, string? Error)
{
    public static AcmeChallenge Parse(JsonObject json) => new(
        json["type"]?.GetValue<string>() ?? "",
        json["url"]?.GetValue<string>() ?? "",
        json["token"]?.GetValue<string>() ?? "",
        json["status"]?.GetValue<string>() ?? "",
        json["error"]?["detail"]?.GetValue<string>());
}
