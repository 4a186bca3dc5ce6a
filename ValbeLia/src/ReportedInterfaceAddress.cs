namespace ValbeLia
{
    /// <summary>
    /// One host network interface as reported by a Core.
    /// </summary>
    public sealed record ReportedInterfaceAddress(
        string Name,
        string IpAddress,
        int? PrefixLength,
        string Gateway,
        bool? MulticastCapable = null);
}
