namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>
/// Request body of the describe-gRPC-server action: the DescribeGrpcServerRequest as protobuf JSON,
/// which AutomationRuleJsonHelper parses.
/// </summary>
public class DescribeGrpcServerDto
{
    public string RequestJson { get; set; } = "";
}

/// <summary>
/// The worker's DescribeGrpcServerResponse, formatted as protobuf JSON for the frontend.
/// </summary>
public class DescribeGrpcServerResultDto
{
    public string ResponseJson { get; set; } = "";
}
