namespace ValbeLia.Services.Nmos;

/// <summary>An operation was requested against a node that isn't in the workspace's registry list.</summary>
public class NmosUnknownNodeException(string baseUrl) : Exception($"NMOS node {baseUrl} is not known. Refresh the node list and try again.");

/// <summary>A node endpoint returned a non-success HTTP status.</summary>
public class NmosHttpException(int status, string message) : Exception(message)
{
    /// <summary>
    /// Holds the HTTP status code the node endpoint returned.
    /// </summary>
    public int Status { get; } = status;
}
