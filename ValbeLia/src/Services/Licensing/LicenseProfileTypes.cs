namespace ValbeLia.Services.Licensing;

/// <summary>A licence profile operation the service refuses; <see cref="Conflict"/> marks a clash with existing state.</summary>
public sealed class LicenseProfileException : Exception
{
    public LicenseProfileException(string message, bool conflict = false) : base(message)
    {
        Conflict = conflict;
    }

    public bool Conflict { get; }
}

/// <summary>What a core is running right now, as far as a profile switch needs to know.</summary>
public sealed record CoreRunState(
    long InstanceId,
    string Name,
    bool Online,
    bool InFailoverGroup,
    long? RunningConfigurationId,
    string? RunningConfigurationName);

/// <summary>What activating a profile did: cores stopped, cores that kept running, and the licence push.</summary>
public sealed record ProfileActivationOutcome(int Stopped, IReadOnlyList<string> NotStopped, LicensePushOutcome Push);
