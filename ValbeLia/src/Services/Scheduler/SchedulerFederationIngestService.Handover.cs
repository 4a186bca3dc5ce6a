/*
 * Makes this instance the administrator of an event it had so far only taken part in, using a
 * handover message from the former administrator. The event, the local participant, the sender and
 * the event's state are checked first, and then the event fields, participant rows and core rows
 * are rewritten from the handover. Changes are saved between stages because new participant rows
 * need database ids before cores can point at them. Routing then restates feeds, drops the former
 * origin's feeds and rebuilds bindings, and the mesh is redistributed only when cores or party
 * lines changed. An administrator-changed activity is then shared, saved, logged and signalled.
 */
using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler;

public partial class SchedulerFederationIngestService
{
    /// <summary>
    /// Every refusal in the checks below returns an ack instead of throwing, and each one comes
    /// before this method edits any row.
    /// </summary>
    public async Task<SchedulerFederationAckDto> ApplyHandover(
        SchedulerFederationHandoverDto handover,
        CancellationToken cancellationToken)
    {
        SchedulerEventModel? schedulerEvent = await context.SchedulerEvent
            .Include(e => e.PartyLines)
            .FirstOrDefaultAsync(e => e.EventGuid == handover.EventGuid, cancellationToken);
        if (schedulerEvent == null) return SchedulerFederationAckDto.Refused("no such event");

        SchedulerParticipantModel? localParticipant = await GetLocalParticipant(cancellationToken);
        if (localParticipant == null) return SchedulerFederationAckDto.Refused("this admin has no local scheduler participant configured");

        // An event this instance already originates is acknowledged as success, so a repeated
        // handover is answered Ok rather than refused; this check runs before the sender is
        // verified.
        if (schedulerEvent.IsRemoteOrigin == false)
            return SchedulerFederationAckDto.Ok("already the event admin");

        SchedulerFederationAckDto? fromRefusal = await NotFromAdministrator(schedulerEvent, handover.FormerAdministrator, cancellationToken);
        if (fromRefusal != null) return fromRefusal;
        // Now() and EndUtcMs are compared in the same millisecond scale, and equality counts as
        // ended: with Now() = 5000 and EndUtcMs = 5000 the handover is refused.
        if (schedulerEvent.Status is SchedulerEventStatus.Cancelled or SchedulerEventStatus.Completed
            || schedulerEvent.HostCancelledAtUtcMs.HasValue || Now() >= schedulerEvent.EndUtcMs)
            return SchedulerFederationAckDto.Refused("this participant is no longer taking part in the event");

        List<SchedulerEventParticipantModel> invites = await context.SchedulerEventParticipant
            .Where(s => s.SchedulerEventModelId == schedulerEvent.Id!.Value)
            .ToListAsync(cancellationToken);

        // This instance's own row must have accepted the event before it becomes the admin.
        SchedulerEventParticipantModel? ownInvite = invites.FirstOrDefault(invite => invite.SchedulerParticipantModelId == localParticipant.Id);
        if (ownInvite == null || ownInvite.InviteStatus != SchedulerParticipantInviteStatus.Accepted)
            return SchedulerFederationAckDto.Refused("this participant has not accepted the event");

        // Captured before OriginSchedulerParticipantModelId is overwritten below; it is still
        // needed to reject the former admin's row and to remove its feeds.
        long formerId = schedulerEvent.OriginSchedulerParticipantModelId;
        string name = handover.FormerAdministrator.Name;

        schedulerEvent.IsRemoteOrigin = false;
        schedulerEvent.OriginSchedulerParticipantModelId = localParticipant.Id!.Value;
        schedulerEvent.HandedOverToSchedulerParticipantModelId = null;
        schedulerEvent.Name = handover.Name;
        schedulerEvent.Description = handover.Description;
        schedulerEvent.IsLocked = handover.IsLocked;
        // A policy string that does not parse leaves the event's existing policy in place.
        SchedulerMismatchedCorePolicy? handedPolicy = SchedulerCoreVersions.ParsePolicy(handover.MismatchedCorePolicy);
        if (handedPolicy.HasValue) schedulerEvent.MismatchedCorePolicy = handedPolicy.Value;
        schedulerEvent.HostCoreVersions = null;
        MoveWindow(schedulerEvent, handover.StartUtcMs, handover.EndUtcMs);
        SyncPartyLines(schedulerEvent, handover.PartyLines);
        // Reads change-tracker states, so it must run before the first SaveChangesAsync, which
        // resets them; it counts any tracked party-line entry in the context, not only this
        // event's.
        bool partyLinesChanged = context.ChangeTracker.Entries<SchedulerEventPartyLineModel>().Any(e => e.State is EntityState.Added or EntityState.Modified or EntityState.Deleted);
        ownInvite.InviteStatus = SchedulerParticipantInviteStatus.Host;
        ownInvite.LastError = null;

        // The former admin's row is declined and timestamped, not deleted.
        SchedulerEventParticipantModel? formerInvite = invites.FirstOrDefault(i => i.SchedulerParticipantModelId == formerId);
        if (formerInvite != null)
        {
            formerInvite.InviteStatus = SchedulerParticipantInviteStatus.Rejected;
            formerInvite.RespondedAtUtcMs = Now();
        }

        // The handover also lists this instance; its entry is matched by normalized base URL and
        // only supplies the own row's InviteOrder.
        string me = SchedulerAdministration.Normalize(localParticipant.BaseUrl);
        // Maps each core peer key to the participant row that owns it; keys compare ordinally, and
        // a key listed under two participants ends up with the later one.
        Dictionary<string, SchedulerEventParticipantModel> coreOwners = new(StringComparer.Ordinal);
        // The local and former admin rows are seeded here so the decline sweep below skips them.
        // The former row is already declined, and the own row is the host's.
        HashSet<long> listed = [localParticipant.Id!.Value, formerId];
        foreach (SchedulerFederationHandoverParticipantDto p in handover.Participants)
        {
            if (SchedulerAdministration.Normalize(p.Participant.BaseUrl) == me)
            {
                ownInvite.InviteOrder = p.InviteOrder;
                continue;
            }
            SchedulerParticipantModel? peer = await ResolvePeerParticipant(p.Participant, cancellationToken);
            // A newly resolved peer has no id yet, so pending changes, including the event edits
            // above, are saved here to obtain one before it is listed or linked.
            if (peer.Id == null) await context.SaveChangesAsync(cancellationToken);
            listed.Add(peer.Id!.Value);
            SchedulerEventParticipantModel? invite = invites.FirstOrDefault(i => i.SchedulerParticipantModelId == peer.Id);
            if (invite == null)
            {
                // The status passed here is set again just below, along with the other handover
                // fields.
                invite = NewEventParticipant(schedulerEvent, peer, p.Status);
                context.SchedulerEventParticipant.Add(invite);
                invites.Add(invite);
            }
            invite.InviteStatus = p.Status;
            invite.InviteOrder = p.InviteOrder;
            invite.CanPublishNonPartyLineAudio = p.CanPublishNonPartyLineAudio;
            invite.Acknowledged = p.Acknowledged;
            // Splitting and rejoining puts the version list into the joined form;
            // AdmittedDespiteMismatch can then only be true when a mismatch list remains.
            invite.MismatchedCoreVersions = SchedulerCoreVersions.Join(SchedulerCoreVersions.Split(p.MismatchedCoreVersions));
            invite.AdmittedDespiteMismatch = p.AdmittedDespiteMismatch && invite.MismatchedCoreVersions != null;
            invite.LastError = null;
            // The former admin's undelivered cancel is dropped: the event lives on.
            invite.CancelDeliveredAtUtcMs = null;
            // Delivery tracking restarts from zero for every listed row under the new admin.
            invite.DeliveredScheduleVersion = 0;
            // Any earlier response time is replaced: Accepted rows get the current time and all
            // other statuses get null.
            invite.RespondedAtUtcMs = p.Status == SchedulerParticipantInviteStatus.Accepted ? Now() : null;
            foreach (string key in p.CoreKeys) coreOwners[key] = invite;
        }
        // Rows named neither in the handover nor in the seeded set are declined rather than
        // deleted.
        foreach (SchedulerEventParticipantModel invite in invites.Where(invite => !listed.Contains(invite.SchedulerParticipantModelId)))
            invite.InviteStatus = SchedulerParticipantInviteStatus.Rejected;

        await context.SaveChangesAsync(cancellationToken);

        // Every core the handover carries is reassigned to its participant row.
        List<SchedulerEventCoreModel> localCores = await context.SchedulerEventCore
            .Where(c => c.SchedulerEventModelId == schedulerEvent.Id!.Value && c.AtherInstanceModelId == null)
            .ToListAsync(cancellationToken);
        bool coresChanged = false;
        // Only cores not tied to an AtherInstanceModelId are considered; with handover keys {A, B}
        // and owners only for A, local rows B and C are removed and A is kept.
        foreach (SchedulerEventCoreModel core in localCores.Where(core =>
                     handover.Cores.All(c => c.PeerKey != core.PeerKey) || !coreOwners.ContainsKey(core.PeerKey)))
        { context.SchedulerEventCore.Remove(core); coresChanged = true; }
        foreach (SchedulerFederationCoreDto core in handover.Cores)
        {
            if (!coreOwners.TryGetValue(core.PeerKey, out SchedulerEventParticipantModel? owner)) continue;
            SchedulerEventCoreModel? existing = localCores.FirstOrDefault(c => c.PeerKey == core.PeerKey);
            // A row already marked Deleted is not revived; a fresh row is added for that key
            // instead.
            if (existing != null && context.Entry(existing).State != EntityState.Deleted)
            {
                existing.SchedulerEventParticipantModelId = owner.Id!.Value;
                // When the handed version normalizes to null, the stored version is kept.
                existing.CoreVersion = SchedulerCoreVersions.Normalize(core.CoreVersion) ?? existing.CoreVersion;
            }
            else
            {
                // New cores start as Pending, which counts as a core change for the redistribution
                // below.
                context.SchedulerEventCore.Add(new SchedulerEventCoreModel
                {
                    Id = null,
                    SchedulerEventModelId = schedulerEvent.Id!.Value,
                    SchedulerEventParticipantModelId = owner.Id!.Value,
                    SchedulerSiteModelId = null,
                    AtherInstanceModelId = null,
                    PeerKey = core.PeerKey,
                    DisplayName = core.DisplayName,
                    AudioIpAddress = core.AudioIpAddress,
                    PublicIpAddress = core.PublicIpAddress,
                    PortBase = core.PortBase,
                    PeerIndex = core.PeerIndex,
                    PushState = SchedulerCorePushState.Pending,
                    CoreVersion = SchedulerCoreVersions.Normalize(core.CoreVersion),
                });
                coresChanged = true;
            }
        }
        // Core rows are saved here, before routing restates the feeds.
        await context.SaveChangesAsync(cancellationToken);

        // The feed matrix is re-stated from the handover onto this instance.
        await routing.SyncRemoteFeeds(schedulerEvent, localParticipant, handover.Feeds,
            dto => ResolvePeerParticipant(dto, cancellationToken), cancellationToken);

        // The old origin's wiring is removed wholesale - its feed copies and the
        // bindings its administration drew.
        await routing.RemoveFeedsOf(schedulerEvent.Id!.Value, formerId, cancellationToken);
        // Bindings are rebuilt only after the former origin's feeds are gone, so none of its
        // bindings survive.
        await routing.RebuildBindings(schedulerEvent, false, cancellationToken);

        // The handover carries the very same freeze the old admin computed, so the
        // admins' states match without redistributing first.
        schedulerEvent.MeshFrozenAtUtcMs = handover.MeshFrozenAtUtcMs;

        // When cores or party lines changed, the mesh is redistributed and this
        // node's own cores are pushed again.
        if (coresChanged || partyLinesChanged)
        {
            // The former admin's name is carried into the redistribution reason.
            RedistributeMesh(schedulerEvent, $"{name} handed the event over");
            RepushLocalCores(schedulerEvent);
        }

        // The handover's own note and change guid are used when present; otherwise a note is built
        // from both admins' names.
        SchedulerActivity.Share(context, schedulerEvent, SchedulerEventChangeType.AdministratorChanged, name,
            handover.Change?.Note ?? $"{name} left the event; {localParticipant.Name} is now the event admin", false,
            changeGuid: handover.Change?.ChangeGuid);
        // Persists the freeze time, the redistribution changes and the shared activity in one
        // save.
        await context.SaveChangesAsync(cancellationToken);
        logger.LogInformation("Scheduler: event {Guid}: {Former} left and handed the event to this participant",
            schedulerEvent.EventGuid, name);
        // The signal is optional; with none configured, nothing is nudged.
        signal?.Nudge();
        // Success is only reported after every save in this method has completed.
        return SchedulerFederationAckDto.Ok("this participant is now the event admin");
    }
}
