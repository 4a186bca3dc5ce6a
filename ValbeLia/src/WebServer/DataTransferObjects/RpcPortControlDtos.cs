using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects
{
    /// <summary>
    /// Request to change the RPC port, optionally updating the gRPC URI as well.
    /// </summary>
    public class SetRpcPortRequestDto
    {
        public int RpcPort { get; set; }
        public bool UpdateGrpcUri { get; set; }
    }

    /// <summary>
    /// Result of a port change. GrpcUri holds the URI in effect after the call, whether or not it
    /// changed.
    /// </summary>
    public class SetRpcPortResultDto
    {
        public SystemActionStatus Status { get; set; }
        public string? Error { get; set; }
        public int RpcPort { get; set; }
        public bool GrpcUriChanged { get; set; }
        /// <summary>
        /// Defaults to an empty string so the property is never null when it is serialized.
        /// </summary>
        public string GrpcUri { get; set; } = "";
    }
}
