/*
 * Carries an activation outcome kind with an optional message and load response.
 */
namespace ValbeLia.Services;

using ValbeLia.Protos;
using ValbeLia.WebServer.DataTransferObjects;

public sealed record ConfigurationActivationResult(
    ConfigurationActivationKind Kind,
    string? Message = null,
    LoadConfigurationResponseDto? Response = null);
