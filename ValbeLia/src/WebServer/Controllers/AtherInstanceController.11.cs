/*
 * Serves two GET endpoints for one Ather instance, each merging live data fetched over gRPC with
 * rows from the database. The panel-user endpoint resolves the instance's current active
 * counterpart, asks its client for web users and panel sessions, then adds display names from the
 * PanelUser table. The API-key endpoint waits for the instance to start processing, lists its keys
 * through the instance manager and attaches signing keys stored per instance and key name.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf.WellKnownTypes;
using LicenseSpring;
using Grpc.Core;
using Makaretu.Dns;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.AtherHelpers;
using ValbeLia.Models;
using ValbeLia.Utility.ValbeLia.Utility;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Filters;
using ValbeLia.WebServer.GrpcClients;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Microsoft.AspNetCore.Mvc.Route("api/[controller]/[Action]")]
[RequiresOperableCore]
public class AtherInstanceController(
    ILogger<AtherInstanceController> logger,
    ValbeLiaDbContext dbContext,
    AtherInstanceManager atherInstanceManager,
    AtherRedundancyManager redundancyManager
) : ControllerBase
{
    [HttpGet]
    public async Task<ActionResult<List<LivePanelUserDto>>> GetPanelUsers(long id)
    {
        // The id passed to GetClient is the one the redundancy manager reports as active, not
        // necessarily the requested id; a null client yields 404.
        var active = await redundancyManager.CurrentActiveAsync(id, HttpContext.RequestAborted);
        var client = atherInstanceManager.GetClient(active);
        if (client is null)
            return NotFound();

        List<string> userIds = [];
        Dictionary<string, long> lastLogin = new(StringComparer.OrdinalIgnoreCase);
        List<WebPanelSessionDto> sessions = [];

        try
        {
            var users = await client.WebUsers.GetUsers();
            userIds = users.Users.Select(u => u.UserId).ToList();
            // Keeps the latest LastLogin per user id when the engine reports the same user more
            // than once.
            lastLogin = users.Users
                .GroupBy(u => u.UserId)
                .ToDictionary(g => g.Key, g => g.Max(u => u.LastLogin));

            var panelSessions = await client.WebUsers.GetPanelSessions();
            sessions = panelSessions.Sessions.Select(s => s.ToDto()).ToList();
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Error getting web panel users for instance {Id}", id);
            // Any failure in either gRPC call returns 200 with an empty list rather than an error
            // status.
            return Ok(new List<LivePanelUserDto>());
        }

        var audioNetworkConfigIds = await dbContext.AtherInstanceAudioNetworkConfiguration
            .Where(j => j.AtherInstanceModelId == id)
            .Select(j => j.AudioNetworkConfigurationModelId)
            .ToListAsync();

        var nameOf = await dbContext.PanelUser
            .Where(u => userIds.Contains(u.Username))
            .Select(u => new { u.Username, u.DisplayName })
            .ToListAsync();

        // Grouping first keeps ToDictionary from throwing on repeated usernames; the first display
        // name wins.
        var dict = nameOf
            .GroupBy(n => n.Username)
            .ToDictionary(g => g.Key, g => g.First().DisplayName);

        // Users seen only in sessions are still listed. For example, users ["bob"] and one session
        // for "alice" give ["alice", "bob"], with alice online, LastLogin 0 and a null DisplayName
        // if she has no PanelUser row.
        var result = userIds.Concat(sessions.Select(s => s.WebUserId))
            .Distinct()
            .OrderBy(u => u, StringComparer.CurrentCultureIgnoreCase)
            .Select(u => new LivePanelUserDto
            {
                Username = u,
                DisplayName = dict.GetValueOrDefault(u),
                LastLogin = lastLogin.GetValueOrDefault(u),
                IsOnline = sessions.Any(s => string.Equals(s.WebUserId, u, StringComparison.OrdinalIgnoreCase)),
                UiLanguage = sessions.FirstOrDefault(s => string.Equals(s.WebUserId, u, StringComparison.OrdinalIgnoreCase))?.UiLanguage ?? string.Empty
            })
            .ToList();

        return Ok(result);
    }

    [HttpGet]
    public async Task<ActionResult<List<GrpcApiKeyInfoDto>>> GetGrpcApiKeys(long id, CancellationToken cancellationToken)
    {
        Metadata? grpcMetadata = null;
        // A new Metadata is built from the feature's entries when present; otherwise null is
        // passed to the gRPC call.
        if (HttpContext.Features.Get<AtherGrpcClientMetadataFeature>()?.Metadata is { } metadata)
        {
            grpcMetadata = new Metadata(metadata);
        }
        
        // Passes a 30-second and a 250-millisecond span; a null result means no usable instance
        // and gives 404.
        var instance = await atherInstanceManager.WaitForInstanceToStartProcessingAsync(
            id,
            TimeSpan.FromSeconds(30),
            TimeSpan.FromMilliseconds(250),
            cancellationToken);

        if (instance is null)
            return NotFound();

        // A blank app token or a client of any other type stops the request with 503 before any
        // key call is made.
        if (
            string.IsNullOrWhiteSpace(instance.AtherAppApiToken) ||
            atherInstanceManager.GetClient(instance.Id) is not AudioEngineGrpcClient)
        {
            logger.LogWarning(
                "Could not find signing key for Ather instance {InstanceId} ({InstanceName})",
                instance.Id,
                instance.InstanceName);

            return StatusCode(StatusCodes.Status503ServiceUnavailable);
        }

        var request = new ValbeLia.Protos.GetApiKeysRequest();
        var response = await atherInstanceManager.InvokeAsync(
            id,
            AtherApiKeyRequests.GetApiKeysAsync,
            request,
            grpcMetadata,
            HttpContext.RequestAborted);

        // Blank names are dropped so they never reach the database lookup.
        var keyNames = response
            .Select(k => k.KeyName)
            .Where(k => !string.IsNullOrWhiteSpace(k))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();

        // When no usable key names exist, the database query is skipped and every key gets an
        // empty signing key.
        var persistedSigningKeys = keyNames.Count == 0
            ? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            : await dbContext.AtherInstanceApiKeys
                .Where(k => k.AtherInstanceModelId == id && keyNames.Contains(k.KeyName))
                .ToDictionaryAsync(k => k.KeyName, k => k.SigningKey, StringComparer.OrdinalIgnoreCase);

        var result = response
            .Select(k =>
            {
                // A null key name becomes an empty string, which never matches a persisted entry,
                // so its SigningKey stays empty.
                var keyName = k.KeyName ?? string.Empty;

                persistedSigningKeys.TryGetValue(
                    keyName,
                    out var signingKey);

                return new GrpcApiKeyInfoDto
                {
                    KeyName = keyName,
                    Permissions = k.Permissions ?? string.Empty,
                    SigningKey = signingKey ?? string.Empty,
                    MacAddressLimit = k.MacAddressLimit ?? string.Empty
                };
            })
            .OrderBy(k => k.KeyName, StringComparer.OrdinalIgnoreCase)
            .ToList();

        return Ok(result);
    }

}
