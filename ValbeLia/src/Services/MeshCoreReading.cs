using ValbeLia.Protos;

namespace ValbeLia.Services;

///<summary>One core's node, failover, and mesh-state picture as the mesh overview page sees it.</summary>
public sealed record MeshCoreReading(
	long InstanceId,
	string Name,
	bool Online,
	bool Supported,
	string? Error,
	IntermeshNodeStatus? Node,
	GetFailoverStatusResponse? Failover,
	GetMeshStateResponse? MeshState,
	int ItemsInConfiguration
);
