using Google.Protobuf;
using ValbeLia.Protos;
using System;

namespace ValbeLia.WebServer;

/// <summary>
/// Round-trips automation rules between the Protobuf JSON form and the Protobuf messages.
/// </summary>
public static class AutomationRuleJsonHelper
{
    /// <summary>
    /// Ignoring unknown fields lets JSON with extra keys parse, but a misspelled key is dropped
    /// without any error.
    /// </summary>
    private static readonly JsonParser Parser = new(
        JsonParser.Settings.Default.WithIgnoreUnknownFields(true));

    /// <summary>
    /// Parses rule JSON into an <see cref="AutomationRule"/>. Unknown fields are ignored.
    /// </summary>
    /// <exception cref="InvalidProtocolBufferException">The JSON does not map to the rule message.</exception>
    public static AutomationRule ParseRule(string json)
    {
        // Blank input throws ArgumentException before parsing, so callers see it and not a
        // Protobuf parse exception.
        ArgumentException.ThrowIfNullOrWhiteSpace(json);
        return Parser.Parse<AutomationRule>(json);
    }

    /// <summary>Formats a rule as Protobuf JSON for the editor.</summary>
    public static string FormatRule(AutomationRule rule) => JsonFormatter.Default.Format(rule);

    /// <summary>
    /// Parses a describe request body. Unknown fields are ignored.
    /// </summary>
    public static DescribeGrpcServerRequest ParseDescribeRequest(string json)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(json);
        return Parser.Parse<DescribeGrpcServerRequest>(json);
    }

    /// <summary>Serialises a <see cref="DescribeGrpcServerResponse"/> for the frontend.</summary>
    public static string FormatDescribeResponse(DescribeGrpcServerResponse response) => JsonFormatter.Default.Format(response);

    /// <summary>
    /// Returns the JSON with <c>ruleId</c> cleared.
    /// </summary>
    public static string WithResetRuleId(string json)
    {
        var rule = ParseRule(json);
        // Zero is the proto3 default, and JsonFormatter.Default omits default values, so the
        // output has no ruleId key at all.
        rule.RuleId = 0;
        return FormatRule(rule);
    }
}
