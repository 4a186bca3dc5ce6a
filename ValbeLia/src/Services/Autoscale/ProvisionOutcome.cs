namespace ValbeLia.Services.Autoscale;

/// <param name="Added">A new core was asked for (or the attempt is still running).</param>
/// <param name="InstanceId">The row the new core registers as, once it has (null until then).</param>
/// <param name="PodName">The name the orchestrator gave its core, so the two are traceable together.</param>
/// <param name="PublicUrl">The address the new core answers on from outside the orchestrator.</param>
/// <param name="Message">What happened, in words an operator can act on, success or not.</param>
public sealed record ProvisionOutcome(bool Added, long? InstanceId, string PodName, string PublicUrl, string Message);
