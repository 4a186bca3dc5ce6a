/*
 * Holds one instance's identity: ids, names, gRPC and Raft endpoints, and member ids.
 */
using System.Collections.Generic;

namespace ValbeLia.Services;

/// <summary>
/// Record equality compares MemberIds by list reference, not element by element.
/// </summary>
public sealed record IntrameshCoreIdentity(
    long InstanceId,
    string Name,
    int RaftId,
    string DeviceName,
    string GrpcEndpoint,
    string RaftEndpoint,
    IReadOnlyList<int> MemberIds);
