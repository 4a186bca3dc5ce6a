using System.Reflection;
using ValbeLia.Models;

namespace ValbeLia.Services.Licensing;

/// <summary>
/// One pricing policy of a LicenseSpring product: the key it is offered under, its licence model and its policy code.
/// </summary>
public sealed record LicenseSpringAccountPolicy(string Key, LicenseModel Model, string Code);

/// <summary>
/// The LicenseSpring product of one account: its product code, display name, pricing policies and
/// air-gap policy, given both by code and by numeric id.
/// </summary>
public sealed record LicenseSpringAccountProduct(
    string Account,
    string ProductCode,
    string DisplayName,
    IReadOnlyList<LicenseSpringAccountPolicy> Policies,
    string AirGapPolicyCode,
    uint AirGapPolicyId);

/// <summary>
/// Which LicenseSpring account this build talks to, dev or live.
///
/// Set at build time through the assembly metadata entry <see cref="MetadataKey"/>; anything other than "live" means dev.
/// </summary>
public static class LicenseSpringAccount
{
    public const string MetadataKey = "LicenseSpring.Account";

    public const string Dev = "dev";

    public const string Live = "live";

    /// <summary>The live account is the release account; every other one is dev.</summary>
    public static bool IsReleaseAccount(string account) => For(account).Account == Live;

    /// <summary>
    /// The assembly metadata is read once, on first use, and cached for the life of the process.
    /// </summary>
    private static readonly Lazy<string> Embedded = new(Read);

    // Dev unless the build embedded "live".
    public static string Current => Embedded.Value;

    public static LicenseSpringAccountProduct Product => For(Current);

    public static LicenseSpringAccountProduct For(string account) =>
        string.Equals(account?.Trim(), Live, StringComparison.OrdinalIgnoreCase) ? LiveProduct : DevProduct;

    private static string Read()
    {
        foreach (var attribute in typeof(LicenseSpringAccount).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>())
            if (string.Equals(attribute.Key, MetadataKey, StringComparison.Ordinal))
                return For(attribute.Value).Account;
        // With no metadata entry at all, the build talks to the dev account.
        return Dev;
    }

    /// <summary>
    /// The policy keys are the same in both accounts, so a policy can be looked up by key whichever
    /// account is in use; only the codes differ.
    /// </summary>
    public static readonly LicenseSpringAccountProduct DevProduct = new(
        Account: Dev,
        ProductCode: "AS",
        DisplayName: "QuameniaSuite-Dev",
        Policies: new[]
        {
            new LicenseSpringAccountPolicy("perpetual", LicenseModel.Perpetual, "ASDP"),
            new LicenseSpringAccountPolicy("annual", LicenseModel.Subscription, "ASDSUBA"),
            new LicenseSpringAccountPolicy("monthly", LicenseModel.Subscription, "ASDSUBM"),
            new LicenseSpringAccountPolicy("weekly", LicenseModel.Subscription, "ASDSUBW"),
            new LicenseSpringAccountPolicy("daily", LicenseModel.Subscription, "ASDSUBD"),
        },
        AirGapPolicyCode: "ASDAG",
        AirGapPolicyId: 17076);

    public static readonly LicenseSpringAccountProduct LiveProduct = new(
        Account: Live,
        ProductCode: "ATHERSUITE",
        DisplayName: "QuameniaSuite",
        Policies: new[]
        {
            new LicenseSpringAccountPolicy("perpetual", LicenseModel.Perpetual, "ASP"),
            new LicenseSpringAccountPolicy("annual", LicenseModel.Subscription, "ASA"),
            new LicenseSpringAccountPolicy("monthly", LicenseModel.Subscription, "ASM"),
            new LicenseSpringAccountPolicy("weekly", LicenseModel.Subscription, "ASW"),
            new LicenseSpringAccountPolicy("daily", LicenseModel.Subscription, "ASD"),
        },
        AirGapPolicyCode: "ASAG",
        AirGapPolicyId: 17074);
}
