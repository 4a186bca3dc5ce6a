/*
 * An immutable record that holds one instance's id, name, online and supported flags, error text,
 * node, failover and mesh-state responses, and configuration item count, compared by value.
 */
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using ValbeLia.Data;
using ValbeLia.Protos;
using System.Collections.Concurrent;
using System.Threading.Channels;

namespace ValbeLia.Services
{
    public sealed record MeshCoreReading(
        long InstanceId,
        string Name,
        bool Online,
        bool Supported,
        string Error,
        IntermeshNodeStatus Node,
        GetFailoverStatusResponse Failover,
        GetMeshStateResponse MeshState,
        int ItemsInConfiguration
    );
}
