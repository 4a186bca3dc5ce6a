/*
 * Declares a sealed exception type that carries only a message string.
 */
using ValbeLia.Protos;
using Grpc.Net.Client;

namespace ValbeLia.Services
{
    public sealed class RedundancyClusterException : Exception
    {
        public RedundancyClusterException(string message) : base(message) { }
    }
}
