using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;
using ValbeLia.Models;

namespace ValbeLia.Services;

/// <summary>A cluster-membership validation failure.</summary>
public sealed class RedundancyClusterException : Exception
{
    /// <summary>
    /// Only a message is carried; no inner exception or membership details travel with it.
    /// </summary>
    public RedundancyClusterException(string message) : base(message) { }
}

/// <summary>Where an instance sits in a redundancy cluster.</summary>
public sealed record InstanceRedundancyRole(
    RedundancyRole Role,
    long ClusterId,
    string ClusterName,
    long PrimaryInstanceId,
    string PrimaryName);

/// <summary>What an instance is in its redundancy cluster: the active one, the standby, or a witness.</summary>
public enum RedundancyRole
{
    Active,
    Standby,
    Witness
}
