/*
 * Builds the Entity Framework Core mappings for the scheduler tables when passed the ModelBuilder
 * during model creation. Each event owns child rows (party lines, participants, sites, cores,
 * changes, feeds, receives, party-line roles) that are deleted with it through Cascade. Links from
 * those rows to shared records (participants, sites, instances, site resources, groups) use
 * Restrict, so a shared record cannot be deleted while any event row still points at it. Unique
 * composite indexes keep each key unique within its parent, for example one PartyLineKey per
 * event.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using ValbeLia.Models;
using ValbeLia.Models.Scheduler;

namespace ValbeLia
{
    public partial class AppDbContext : DbContext
    {
        // ─── Scheduler ────────────────────────────────────────────────────────

        /// <summary>
        /// Configures all scheduler entity mappings (indexes, delete rules, foreign keys).
        /// </summary>
        private static void ConfigureScheduler(ModelBuilder modelBuilder)
        {
            // ── Indexes on participants ────────────────────────────────────────

            modelBuilder.Entity<SchedulerParticipantModel>()
                .HasIndex(x => x.IsLocal);

            // ── Participant → Sites cascade (site removed when participant deleted) ──

            modelBuilder.Entity<SchedulerSiteModel>()
                .HasOne(x => x.Participant)
                .WithMany(x => x.Sites)
                .HasForeignKey(x => x.SchedulerParticipantModelId)
                .OnDelete(DeleteBehavior.Cascade);

            // ── Site → AtherInstance (Restrict) ───────────────────────────────

            modelBuilder.Entity<SchedulerSiteModel>()
                .HasOne(x => x.AtherInstance)
                .WithMany()
                .HasForeignKey(x => x.AtherInstanceModelId)
                .OnDelete(DeleteBehavior.Restrict);

            // ── Events ─────────────────────────────────────────────────────────

            modelBuilder.Entity<SchedulerEventModel>()
                .HasIndex(x => x.EventGuid)
                .IsUnique();

            // Restrict here means a participant cannot be deleted while any event names it as
            // origin; the events have to be removed or reassigned first.
            modelBuilder.Entity<SchedulerEventModel>()
                .HasOne(x => x.OriginParticipant)
                .WithMany()
                .HasForeignKey(x => x.OriginSchedulerParticipantModelId)
                .OnDelete(DeleteBehavior.Restrict);

            // The composite index leads with StartUtcMs, so it helps queries that filter or sort
            // by start time, such as StartUtcMs >= 1000 AND EndUtcMs <= 5000. A filter on EndUtcMs
            // alone cannot use its leading column.
            modelBuilder.Entity<SchedulerEventModel>()
                .HasIndex(x => new { x.StartUtcMs, x.EndUtcMs });

            // ── Party lines ────────────────────────────────────────────────────

            modelBuilder.Entity<SchedulerEventPartyLineModel>()
                .HasOne(x => x.Event)
                .WithMany(x => x.PartyLines)
                .HasForeignKey(x => x.SchedulerEventModelId)
                .OnDelete(DeleteBehavior.Cascade);

            // Two party lines of one event may not share a PartyLineKey, but the same key may
            // appear on different events.
            modelBuilder.Entity<SchedulerEventPartyLineModel>()
                .HasIndex(x => new { x.SchedulerEventModelId, x.PartyLineKey })
                .IsUnique();

            // ── Event participants ─────────────────────────────────────────────

            modelBuilder.Entity<SchedulerEventParticipantModel>()
                .HasOne(x => x.Event)
                .WithMany(x => x.Participants)
                .HasForeignKey(x => x.SchedulerEventModelId)
                .OnDelete(DeleteBehavior.Cascade);

            // The event row cascades to its participant rows, but the participant record itself is
            // only referenced. Restrict stops a shared participant from being deleted while any
            // event still lists it.
            modelBuilder.Entity<SchedulerEventParticipantModel>()
                .HasOne(x => x.Participant)
                .WithMany()
                .HasForeignKey(x => x.SchedulerParticipantModelId)
                .OnDelete(DeleteBehavior.Restrict);

            // The same participant can be added to an event at most once.
            modelBuilder.Entity<SchedulerEventParticipantModel>()
                .HasIndex(x => new { x.SchedulerEventModelId, x.SchedulerParticipantModelId })
                .IsUnique();

            // ── Event sites ────────────────────────────────────────────────────

            modelBuilder.Entity<SchedulerEventSiteModel>()
                .HasOne(x => x.Event)
                .WithMany(x => x.Sites)
                .HasForeignKey(x => x.SchedulerEventModelId)
                .OnDelete(DeleteBehavior.Cascade);

            // A site stays protected from deletion while any event site row still references it,
            // even though the event side cascades.
            modelBuilder.Entity<SchedulerEventSiteModel>()
                .HasOne(x => x.Site)
                .WithMany()
                .HasForeignKey(x => x.SchedulerSiteModelId)
                .OnDelete(DeleteBehavior.Restrict);

            // Each site can be attached to a given event only once.
            modelBuilder.Entity<SchedulerEventSiteModel>()
                .HasIndex(x => new { x.SchedulerEventModelId, x.SchedulerSiteModelId })
                .IsUnique();

            // ── Event cores ────────────────────────────────────────────────────

            modelBuilder.Entity<SchedulerEventCoreModel>()
                .HasOne(x => x.Event)
                .WithMany(x => x.Cores)
                .HasForeignKey(x => x.SchedulerEventModelId)
                .OnDelete(DeleteBehavior.Cascade);

            // Cores are reached by Cascade only from the event. This link to the owning event
            // participant is Restrict, so deleting an event participant directly fails while it
            // still has cores.
            modelBuilder.Entity<SchedulerEventCoreModel>()
                .HasOne(x => x.EventParticipant)
                .WithMany(x => x.Cores)
                .HasForeignKey(x => x.SchedulerEventParticipantModelId)
                .OnDelete(DeleteBehavior.Restrict);

            // The site and the instance referenced by a core are shared records, so both links are
            // Restrict rather than Cascade.
            modelBuilder.Entity<SchedulerEventCoreModel>()
                .HasOne(x => x.Site)
                .WithMany()
                .HasForeignKey(x => x.SchedulerSiteModelId)
                .OnDelete(DeleteBehavior.Restrict);

            modelBuilder.Entity<SchedulerEventCoreModel>()
                .HasOne(x => x.AtherInstance)
                .WithMany()
                .HasForeignKey(x => x.AtherInstanceModelId)
                .OnDelete(DeleteBehavior.Restrict);

            // PeerKey is unique within one event, so two cores of one event cannot carry the same
            // PeerKey.
            modelBuilder.Entity<SchedulerEventCoreModel>()
                .HasIndex(x => new { x.SchedulerEventModelId, x.PeerKey })
                .IsUnique();

            // PeerIndex is also unique per event. Each core therefore has its own index, for
            // example 0, 1 and 2 for three cores, and repeating a value fails on save.
            modelBuilder.Entity<SchedulerEventCoreModel>()
                .HasIndex(x => new { x.SchedulerEventModelId, x.PeerIndex })
                .IsUnique();

            // Non-unique index for finding every core that uses one instance, across all events.
            modelBuilder.Entity<SchedulerEventCoreModel>()
                .HasIndex(x => x.AtherInstanceModelId);

            // ── Event changes ──────────────────────────────────────────────────

            modelBuilder.Entity<SchedulerEventChangeModel>()
                .HasOne(x => x.Event)
                .WithMany(x => x.Changes)
                .HasForeignKey(x => x.SchedulerEventModelId)
                .OnDelete(DeleteBehavior.Cascade);

            // This index is not unique, so one event may hold several change rows with the same
            // ChangeGuid. It only speeds lookups by event and change.
            modelBuilder.Entity<SchedulerEventChangeModel>()
                .HasIndex(x => new { x.SchedulerEventModelId, x.ChangeGuid });

            // ── Site → AudioNetworkConfiguration (SetNull: site keeps existing when config deleted) ──

            modelBuilder.Entity<SchedulerSiteModel>()
                .HasOne(x => x.AudioNetworkConfiguration)
                .WithMany()
                .HasForeignKey(x => x.AtherInstanceAudioNetworkConfigurationModelId)
                .OnDelete(DeleteBehavior.SetNull);

            // ── Site → SiteResourceModel cascade ──────────────────────────────

            modelBuilder.Entity<SchedulerSiteResourceModel>()
                .HasOne(x => x.Site)
                .WithMany(x => x.Resources)
                .HasForeignKey(x => x.SchedulerSiteModelId)
                .OnDelete(DeleteBehavior.Cascade);

            // A site cannot hold two resources that match on EntityType, SessionId and
            // ChannelIndex. Two resources that differ only by ChannelIndex, such as 0 and 1, are
            // allowed.
            modelBuilder.Entity<SchedulerSiteResourceModel>()
                .HasIndex(x => new { x.SchedulerSiteModelId, x.EntityType, x.SessionId, x.ChannelIndex })
                .IsUnique();

            // ── EventResourceBindingModel → EventCoreModel cascade/restrict ────

            modelBuilder.Entity<SchedulerEventResourceBindingModel>()
                .HasOne(x => x.Core)
                .WithMany(x => x.ResourceBindings)
                .HasForeignKey(x => x.SchedulerEventCoreModelId)
                .OnDelete(DeleteBehavior.Cascade);

            // The site resource is shared, so a binding only references it. The resource cannot be
            // deleted while bindings point at it, while deleting the core removes its bindings.
            modelBuilder.Entity<SchedulerEventResourceBindingModel>()
                .HasOne(x => x.Resource)
                .WithMany()
                .HasForeignKey(x => x.SchedulerSiteResourceModelId)
                .OnDelete(DeleteBehavior.Restrict);

            // The same resource can be bound to one core under several party lines, but only once
            // per PartyLineKey.
            modelBuilder.Entity<SchedulerEventResourceBindingModel>()
                .HasIndex(x => new { x.SchedulerEventCoreModelId, x.PartyLineKey, x.SchedulerSiteResourceModelId })
                .IsUnique();

            // ── PartyLine role model ───────────────────────────────────────────

            modelBuilder.Entity<SchedulerEventPartyLineRoleModel>()
                .HasOne(x => x.Event)
                .WithMany()
                .HasForeignKey(x => x.SchedulerEventModelId)
                .OnDelete(DeleteBehavior.Cascade);

            // Both ends cascade, so a party-line role row disappears when either its event or its
            // referenced role is deleted.
            modelBuilder.Entity<SchedulerEventPartyLineRoleModel>()
                .HasOne(x => x.Role)
                .WithMany()
                .HasForeignKey(x => x.WebPanelRoleModelId)
                .OnDelete(DeleteBehavior.Cascade);

            // A role is granted to a given party line of an event at most once.
            modelBuilder.Entity<SchedulerEventPartyLineRoleModel>()
                .HasIndex(x => new { x.SchedulerEventModelId, x.PartyLineKey, x.WebPanelRoleModelId })
                .IsUnique();

            // ── Group models ───────────────────────────────────────────────────

            modelBuilder.Entity<SchedulerGroupModel>()
                .HasOne(x => x.Site)
                .WithMany(x => x.Groups)
                .HasForeignKey(x => x.SchedulerSiteModelId)
                .OnDelete(DeleteBehavior.Cascade);

            // Group membership rows belong to the group and are deleted with it.
            modelBuilder.Entity<SchedulerGroupResourceModel>()
                .HasOne(x => x.Group)
                .WithMany(x => x.Resources)
                .HasForeignKey(x => x.SchedulerGroupModelId)
                .OnDelete(DeleteBehavior.Cascade);

            // The resource in a group is shared with the site, so Restrict keeps it from being
            // deleted while still a group member.
            modelBuilder.Entity<SchedulerGroupResourceModel>()
                .HasOne(x => x.Resource)
                .WithMany()
                .HasForeignKey(x => x.SchedulerSiteResourceModelId)
                .OnDelete(DeleteBehavior.Restrict);

            // A resource can appear in one group only once, although it may belong to several
            // groups.
            modelBuilder.Entity<SchedulerGroupResourceModel>()
                .HasIndex(x => new { x.SchedulerGroupModelId, x.SchedulerSiteResourceModelId })
                .IsUnique();

            // ── EventFeed model ────────────────────────────────────────────────

            modelBuilder.Entity<SchedulerEventFeedModel>()
                .HasOne(x => x.Event)
                .WithMany(x => x.Feeds)
                .HasForeignKey(x => x.SchedulerEventModelId)
                .OnDelete(DeleteBehavior.Cascade);

            // Publisher, site, group and resource are all shared records referenced by the feed.
            // Restrict blocks deleting any of them while a feed still uses it.
            modelBuilder.Entity<SchedulerEventFeedModel>()
                .HasOne(x => x.Publisher)
                .WithMany()
                .HasForeignKey(x => x.PublisherSchedulerParticipantModelId)
                .OnDelete(DeleteBehavior.Restrict);

            modelBuilder.Entity<SchedulerEventFeedModel>()
                .HasOne(x => x.Site)
                .WithMany()
                .HasForeignKey(x => x.SchedulerSiteModelId)
                .OnDelete(DeleteBehavior.Restrict);

            modelBuilder.Entity<SchedulerEventFeedModel>()
                .HasOne(x => x.Group)
                .WithMany()
                .HasForeignKey(x => x.SchedulerGroupModelId)
                .OnDelete(DeleteBehavior.Restrict);

            modelBuilder.Entity<SchedulerEventFeedModel>()
                .HasOne(x => x.Resource)
                .WithMany()
                .HasForeignKey(x => x.SchedulerSiteResourceModelId)
                .OnDelete(DeleteBehavior.Restrict);

            // FeedKey is unique within an event, giving each feed of that event a distinct key.
            modelBuilder.Entity<SchedulerEventFeedModel>()
                .HasIndex(x => new { x.SchedulerEventModelId, x.FeedKey })
                .IsUnique();

            // ── EventReceiveModel ──────────────────────────────────────────────

            modelBuilder.Entity<SchedulerEventReceiveModel>()
                .HasOne(x => x.Event)
                .WithMany(x => x.Receives)
                .HasForeignKey(x => x.SchedulerEventModelId)
                .OnDelete(DeleteBehavior.Cascade);

            // A receive references its group and resource without owning them. Only deleting the
            // event removes receive rows.
            modelBuilder.Entity<SchedulerEventReceiveModel>()
                .HasOne(x => x.Group)
                .WithMany()
                .HasForeignKey(x => x.SchedulerGroupModelId)
                .OnDelete(DeleteBehavior.Restrict);

            modelBuilder.Entity<SchedulerEventReceiveModel>()
                .HasOne(x => x.Resource)
                .WithMany()
                .HasForeignKey(x => x.SchedulerSiteResourceModelId)
                .OnDelete(DeleteBehavior.Restrict);

            // FeedKey here is matched to a feed by value only; this mapping declares no
            // relationship on it. The unique index lets one resource receive a given feed key once
            // per event, while different resources may receive the same key.
            modelBuilder.Entity<SchedulerEventReceiveModel>()
                .HasIndex(x => new
                {
                    x.SchedulerEventModelId,
                    x.FeedKey,
                    x.SchedulerSiteResourceModelId
                })
                .IsUnique();
        }
    }
}
