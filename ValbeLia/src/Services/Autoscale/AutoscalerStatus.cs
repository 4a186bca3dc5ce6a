using System;
using System.Collections.Generic;

namespace ValbeLia.Services.Autoscale;

/// <summary>
/// A point-in-time view of the autoscaler (leader state, per-cluster
/// state and per-core load).
/// </summary>
public sealed record AutoscalerStatus(
	bool KubernetesAvailable,
	bool Leader,
	IReadOnlyList<AutoscaleClusterStatus> Clusters);

/// <summary>
/// One entry in AutoscalerStatus.Clusters; Cores holds the per-core load for that cluster.
/// </summary>
public sealed record AutoscaleClusterStatus(
	long ClusterId,
	bool Enabled,
	bool Provisioning,
	bool Preferred,
	string Reason,
	DateTimeOffset? LastScaleAt,
	IReadOnlyList<AutoscaleCoreStatus> Cores);

/// <summary>
/// One entry in AutoscaleClusterStatus.Cores.
/// </summary>
public sealed record AutoscaleCoreStatus(
	long InstanceId,
	string Name,
	int? Ordinal,
	double? Cpu,
	double? Memory,
	int? Connections,
	bool Accepting,
	bool Busy,
	bool Reporting,
	string PublicUrl);
