/*
 * Activates an audio network configuration and loads it onto the cores it is associated with. It
 * first looks the configuration up and refuses it on a license profile reason or on over-budget
 * assignments. It then checks write permission on the configuration's partition, marks the
 * configuration active, pushes license assignments, and applies the redundancy and Intramesh
 * clusters. Next it sends the configuration to each associated instance, or to the cluster member
 * that currently runs that instance's part, and finally stops the previous configuration's
 * profiles on cores outside this one. Per-instance outcomes, validation problems and cluster notes
 * are gathered into one response whose summary message is derived from the counts.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using MySqlConnector;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Services.Licensing;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Services;

namespace ValbeLia.Services;
public class ConfigurationActivationService
{
    /// <summary>
    /// All collaborators are injected and shared by ActivateAsync and
    /// IsBlockedByLicenseCapacityAsync; _context is also handed to the static gRPC, preflight and
    /// redundancy helpers.
    /// </summary>
    private readonly AppDbContext _context;
    private readonly ILogger<ConfigurationActivationService> _logger;
    private readonly AtherInstanceManager _atherInstanceManager;
    private readonly GrpcWorker _grpcWorker;
    private readonly WebsocketsService _websockets;
    private readonly LicenseProfileService _profiles;
    private readonly IntrameshClusterService _clusters;
    private readonly RedundancyClusterService _redundancy;
    private readonly ConfigurationValidationService _validation;
    private readonly LicenseResyncService _licenseResync;

    public ConfigurationActivationService(AppDbContext context, ILogger<ConfigurationActivationService> logger,
        AtherInstanceManager atherInstanceManager, GrpcWorker grpcWorker, WebsocketsService websockets,
        LicenseProfileService profiles, IntrameshClusterService clusters, RedundancyClusterService redundancy,
        ConfigurationValidationService validation, LicenseResyncService licenseResync)
    {
        _context = context;
        _logger = logger;
        _atherInstanceManager = atherInstanceManager;
        _grpcWorker = grpcWorker;
        _websockets = websockets;
        _profiles = profiles;
        _clusters = clusters;
        _redundancy = redundancy;
        _validation = validation;
        _licenseResync = licenseResync;
    }

    /// <summary>Validates the configuration and loads it on every instance it is associated with.</summary>
    public async Task<ConfigurationActivationResult> ActivateAsync(long audioNetworkConfigId, Func<long, Task<bool>>? canWritePartition = null)
    {
        // Looked up by primary key; a missing configuration returns NotFound before any profile,
        // license or cluster state is touched.
        var audioNetworkConfig = await _context.AudioNetworkConfiguration.FindAsync(audioNetworkConfigId);
        if (audioNetworkConfig == null)
            return new ConfigurationActivationResult(ConfigurationActivationKind.NotFound, "Audio Network Configuration not found");

        // A non-null reason from the profile service means the load is refused; this runs before
        // validation so nothing is marked active.
        var refused = await _profiles.RefuseLoadReasonAsync(audioNetworkConfigId, perCore: false);
        if (refused != null)
            return new ConfigurationActivationResult(ConfigurationActivationKind.Refused, refused);

        // Validation problems are only carried in the response for display; they never stop the
        // activation.
        var checks = (await _validation.ValidateAsync(audioNetworkConfigId)).Select(ConfigurationProblemDto.From).ToList();

        // A configuration that assigns more than the license allows is refused before anything is loaded
        var budgetOver = (await _profiles.BudgetAsync(audioNetworkConfigId)).Where(core => core.Over).ToList();
        // Only cores flagged Over are kept, so the refusal message names just the offending cores
        // and items.
        if (budgetOver.Count > 0)
            return new ConfigurationActivationResult(ConfigurationActivationKind.Refused, OverBudgetMessage(budgetOver));

        var partition = await _profiles.PartitionOfConfigurationAsync(audioNetworkConfigId);
        // The permission callback is consulted only when the configuration belongs to a partition
        // and a callback was given; a null callback skips the check.
        if (partition != null && canWritePartition != null && !await canWritePartition(partition.Id!.Value))
            return new ConfigurationActivationResult(ConfigurationActivationKind.Forbidden);

        // A configuration in a disabled partition is still loaded below but is not marked as the
        // active one.
        if (partition == null || partition.IsEnabled)
            await _profiles.MarkActiveConfigurationAsync(audioNetworkConfigId);

        var meshNotes = new List<string>();

        // Put every instance's license on the profiles the configuration has put it in, then apply the redundancy clusters.
        try
        {
            // Pushing the assignments and applying the redundancy clusters share one try, so a
            // failed push also skips the redundancy step and leaves a single note.
            await _profiles.PushActiveAssignmentsAsync();
            meshNotes.AddRange(await _redundancy.ApplyAsync(audioNetworkConfigId));
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Could not apply the redundancy clusters of configuration {Configuration}", audioNetworkConfigId);
            meshNotes.Add($"The redundancy clusters could not be applied: {ex.Message}");
        }
        // Intramesh clusters are applied in their own try, so they still run when the redundancy
        // step failed; failures become notes instead of aborting the load.
        try { meshNotes.AddRange(await _clusters.ApplyAsync(audioNetworkConfigId)); }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Could not apply the Intramesh clusters of configuration {Configuration}", audioNetworkConfigId);
            meshNotes.Add($"The Intramesh clusters could not be applied: {ex.Message}");
        }

        // Load what each running instance should run, each standby and each mirror excepted
        var passive = await RedundancyClusterService.PassiveMembersAsync(_context, audioNetworkConfigId);
        // Maps an assigned instance id to the id of the member currently running its part; an
        // instance with no entry runs its own part.
        var redirects = await _redundancy.CurrentActivesAsync(audioNetworkConfigId);

        // The core that runs each one of this configuration's parts, when it isn't the one the part was assigned to
        var redirectTargets = await _context.AtherInstance.Where(i => redirects.Values.Contains(i.Id!.Value)).ToDictionaryAsync(i => i.Id!.Value);

        // The AtherInstance navigation is included because the loop reads the instance's id and
        // name from each junction row.
        var associatedInstances = await _context.AtherInstanceAudioNetworkConfiguration
            .Where(junction => junction.AudioNetworkConfigurationModelId == audioNetworkConfigId)
            .Include(junction => junction.AtherInstance)
            .ToListAsync();

        // By the time this check runs, the configuration may already be marked active and its
        // clusters applied.
        if (!associatedInstances.Any())
        {
            return new ConfigurationActivationResult(
                ConfigurationActivationKind.NoInstances,
                "No AtherInstances are associated with this Audio Network Configuration");
        }

        // Recheck connection status of disconnected instances before attempting load
        await _grpcWorker.RecheckDisconnectedInstances();

        // Get fresh connection statuses
        var statuses = _atherInstanceManager.GetStatuses();
        // A snapshot is taken after the recheck, so the loop sees the refreshed connection state
        // and is unaffected by later changes.
        var statusDict = statuses.ToDictionary(s => s.Key, s => s.Value);

        var response = new LoadConfigurationResponseDto
        {
            InstanceStatuses = new List<InstanceLoadStatus>(),
            Validation = checks
        };
        var offlineInstances = new List<string>();
        var licenseBlockedInstances = new List<string>();
        int successfulLoads = 0;
        // Passive members are excluded from the total, so mirrors never count as failed loads. For
        // example, three associations with one passive and two successful loads give 2 == 2, which
        // yields the "all instances" message.
        int totalInstances = associatedInstances.Count(a => !passive.Contains(a.AtherInstanceModelId));

        foreach (var association in associatedInstances)
        {
            // instance is the assigned core, used for the reported id and name; target is where
            // the load is actually sent.
            var instance = association.AtherInstance;
            // A part of a redundancy cluster may currently run on another member than the one it was assigned to;
            // in that case the configuration is sent to that member.
            var target = redirects.TryGetValue(instance.Id!.Value, out var targetId) && redirectTargets.TryGetValue(targetId, out var runner)
                ? runner : instance;
            // An instance with no status entry counts as offline.
            var isOnline = statusDict.TryGetValue(target.Id!.Value, out var onlineStatus) && onlineStatus;
            var instanceStatus = new InstanceLoadStatus
            {
                InstanceId = instance.Id!.Value,
                InstanceName = instance.Name!,
                IsOnline = isOnline,
                LoadAttempted = false,
                LoadSuccessful = false
            };

            // The passive test uses the assigned instance and comes first, so a mirror is never
            // listed as offline or license-blocked even when its target is unreachable.
            if (passive.Contains(instance.Id.Value))
            {
                instanceStatus.ErrorMessage = "Mirrors its active core in a redundancy cluster, so it isn't loaded directly.";
                instanceStatus.FailureReason = LoadFailureReason.Mirrors;
            }
            else if (!isOnline)
            {
                // The offline list names the target that is down, while the license lists below
                // name the assigned instance.
                offlineInstances.Add(target.Name!);
                instanceStatus.ErrorMessage = target == instance ? "Instance is offline" : $"{target.Name}, which runs this part now, is offline";
                instanceStatus.FailureReason = LoadFailureReason.Offline;
            }
            else if (!_atherInstanceManager.IsOperable(target.Id!.Value))
            {
                // The manager's stated reason is preferred, with the version-mismatch text used
                // when no assessment or reason is available.
                instanceStatus.ErrorMessage = _atherInstanceManager.GetAssessment(target.Id!.Value)?.Reason ?? "Core is disabled due to a version mismatch with Admin.";
                instanceStatus.FailureReason = LoadFailureReason.VersionMismatch;
                _logger.LogWarning("Skipped loading configuration for instance {InstanceName} ({InstanceId}). Core disabled (version mismatch)", target.Name, target.Id);
            }
            else if (await IsBlockedByLicenseCapacityAsync(target, association.Id!.Value, instanceStatus))
            {
                // IsBlockedByLicenseCapacityAsync has already filled in the failure reason,
                // message and capacity detail on instanceStatus.
                licenseBlockedInstances.Add(instance.Name!);
            }
            else
            {
                // Set before the call so a thrown exception is still reported as an attempted
                // load.
                instanceStatus.LoadAttempted = true;
                try
                {
                    // Partial load is allowed so instances with enough capacity still load when others in the
                    // configuration do not. Instances without capacity are reported per instance below
                    var detailed = await AudioEngineGrpcClient.LoadConfigurationDetailed(_context, association.Id!.Value, _websockets, target);
                    var result = detailed.Outcome;
                    var success = result == LoadConfigurationOutcome.Success;
                    instanceStatus.LoadSuccessful = success;
                    instanceStatus.Problems = detailed.Problems.ToList();
                    // The redirect note is added for any outcome the call returns, not only for a
                    // success.
                    if (target != instance)
                        meshNotes.Add($"{target.Name} runs {instance.Name}'s part since a failover, so it was sent to {target.Name}.");

                    if (success)
                    {
                        successfulLoads++;
                        _logger.LogInformation("Successfully loaded configuration for instance {InstanceName} ({InstanceId})", instance.Name, instance.Id);
                    }
                    else if (result == LoadConfigurationOutcome.Unlicensed)
                    {
                        // The core's own rejection also counts toward licenseBlockedInstances, so
                        // it can produce the "none have enough license capacity" message.
                        licenseBlockedInstances.Add(instance.Name!);
                        // The core's own say so, from the settings it's actually running, which can differ from what's on Admin's record
                        instanceStatus.FailureReason = LoadFailureReason.InsufficientLicenseCapacity;
                        instanceStatus.ErrorMessage = "The core rejected the configuration for insufficient license capacity. Its licensed capacity may differ from what Admin has on record so re-push the license to this instance and try again.";
                        _logger.LogWarning("Core rejected configuration (unlicensed) for instance {InstanceName} ({InstanceId})", instance.Name, instance.Id);
                    }
                    else
                    {
                        // RefusalMessage turns the core's problem list into one sentence string,
                        // or into a fallback text when the list is empty.
                        instanceStatus.ErrorMessage = RefusalMessage(detailed.Problems);
                        instanceStatus.FailureReason = LoadFailureReason.LoadFailed;
                        _logger.LogWarning("Failed to load configuration for instance {InstanceName} ({InstanceId}): {Problems}", instance.Name, instance.Id, instanceStatus.ErrorMessage);
                    }
                }
                catch (Exception ex)
                {
                    // The exception is recorded on this instance only, and the loop carries on
                    // with the remaining associations.
                    instanceStatus.ErrorMessage = $"Error loading configuration: {ex.Message}";
                    instanceStatus.FailureReason = LoadFailureReason.LoadFailed;
                    _logger.LogError(ex, "Error loading configuration for instance {InstanceName} ({InstanceId})", instance.Name, instance.Id);
                }
            }

            // Every association gets a status entry, passive ones included, even though passive
            // ones are not in totalInstances.
            response.InstanceStatuses.Add(instanceStatus);
        }

        // Stop the profiles the previous configuration had started on cores that aren't part of this one.
        // Cores that can't be reached are logged rather than kept in the response.
        var unreachable = await _profiles.ClearNonMembersAsync(audioNetworkConfigId);
        // The activation still succeeds when cores can't be reached; their names only appear in
        // the log.
        if (unreachable.Count > 0)
            _logger.LogWarning("Activated configuration {Configuration}, but could not stop the previous configuration on {Cores}",
                audioNetworkConfig.Name, string.Join(", ", unreachable));

        response.MeshNotes = meshNotes.ToList();
        // Success needs just one loaded instance; PartialLoad is also true when nothing loaded at
        // all.
        response.Success = successfulLoads > 0;
        response.PartialLoad = offlineInstances.Any() || successfulLoads < totalInstances;
        var blockedSuffix = licenseBlockedInstances.Any()
            ? $" ({licenseBlockedInstances.Count} skipped for insufficient license capacity: {string.Join(", ", licenseBlockedInstances)})"
            : "";

        // The message is chosen by comparing successfulLoads with totalInstances. Equal counts
        // mean all loaded, some loads mean a ratio message, and none means the reason is picked
        // with license blocks checked before offline cores.
        if (successfulLoads == totalInstances)
        {
            response.Message = "Configuration loaded successfully to all instances";
        }
        else if (successfulLoads > 0)
        {
            // For example, 2 of 4 loaded with Core B offline gives "Configuration loaded to 2/4
            // instances (1 instances offline: Core B)", followed by any license suffix.
            var offlineInfo = offlineInstances.Any() ? $" ({offlineInstances.Count} instances offline: {string.Join(", ", offlineInstances)})" : "";
            response.Message = $"Configuration loaded to {successfulLoads}/{totalInstances} instances{offlineInfo}{blockedSuffix}";
        }
        else
        {
            // No instances successfully loaded
            if (licenseBlockedInstances.Count == totalInstances)
                response.Message = totalInstances == 1
                    ? "Could not load configuration - the instance does not have enough license capacity"
                    : $"Could not load configuration - none of the {totalInstances} instances have enough license capacity";
            else if (offlineInstances.Any())
                response.Message = $"Could not load configuration - all {totalInstances} instances are offline{blockedSuffix}";
            else
                response.Message = $"Failed to load configuration to any instances{blockedSuffix}";
        }

        // The kind is Success whenever the loop ran, even if no instance loaded; callers read
        // response.Success for the load outcome.
        return new ConfigurationActivationResult(ConfigurationActivationKind.Success, response.Message, response);
    }

    /// <summary>Turns capacity check result into json serializable dto.</summary>
    public static LicenseCapacityDetail BuildCapacityDetail(LicenseCapacityResult capacity) => new()
    {
        Required = capacity.Required,
        Capacity = capacity.Capacity,
        Shortfall = capacity.Shortfalls.ToDictionary(s => s.Item, s => s.Assigned - s.Licensed),
        IsDemo = capacity.IsDemo
    };

    /// <summary>Checks license capacity and skips instances with insufficient capacity.</summary>
    public async Task<bool> IsBlockedByLicenseCapacityAsync(AtherInstanceModel instance, long associationId, InstanceLoadStatus instanceStatus)
    {
        // Any exception from evaluation or resync falls through to the final return false, so the
        // load proceeds.
        try
        {
            // Evaluates the capacity, with a license re-push to the core where the record and the core disagree
            var (capacity, resync) = await LicenseCapacityPreflight.EvaluateWithResyncAsync(
                ct => LicenseCapacityPreflight.EvaluateAsync(_context, _atherInstanceManager, instance, associationId, _logger, ct),
                ct => _licenseResync.ReconcileAsync(_context, instance.Id!.Value, true, ct));
            // A record-versus-core mismatch blocks the load even when the capacity itself would be
            // sufficient, and it is checked before insufficiency.
            if (capacity.CapacityMismatch)
            {
                instanceStatus.FailureReason = LoadFailureReason.LicenseMismatch;
                instanceStatus.ErrorMessage = capacity.BuildMismatchMessage(resync?.Describe());
                // BuildCapacityDetail records each shortfall as assigned minus licensed; for
                // example, 10 assigned against 8 licensed gives 2.
                instanceStatus.LicenseCapacity = BuildCapacityDetail(capacity);
                _logger.LogWarning("Skipped loading configuration for instance {InstanceName} ({InstanceId}). Core and Admin disagree on [{Items}] so re-push is required. Automatic re-push: {Resync} ({ResyncDetail})",
                    instance.Name, instance.Id, string.Join(", ", capacity.MismatchedItems), resync?.Status, resync?.Detail);
                return true;
            }
            // Sufficient capacity with no mismatch leaves instanceStatus untouched and lets the
            // caller attempt the load.
            if (!capacity.IsInsufficient)
                return false;

            instanceStatus.FailureReason = LoadFailureReason.InsufficientLicenseCapacity;
            // The resync description is appended only when the resync decided to push a license.
            instanceStatus.ErrorMessage = resync?.Decision?.Push == true
                ? $"{capacity.BuildErrorMessage()} {resync.Describe()}"
                : capacity.BuildErrorMessage();
            instanceStatus.LicenseCapacity = BuildCapacityDetail(capacity);
            _logger.LogWarning("Skipped loading configuration for instance {InstanceName} ({InstanceId}): {Shortfalls} ({CapacitySource})",
                instance.Name, instance.Id, LicenseItems.Describe(capacity.Shortfalls), capacity.Source);
            return true;
        }
        catch (Exception ex)
        {
            // A failed check does not block the load.
            _logger.LogWarning(ex, "License capacity check failed for instance {InstanceName} ({InstanceId}) so loading anyway", instance.Name, instance.Id);
        }
        // Reached only after a caught exception, so a failed check never blocks the load.
        return false;
    }

    /// <summary>Joins the problems the core reported for a refused configuration into one message, separated by spaces.</summary>
    public static string RefusalMessage(IReadOnlyList<string> problems)
    {
        // An empty list gets a fixed message telling the user to update the core.
        if (problems.Count <= 0)
            return "The core refused the configuration without saying why. Update the core to see its reasons.";

        // A period is added only where it is missing, so ["A", "B."] becomes "A. B.".
        return string.Join(" ", problems.Select(p => p.EndsWith('.') ? p : p + "."));
    }

    /// <summary>
    /// Only Over items are listed, with items joined by ", " within a core and cores joined by ";
    /// ". For example, core X with 5 used and 4 allocated gives "X: 5 &lt;label&gt; (4 allocated)"
    /// inside the fixed prefix and suffix.
    /// </summary>
    public static string OverBudgetMessage(IEnumerable<LicenseBudgetCore> cores)
        => "Too many items are assigned for the license, so this configuration can't be loaded until it fits: " +
           string.Join("; ", cores.Select(c => $"{c.Name}: " +
               string.Join(", ", c.Items.Where(i => i.Over).Select(i => $"{i.Used} {LicenseItems.Label(i.Item)} ({i.Allocated} allocated)")))) + ". Disable or remove items, or change the allocation.";
}
