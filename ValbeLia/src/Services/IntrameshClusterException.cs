namespace ValbeLia.Services;

/// <summary>An intramesh cluster rule the request breaks; the message is shown to the admin as written (400).</summary>
public class IntrameshClusterException : Exception
{
    public IntrameshClusterException(string message) : base(message) { }
}

/// <summary>The cluster still holds global items that must go first (409).</summary>
public sealed class IntrameshClusterConflictException : IntrameshClusterException
{
    public IntrameshClusterConflictException(string message) : base(message) { }
}
