/*
 * Immutable record grouping one junction's logical core: its name, primary instance, instance
 * list, optional cluster references and shared items.
 */
using System.Collections.Generic;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.Services;

/// <summary>
/// Record equality compares Instances and Shared through the lists' own Equals, without walking
/// their elements.
/// </summary>
public sealed record MeshLogicalCoreSpec(
    long JunctionId,
    string Name,
    long PrimaryInstanceId,
    IReadOnlyList<(long Id, string? Name)> Instances,
    long? RedundancyClusterId,
    string? RedundancyClusterName,
    long? IntrameshClusterId,
    IReadOnlyList<MeshSharedItemDto> Shared);
