/*
 * Builds the protobuf responses for the API key calls. Listing copies each entry of a cache
 * snapshot into an ApiKeyInfo. Creating asks a singleton key manager for a new key and an id, then
 * reads the key's expiry. Revoking passes the requested id to that manager and reports whether it
 * succeeded. The create and revoke responses echo the caller's UserData.
 */
using System;
using System.Collections.Immutable;
using System.Security.Cryptography;
using ValbeLia.Protos;
using ValbeLia.Services;
using ValbeLia.Utils;

namespace ValbeLia.Data;

public sealed class ApiKeysManager {
    /// <summary>
    /// Handle ListApiKeys requests from clients.
    /// </summary>
    /// <returns>the response</returns>
    public ListApiKeysResponse ListApiKeys() {
        ListApiKeysResponse response = new ListApiKeysResponse();
        var apiKeyCache = ApiKeyCacheManager.Instance.Get();
        // Iterate over cache and add to response
        foreach (var entry in apiKeyCache) {
            response.Keys.Add(new ApiKeyInfo {
                Id = entry.Id,
                CreatedAt = entry.CreatedAt > 0 ? entry.CreatedAt : 0,
                ExpiresAt = entry.ExpiresAt > 0 ? entry.ExpiresAt : 0
            });
        }
        return response;
    }

    /// <summary>
    /// Handle CreateApiKey requests from clients.
    /// </summary>
    public CreateApiKeyResponse CreateApiKey(CreateApiKeyRequest request) {
        // Status starts as Failure and becomes Success only after the key and its info are filled
        // in.
        CreateApiKeyResponse response = new CreateApiKeyResponse() {
            UserData = request.UserData,
            Status = AudioActionStatus.Failure,
            Error = "",
            ApiKey = ""
        };
        // Generate a new API key.
        string apiKey = ApiKeyManager.Instance.GenerateApiKey();
        // Generate info for the API key.
        string info = ApiKeyManager.Instance.GenerateApiKeyInfo(apiKey);
        response.ApiKey = apiKey;
        // Fetch info...
        ApiKeyManager.Instance.TryValidateKey(ServerCommon.ApiKeyLocation, apiKey, out var expiresAt);
        response.Info = new ApiKeyInfo() {
            Id = info,
            CreatedAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
            ExpiresAt = expiresAt
        };
        response.Status = AudioActionStatus.Success;
        return response;
    }

    /// <summary>
    /// Handle RevokeApiKey requests from clients.
    /// </summary>
    public RevokeApiKeyResponse RevokeApiKey(RevokeApiKeyRequest request) {
        RevokeApiKeyResponse response = new RevokeApiKeyResponse() {
            UserData = request.UserData,
            Status = AudioActionStatus.Failure,
            Error = ""
        };
        bool revoke = ApiKeyManager.Instance.RevokeApiKey(request.Id);
        // A false result leaves Status as Failure and sets a fixed error text.
        if (!revoke) {
            response.Error = "Failed to revoke key.";
            return response;
        }
        response.Status = AudioActionStatus.Success;
        return response;
    }
}
