using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace ValbeLia.Startup;

/// <summary>
/// A single bootstrap step. Steps run in chains; a failing step leaves the rest of its chain pending.
/// </summary>
/// <param name="Recorded">False for steps that run every time the chain runs, instead of being
/// remembered once done.</param>
public sealed record DeploymentBootstrapStep(
	string Name,
	string Fingerprint,
	Func<CancellationToken, Task> Run,
	bool Recorded = true);

public sealed record DeploymentBootstrapFailure(string Step, string Error);

public sealed record DeploymentBootstrapOutcome(
	IReadOnlyList<string> Completed,
	IReadOnlyList<DeploymentBootstrapFailure> Failed)
{
	public bool Finished => Failed.Count == 0;
}

public static class DeploymentBootstrapRunner
{
	/// <summary>
	/// Runs, in order, every chain that still has a recorded step not done with its current fingerprint.
	/// Steps already done are skipped; a failing step stops the rest of its chain.
	/// </summary>
	public static async Task<DeploymentBootstrapOutcome> RunAsync(
		IEnumerable<IReadOnlyList<DeploymentBootstrapStep>> chains,
		DeploymentBootstrapMarker marker,
		Action<DeploymentBootstrapMarker> save,
		ILogger logger,
		CancellationToken cancellationToken)
	{
		var completed = new List<string>();
		var failed = new List<DeploymentBootstrapFailure>();

		foreach (var chain in chains)
		{
			// When every recorded step is done, the whole chain is skipped, including its
			// unrecorded steps. Otherwise unrecorded steps run again on each pass.
			if (!chain.Any(s => s.Recorded && !marker.IsDone(s.Name, s.Fingerprint)))
			{
				continue;
			}

			foreach (var step in chain)
			{
				if (step.Recorded && marker.IsDone(step.Name, step.Fingerprint))
				{
					continue;
				}

				try
				{
					await step.Run(cancellationToken);
				}
				catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
				{
					throw;
				}
				catch (Exception exception)
				{
					logger.LogWarning("Deployment bootstrap: {Step} didn't complete and will be retried: {Error}", step.Name, exception.Message);
					failed.Add(new DeploymentBootstrapFailure(step.Name, exception.Message));
					// Only this chain stops. Later chains still run.
					break; // downstream steps stay pending
				}

				if (step.Recorded)
				{
					// The marker is saved after each step, so a crash later in the chain doesn't
					// repeat finished steps.
					marker.Steps[step.Name] = step.Fingerprint;
					save(marker);
					completed.Add(step.Name);
					logger.LogInformation("Deployment bootstrap: {Step} done", step.Name);
				}
			}
		}

		return new DeploymentBootstrapOutcome(completed, failed);
	}
}
