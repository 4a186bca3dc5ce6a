/*
 * Builds the scheduler controller's read models. SiteQuery projects site rows into DTOs, and
 * Summarize turns a batch of loaded event entities into summary DTOs. Summarize runs a fixed set
 * of database queries keyed on the batch's event ids: roles, their participants, per-event
 * response counts and one invitee response per event. It then assembles each event's DTO in memory
 * from those lookups. The site, owner, requester and PendingInviteActions navigations are read
 * straight from the passed events, and Summarize never loads them itself.
 */
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace ValbeLia.WebServer.Controllers;

public partial class SchedulerController : ControllerBase
{
    private static readonly TimeSpan CoreCallTimeout = TimeSpan.FromSeconds(3);

    /// <summary>
    /// The query is returned without running, so callers can add filters or paging before it
    /// becomes one SQL query. ConfigurationNotActive is true only when a site links an audio
    /// network configuration and no active license profile has that configuration's id as its
    /// ActiveConfigurationId. A site with no link gets false. Port range fields are null when the
    /// site has no instance.
    /// </summary>
    private IQueryable<SchedulerSiteDto> SiteQuery() =>
        _context.SchedulerSite.OrderBy(r => r.SchedulerParticipantModelId).ThenBy(r => r.Name).Select(r => new SchedulerSiteDto
        {
            Id = r.Id,
            SchedulerParticipantModelId = r.SchedulerParticipantModelId,
            Name = r.Name,
            Code = r.Code,
            AtherInstanceModelId = r.AtherInstanceModelId,
            AtherInstanceName = r.AtherInstance == null ? null : r.AtherInstance.Name,
            AtherInstanceAudioNetworkConfigurationModelId = r.AtherInstanceAudioNetworkConfigurationModelId,
            AudioNetworkConfigurationName = r.AudioNetworkConfiguration != null && r.AudioNetworkConfiguration.AudioNetworkConfiguration != null ? r.AudioNetworkConfiguration.AudioNetworkConfiguration.Name : null,
            ConfigurationNotActive = r.AudioNetworkConfiguration != null && !_context.LicenseProfile.Any(p => p.IsActive && p.ActiveConfigurationId == (long?)r.AudioNetworkConfiguration.AudioNetworkConfigurationModelId),
            SchedulerPortRangeStart = r.AtherInstance != null ? r.AtherInstance.SchedulerPortRangeStart : null,
            SchedulerPortRangeEnd = r.AtherInstance != null ? r.AtherInstance.SchedulerPortRangeEnd : null,
            AllowedResourceCount = r.Resources != null ? r.Resources.Count : 0,
            Description = r.Description,
            StreamCodec = r.StreamCodec,
            StreamSampleRate = r.StreamSampleRate,
            StreamPacketTimeMicroseconds = r.StreamPacketTimeMicroseconds,
            OpusBitrate = r.OpusBitrate,
            OpusFec = r.OpusFec,
            OpusExpectedLossPercent = r.OpusExpectedLossPercent,
            OpusComplexity = r.OpusComplexity,
        });

    /// <summary>
    /// An empty events list gives empty id filters, so every query returns no rows and the result
    /// is an empty list.
    /// </summary>
    private async Task<List<SchedulerEventSummaryDto>> Summarize(List<SchedulerEventModel> events, CancellationToken cancellationToken)
    {
        // The id list becomes a Contains filter, which EF Core translates to an SQL IN clause for
        // each batch query below.
        var eventIds = events.Select(r => r.Id).ToList();
        // Roles for the whole batch are loaded once and projected to five columns. Splitting them
        // per event happens in memory further down.
        var rolesByEventId = await _context.SchedulerEventRoles.Where(r => eventIds.Contains(r.SchedulerEventModelId)).Select(r => new { r.SchedulerEventModelId, r.SchedulerParticipantModelId, r.ExternalParticipantIdentityKey, r.PartyLineKey, r.WebPanelRoleModelId }).ToListAsync(cancellationToken);
        // The > 0 test skips null ids, because a lifted comparison with null is false, and it
        // skips 0, which the external-role branch below treats as 'no participant'. Distinct keeps
        // the Contains list short.
        var roleParticipantIds = rolesByEventId.Where(r => r.SchedulerParticipantModelId > 0).Select(r => r.SchedulerParticipantModelId!.Value).Distinct().ToList();
        var roleParticipants = await _context.SchedulerParticipants.Where(r => roleParticipantIds.Contains(r.Id)).ToListAsync(cancellationToken);
        // Only ParticipantName from this tuple is read below.
        var rolesByParticipantId = roleParticipants.ToDictionary(r => r.Id, r => (r.ParticipantName, r.ExternalParticipantIdentityKey, r.CotURI));
        // Counts are computed in the database per event. SiteResponseCount counts only Accepted
        // and Declined. For example, the statuses Accepted, Declined, AcceptedWithIssues and
        // AwaitingSiteConfirmation give Invited 4, SiteResponse 2 and 1 for each named status.
        // Events with no participant rows produce no group.
        var responseSummary = await _context.SchedulerEventParticipants.Where(r => eventIds.Contains(r.SchedulerEventModelId)).GroupBy(r => r.SchedulerEventModelId).Select(g => new { g.Key, SiteResponseCount = g.Count(r => r.ResponseStatus == "Accepted" || r.ResponseStatus == "Declined"), InvitedParticipantCount = g.Count(), AwaitingSiteConfirmationCount = g.Count(r => r.ResponseStatus == "AwaitingSiteConfirmation"), AcceptedParticipantCount = g.Count(r => r.ResponseStatus == "Accepted"), AcceptedWithIssuesParticipantCount = g.Count(r => r.ResponseStatus == "AcceptedWithIssues"), DeclinedParticipantCount = g.Count(r => r.ResponseStatus == "Declined") }).ToListAsync(cancellationToken);
        var responseSummaryByEventId = responseSummary.ToDictionary(r => r.Key, r => r);
        // One entry per role that carries a party line key, so a key shared by two roles appears
        // twice. Events without such roles get no entry here.
        var partyLinesByEventId = rolesByEventId.Where(r => r.PartyLineKey != null).GroupBy(r => r.SchedulerEventModelId).ToDictionary(g => g.Key, g => g.Select(r => r.PartyLineKey!).ToList());
        // Per event, roles are grouped by party line key and their role ids are sorted ascending.
        // For example, roles (A,5), (A,2) and (B,7) give A:[2,5] and B:[7].
        var rolesForPartyLinePickerByEventId = rolesByEventId.Where(r => r.PartyLineKey != null).GroupBy(r => r.SchedulerEventModelId).ToDictionary(g => g.Key, g => g.GroupBy(r => r.PartyLineKey!).Select(g => new SchedulerPartyLineRolesDto { PartyLineKey = g.Key, RoleIds = g.Select(r => r.WebPanelRoleModelId).OrderBy(r => r).ToList() }).ToList());
        // Keyed by event id, so each event gets one invitee response. When an event has two or
        // more invited participants, the row with the lowest id is used. The inner joins drop any
        // participant row whose participant or event is missing.
        var inviteeResponsesByEventId = (await (from r in _context.SchedulerEventParticipants where eventIds.Contains(r.SchedulerEventModelId) join p in _context.SchedulerParticipants on r.SchedulerParticipantModelId equals p.Id join e in _context.SchedulerEvents on r.SchedulerEventModelId equals e.Id orderby r.Id select new { r, ConfiguredResponseEmailAddress = r.ResponseEmailAddress ?? p.EmailAddress, TemplateVersion = e.InviteEmailTemplateVersion, r.AudioResollEnabled, p.CotURI }).ToListAsync(cancellationToken)).DistinctBy(r => r.r.SchedulerEventModelId).ToDictionary(r => r.r.SchedulerEventModelId, r => new SchedulerInviteResponseDto
        {
            Id = r.r.Id,
            SchedulerParticipantModelId = r.r.SchedulerParticipantModelId,
            ParticipantName = r.r.ParticipantName ?? r.CotURI,
            Input = r.r.InviteeMicInputMode,
            Output = r.r.InviteeOutputMode,
            Mask = r.r.InviteeCrewMask,
            PhoneNumber = r.r.InviteeCrewMaskPhoneNumber,
            ResponseStatus = r.r.ResponseStatus,
            ResponseReceivedAt = r.r.ResponseReceivedAt,
            ResponseMessageId = r.r.ResponseMessageId,
            ResponseEmailAddress = r.r.ResponseEmailAddress,
            ConfiguredResponseEmailAddress = r.ConfiguredResponseEmailAddress,
            InviteEmailTemplateVersion = r.TemplateVersion,
            ResponseFormVersion = r.r.ResponseFormVersion,
            AudioResollEnabled = r.AudioResollEnabled,
        });

        // Output keeps the order of the input events, and each DTO is filled only from the lookups
        // built above.
        return events.Select(r =>
        {
            // This scans every loaded role for each event, so the work grows with events times
            // roles.
            var eventRoles = rolesByEventId.Where(role => role.SchedulerEventModelId == r.Id).ToList();
            // Names are sorted by participant name. A role whose participant id has no loaded
            // participant yields a null name, which sorts before any string and still counts
            // toward the total.
            var participantRoleNames = eventRoles.Where(role => role.SchedulerParticipantModelId > 0).OrderBy(role => rolesByParticipantId.TryGetValue(role.SchedulerParticipantModelId!.Value, out var p) ? p.ParticipantName : null).Select(role => rolesByParticipantId.TryGetValue(role.SchedulerParticipantModelId!.Value, out var p) ? p.ParticipantName : null).ToList();
            // External roles need a participant id of exactly 0 and a non-null identity key. Roles
            // with a null participant id fall into neither list.
            var externalRoles = eventRoles.Where(role => role.SchedulerParticipantModelId == 0 && role.ExternalParticipantIdentityKey != null).OrderBy(role => role.ExternalParticipantIdentityKey).Select(role => role.ExternalParticipantIdentityKey!).ToList();
            // Participant names come first, then external keys. ParticipantRoleCount is this
            // list's count, so roles excluded by both filters are not counted.
            var allRoleNames = participantRoleNames.Concat(externalRoles).ToList();
            // The fallback has the same property names, order and types as the query projection,
            // so both are one anonymous type and ?? compiles. An event with no invited
            // participants gets all counts at zero.
            var responseSummary = responseSummaryByEventId.GetValueOrDefault(r.Id) ?? new { Key = r.Id, SiteResponseCount = 0, InvitedParticipantCount = 0, AwaitingSiteConfirmationCount = 0, AcceptedParticipantCount = 0, AcceptedWithIssuesParticipantCount = 0, DeclinedParticipantCount = 0 };
            // Null when no participant row for the event survived the joins.
            var inviteeResponse = inviteeResponsesByEventId.GetValueOrDefault(r.Id);

            // PartyLines and RolesForPartyLinePicker fall back to new empty lists for events
            // missing from their lookups. HasPendingInviteActions reads the event's
            // PendingInviteActions collection directly rather than querying it.
            return new SchedulerEventSummaryDto
            {
                Id = r.Id,
                SchedulerSiteModelId = r.SchedulerSiteModelId,
                SchedulerSiteName = r.SchedulerSite == null ? null : r.SchedulerSite.Name,
                RequestingSchedulerParticipantName = r.RequestingSchedulerParticipant == null ? null : r.RequestingSchedulerParticipant.ParticipantName,
                RequestingSchedulerParticipantIdentityKey = r.RequestingSchedulerParticipant == null ? null : r.RequestingSchedulerParticipant.ExternalParticipantIdentityKey,
                RequestingSchedulerParticipantEmailAddress = r.RequestingSchedulerParticipant == null ? null : r.RequestingSchedulerParticipant.EmailAddress,
                RequestingSchedulerParticipantCotURI = r.RequestingSchedulerParticipant == null ? null : r.RequestingSchedulerParticipant.CotURI,
                OwnerSchedulerParticipantName = r.SchedulerParticipant == null ? null : r.SchedulerParticipant.ParticipantName,
                OwnerSchedulerParticipantIdentityKey = r.SchedulerParticipant == null ? null : r.SchedulerParticipant.ExternalParticipantIdentityKey,
                OwnerSchedulerParticipantEmailAddress = r.SchedulerParticipant == null ? null : r.SchedulerParticipant.EmailAddress,
                DisplayName = r.DisplayName,
                StartsAtUtc = r.StartsAtUtc,
                EndsAtUtc = r.EndsAtUtc,
                StreamCodec = r.StreamCodec,
                StreamSampleRate = r.StreamSampleRate,
                StreamPacketTimeMicroseconds = r.StreamPacketTimeMicroseconds,
                OpusBitrate = r.OpusBitrate,
                OpusFec = r.OpusFec,
                OpusExpectedLossPercent = r.OpusExpectedLossPercent,
                OpusComplexity = r.OpusComplexity,
                EventNotificationDelay = r.EventNotificationDelay,
                SiteAudioEngineAuthToken = r.SiteAudioEngineAuthToken,
                CrewHubSessionNamePrimary = r.CrewHubSessionNamePrimary,
                CrewHubCrewNamePrimary = r.CrewHubCrewNamePrimary,
                CrewHubSessionPasswordPrimary = r.CrewHubSessionPasswordPrimary,
                CrewHubSessionNameBackup = r.CrewHubSessionNameBackup,
                CrewHubCrewNameBackup = r.CrewHubCrewNameBackup,
                CrewHubSessionPasswordBackup = r.CrewHubSessionPasswordBackup,
                CrewHubActiveProvider = r.CrewHubActiveProvider,
                SchedulerEventStatus = r.SchedulerEventStatus,
                SchedulerEventStatusReason = r.SchedulerEventStatusReason,
                AudioResollEnabled = r.AudioResollEnabled,
                Description = r.Description,
                ParticipantRoleCount = allRoleNames.Count,
                ParticipantRoleNames = allRoleNames,
                PartyLines = partyLinesByEventId.GetValueOrDefault(r.Id, new()),
                RolesForPartyLinePicker = rolesForPartyLinePickerByEventId.GetValueOrDefault(r.Id, new()),
                HasPendingInviteActions = r.PendingInviteActions.Any(),
                SiteResponseCount = responseSummary.SiteResponseCount,
                InvitedParticipantCount = responseSummary.InvitedParticipantCount,
                AwaitingSiteConfirmationCount = responseSummary.AwaitingSiteConfirmationCount,
                AcceptedParticipantCount = responseSummary.AcceptedParticipantCount,
                AcceptedWithIssuesParticipantCount = responseSummary.AcceptedWithIssuesParticipantCount,
                DeclinedParticipantCount = responseSummary.DeclinedParticipantCount,
                InviteeResponse = inviteeResponse,
            };
        }).ToList();
    }
}
