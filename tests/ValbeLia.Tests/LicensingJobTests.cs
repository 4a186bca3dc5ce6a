extern alias CoreStandIn;

using System.Net;
using System.Net.Http.Json;
using Microsoft.Extensions.DependencyInjection;

namespace ValbeLia.Tests;

/// <summary>
/// Tests in the same xUnit collection never run in parallel, so the servers they start do not
/// overlap.
/// </summary>
[Collection("Server")]
public class LicensingJobTests
{
    // Licensing through the HTTP API, with the LicenseSpring settings filled in: the seeded demo licence
    // is expired; an activation and an offline activation with made-up input are refused by the
    // licence server and nothing is licensed after; a profile is made, renamed, given an
    // allocation and activated; the assignment from the demo licence reaches the stand-in core,
    // and a configuration that needs more than it assigns is refused with the shortfall.
    [Fact]
    public async Task ActivationIsRefusedAndTheDemoAssignmentBoundsTheCore()
    {
        var port = GrpcCoreTests.FreeLoopbackPort();
        await using var core = CoreStandIn::CoreStandIn.StandInCore.Build(port);
        await core.StartAsync();
        // With made-up LicenseSpring keys, licensing reports as configured, but every call to the
        // licence server is refused.
        await using var server = new ServerFactory(new() { ["LicenseSpring:ApiKey"] = "made-up", ["LicenseSpring:SharedKey"] = "made-up" });
        using var api = await server.SignedInAsync();

        var master = (await ServerFactory.Json(await api.GetAsync("/api/Licensing/GetMaster")))!;
        // The seeded demo licence has id DEMO and allows at most 16 connections, and it is not
        // valid.
        Assert.Equal(("DEMO", 16, false), ((string)master["LICENSE_ID"]!, (int)master["NUMBER_OF_CONNECTIONS_MAX"]!, (bool)master["IsValid"]!));
        var activation = await api.PostAsJsonAsync("/api/Licensing/Activate", new { LicenseKey = "MADE-UP-KEY" });
        // A refused online activation comes back as a 500 carrying the server's refusal.
        Assert.Equal(HttpStatusCode.InternalServerError, activation.StatusCode);
        Assert.Contains("license server refused", await activation.Content.ReadAsStringAsync());
        var request = await api.PostAsJsonAsync("/api/Licensing/CreateOfflineActivationRequest", new { LicenseKey = "MADE-UP-KEY" });
        Assert.Contains("MADE-UP-KEY", await request.Content.ReadAsStringAsync());
        using var response = new MultipartFormDataContent { { new ByteArrayContent("made-up response"u8.ToArray()), "responseFile", "response.lic" } };
        Assert.Contains("not issued by the license server", await (await api.PostAsync("/api/Licensing/ActivateOffline", response)).Content.ReadAsStringAsync());
        var status = (await ServerFactory.Json(await api.GetAsync("/api/Licensing/Status")))!;
        Assert.Equal((true, "NotActivated"), ((bool)status["IsConfigured"]!, (string)status["Status"]!));

        var coreId = await ServerFactory.RegisterCoreAsync(api, port);
        var profile = (long)(await ServerFactory.Json(await api.PostAsJsonAsync("/api/LicenseProfile", new { Name = "Evening" })))!["Id"]!;
        await api.PutAsJsonAsync($"/api/LicenseProfile/{profile}/name", new { Name = "Evening show" });
        // The profile allocates one interface channel to the core.
        await api.PutAsJsonAsync($"/api/LicenseProfile/{profile}/allocations", new[] { new { InstanceId = coreId, Quantities = new { interface_channels = 1 } } });
        Assert.Equal(HttpStatusCode.OK, (await api.PostAsync($"/api/LicenseProfile/{profile}/activate", null)).StatusCode);
        Assert.Contains("\"Name\":\"Evening show\",\"IsActive\":true", await api.GetStringAsync("/api/LicenseProfile"));

        var assigned = (await ServerFactory.Json(await api.PostAsJsonAsync("/api/Licensing/AssignLicense",
            new { MasterLicenseId = 1, LICENSE_ID = "DEMO", QUANTITIES = new { interface_channels = 1 }, AtherInstanceModelId = coreId })))!;
        // The whole reply is the failure message, so a failed push shows its cause.
        Assert.True((bool)assigned["PushSucceeded"]!, assigned.ToJsonString());
        var held = core.Services.GetRequiredService<CoreStandIn::CoreStandIn.CoreState>().License!.LICENSEINFO;
        Assert.Equal("DEMO", held.LICENSEID);
        Assert.Equal(1, held.QUANTITIES.ITEMS.Single(i => i.ITEM == "interface_channels").QUANTITY);

        var configId = (long)(await ServerFactory.Json(await api.PostAsJsonAsync("/api/AudioNetworkConfiguration/PostItem", new { Id = (long?)null, Name = "Show", AtherInstances = Array.Empty<object>() })))!["Id"]!;
        var junction = (long)(await ServerFactory.Json(await api.PostAsync($"/api/AudioNetworkConfiguration/AssociateInstance/{configId}/{coreId}", null)))!["Id"]!;
        // Each outbound stream needs an interface channel. Sessions 201 and 202 need 2 channels
        // against the 1 allocated, so loading the configuration returns 409 Conflict.
        foreach (var n in new[] { 1, 2 })
            await api.PostAsJsonAsync("/api/OutboundStream/PostItem", new
            {
                Id = (long?)null, AtherInstanceAudioNetworkConfigurationModelId = junction, Codec = "L24", StreamName = $"Out {n}", SampleRate = 48000,
                PacketTimeMicroseconds = 1000, SessionId = 200 + n, SessionVersion = 1,
            });
        var load = await api.PostAsync($"/api/AudioNetworkConfiguration/LoadConfiguration/{configId}/load", null);
        Assert.Equal(HttpStatusCode.Conflict, load.StatusCode);
        Assert.Contains("2 interface channels (1 allocated)", await load.Content.ReadAsStringAsync());
    }
}
