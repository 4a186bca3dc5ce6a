using System.Text.Json.Nodes;

namespace ValbeLia.Services.PanelUsers;

/// <summary>How a relayed panel sign-in request ended.</summary>
public enum PanelAuthExchangeStatus
{
    Ok,
    Malformed,
    Forbidden
}

/// <summary>The answer of PanelAuthExchange.HandleAsync: the sealed reply when Ok, else the reason.</summary>
public sealed record PanelAuthExchangeOutcome(PanelAuthExchangeStatus Status, JsonObject? Reply, string? Error);
