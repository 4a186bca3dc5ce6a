using System.Security.Cryptography;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using ValbeLia.Protos;
using ValbeLia.Services;
using ValbeLia.Services.Licensing;

namespace ValbeLia.Tests;

public class LicensingTests
{
    private static LicenseFeatureInfo Feature(string code, int max, bool expired = false) =>
        new() { Code = code, MaxConsumption = max, IsExpired = expired };

    // A live feature wins over the legacy custom field and the disagreement is recorded; an
    // expired feature grants nothing.
    [Fact]
    public void EntitlementFeatureWinsOverCustomFieldAndExpiredFeatureGrantsNothing()
    {
        var entitlements = EntitlementResolver.Resolve(
            [Feature("connections", 10), Feature("browser_connections", 7, expired: true)],
            new Dictionary<string, string> { ["NUMBER_OF_CONNECTIONS_MAX"] = "8", ["ALLOWED_BROWSER_CONNECTIONS_MAX"] = "2" });

        Assert.Equal(10, entitlements.Connections);
        Assert.Equal(EntitlementSource.Feature, entitlements.ConnectionsSource);
        Assert.Single(entitlements.Disagreements);
        Assert.Equal(2, entitlements.Browsers);
        Assert.Equal(EntitlementSource.CustomField, entitlements.BrowsersSource);
    }

    // One recognised item feature switches the quantities to per-item mode.
    [Fact]
    public void EntitlementItemFeaturesReplaceTheLegacyCounts()
    {
        var entitlements = EntitlementResolver.Resolve(
            [Feature("connections", 10), Feature(LicenseItems.InterfaceChannels, 32)], null);

        Assert.Equal(EntitlementSource.Feature, entitlements.QuantitiesSource);
        Assert.Equal(32, LicenseItems.Get(entitlements.Quantities, LicenseItems.InterfaceChannels));
    }

    // The licence's own allowance wins over the policy and the global default, and the allowance
    // is exceeded once the days since the last online check reach it; an offline-only activation
    // is never limited.
    [Fact]
    public void OfflineAllowanceFollowsTheLicenceBeforePolicyAndDefault()
    {
        var policy = new LicensePolicyOptions { MaxOfflineDays = 30 };
        var fromField = OfflineAllowanceResolver.Resolve(new OfflineStateInput
        {
            DaysSinceLastOnlineCheck = 12,
            CustomFields = new Dictionary<string, string> { ["MAX_OFFLINE_DAYS"] = "10" },
            Features = []
        }, policy, 90);
        var fromPolicy = OfflineAllowanceResolver.Resolve(new OfflineStateInput
        {
            DaysSinceLastOnlineCheck = 12,
            CustomFields = new Dictionary<string, string>(),
            Features = []
        }, policy, 90);
        var offlineOnly = OfflineAllowanceResolver.Resolve(new OfflineStateInput
        {
            DaysSinceLastOnlineCheck = 400,
            IsOfflineOnlyActivation = true,
            CustomFields = new Dictionary<string, string>(),
            Features = []
        }, policy, 90);

        Assert.Equal((10, OfflineAllowanceSource.LicenseCustomField, true), (fromField.MaxOfflineDays, fromField.Source, fromField.IsExceeded));
        Assert.Equal((30, OfflineAllowanceSource.Policy, 18, false), (fromPolicy.MaxOfflineDays, fromPolicy.Source, fromPolicy.DaysRemaining, fromPolicy.IsExceeded));
        Assert.False(offlineOnly.IsExceeded);
        Assert.Null(offlineOnly.MaxOfflineDays);
    }

    // A pool that cannot cover usage plus headroom deals current usage first and reports the
    // shortfall; a switch stays with the core that already holds it.
    [Fact]
    public void PoolPlanSharesUsageFirstAndKeepsSwitchHolders()
    {
        PoolMember Member(long id, int licensed, int demo, int intramesh) => new(id, $"core{id}",
            new Dictionary<string, int> { [LicenseItems.InterfaceChannels] = 5, [LicenseItems.IntrameshCores] = intramesh },
            new Dictionary<string, PoolItemUse> { [LicenseItems.InterfaceChannels] = new(licensed, demo, false) });

        var plan = LicensePoolPlanner.Plan(
            new Dictionary<string, int> { [LicenseItems.InterfaceChannels] = 10, [LicenseItems.IntrameshCores] = 1 },
            new Dictionary<string, int> { [LicenseItems.InterfaceChannels] = 4 },
            [Member(1, 5, 3, 0), Member(2, 2, 0, 1)]);

        Assert.Equal(8, LicenseItems.Get(plan.Targets[1], LicenseItems.InterfaceChannels));
        Assert.Equal(2, LicenseItems.Get(plan.Targets[2], LicenseItems.InterfaceChannels));
        Assert.Equal((0, 1), (LicenseItems.Get(plan.Targets[1], LicenseItems.IntrameshCores), LicenseItems.Get(plan.Targets[2], LicenseItems.IntrameshCores)));
        var channels = plan.Item(LicenseItems.InterfaceChannels)!;
        Assert.Equal(PoolPressure.Exhausted, channels.Pressure);
    }

    // A core is re-pushed its licence when its mode or its per-core quantities differ from what
    // Admin assigned, and left alone when they match.
    [Fact]
    public void ResyncPushesOnlyWhenTheCoreDiffersFromTheAssignment()
    {
        var assigned = new Dictionary<string, int> { [LicenseItems.InterfaceChannels] = 16 };

        var demoCore = LicenseResyncDecision.Decide(LicenseMode.Demo, null, assigned, expectExpired: false);
        var heldCore = LicenseResyncDecision.Decide(LicenseMode.Licensed, assigned, assigned, expectExpired: false);
        var overAllocated = LicenseResyncDecision.Decide(LicenseMode.Licensed, assigned, assigned, expectExpired: true);

        Assert.True(demoCore.Push);
        Assert.Equal([LicenseItems.InterfaceChannels], demoCore.DifferingItems);
        Assert.False(heldCore.Push);
        Assert.True(overAllocated.Push);
    }

    // The capacity check refuses a load that needs more than the licence holds, and tells a core
    // that disagrees with Admin's record apart from one that is short.
    [Fact]
    public void CapacityPreflightRefusesShortfallAndFlagsMismatch()
    {
        var required = new Dictionary<string, int> { [LicenseItems.InterfaceChannels] = 12 };
        var shortOfCapacity = new LicenseCapacityResult
        {
            CapacityKnown = true,
            IsDemo = true,
            Capacity = LicenseItems.Demo,
            Required = required,
            CoreReported = new Dictionary<string, int>(),
            AdminAssigned = new Dictionary<string, int>()
        };
        var mismatched = new LicenseCapacityResult
        {
            CapacityKnown = true,
            Capacity = new Dictionary<string, int> { [LicenseItems.InterfaceChannels] = 16 },
            Required = required,
            CoreReported = new Dictionary<string, int> { [LicenseItems.InterfaceChannels] = 8 },
            AdminAssigned = new Dictionary<string, int> { [LicenseItems.InterfaceChannels] = 16 }
        };

        Assert.True(shortOfCapacity.IsInsufficient);
        Assert.False(shortOfCapacity.CapacityMismatch);
        Assert.Contains("12 interface channels needed, 4 allowed", shortOfCapacity.BuildErrorMessage());
        Assert.True(mismatched.CapacityMismatch);
        Assert.False(mismatched.IsInsufficient);
        Assert.True(mismatched.MayNeedResync);
    }

    // The signing key is made on first use and kept on the identity row; after a rotation the new
    // key is endorsed by the one it replaced, and a licence sealed with it verifies against the key
    // the container names, as the core checks it.
    [Fact]
    public async Task RotatedSigningKeyIsEndorsedByThePreviousOneAndSealsVerifiably()
    {
        // The key sits in a secret column, protected as the program's start sets it up.
        SecretColumns.Cipher ??= new ValbeLia.Security.DataProtectionSecretCipher(Directory.CreateTempSubdirectory().FullName);
        using var connection = new SqliteConnection("Data Source=:memory:");
        connection.Open();
        var services = new ServiceCollection()
            .AddLogging()
            .AddDbContext<AppDbContext>(o => o.UseSqlite(connection))
            .BuildServiceProvider();
        using (var scope = services.CreateScope())
            scope.ServiceProvider.GetRequiredService<AppDbContext>().Database.EnsureCreated();
        var scopes = services.GetRequiredService<IServiceScopeFactory>();
        var signer = new LicenseSigner(scopes,
            new AdminIdentityService(scopes, () => "hardware", NullLogger<AdminIdentityService>.Instance),
            Options.Create(new LicensingOptions()), TimeProvider.System, NullLogger<LicenseSigner>.Instance);

        var first = await signer.GetAsync(default);
        var firstSpki = first.Spki;
        var rotated = await signer.RotateAsync(default);
        var sealedLicense = SignedLicense.Parser.ParseFrom(
            LicenseSigner.Seal(rotated, new LicenseInfo { LICENSEID = "L1" }, "core-1", 1, "admin"));

        Assert.Equal(LicenseSigner.KeyIdOf(firstSpki), rotated.PreviousKeyId);
        Assert.True(Verify(firstSpki, LicenseSigner.EndorsementContext, rotated.Spki, rotated.Endorsement!));
        Assert.True(Verify(sealedLicense.SignerPublicKey.ToByteArray(), LicenseSigner.LicenseContext,
            sealedLicense.Payload.ToByteArray(), sealedLicense.Signature.ToByteArray()));
    }

    private static bool Verify(byte[] spki, string context, byte[] message, byte[] signature)
    {
        using var key = ECDsa.Create();
        key.ImportSubjectPublicKeyInfo(spki, out _);
        byte[] data = [.. System.Text.Encoding.ASCII.GetBytes(context), 0, .. message];
        return key.VerifyData(data, signature, HashAlgorithmName.SHA256, DSASignatureFormat.Rfc3279DerSequence);
    }
}
