/*
 * Serves the scheduler HTTP API over the EF Core context _context and the participant lookups on
 * masterDb. It lists and soft-deletes events, posts to event feeds, reads and marks activity,
 * manages each participant's status row per event, edits calendar and schedule items, and reads or
 * sets an event's firewall flags. Most write actions stage entity changes inside a database
 * transaction, then call SaveChangesAsync and commit, so a failure before the commit leaves none
 * of their staged rows written. Membership changes, activation changes and calendar or schedule
 * saves also add a SchedulerEventChange row, which GetEventChanges joins with its event and
 * MarkFeedRead marks as read. Read methods derive member, applicant and lobby state from which of
 * a status row's DateApplied, DateAccepted, LeaveDateApplied and LeaveDateAccepted are null.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Enums;
using ValbeLia.Managers;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.Utils;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;
using ValbeLia.WebServer.Web;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]/[Action]")]
public partial class SchedulerController : ControllerBase
{
    // ---------------------------------------------------------------
    // EVENTS (collections)
    // ---------------------------------------------------------------

    [HttpGet]
    public async Task<ActionResult<SchedulerCollectionDto<SchedulerEventCoreDto>>> GetEvents(
        [FromQuery] long orderBy,
        [FromQuery] long startId = 0,
        [FromQuery] bool includeInactive = false,
        CancellationToken cancellationToken = default)
    {
        // Caps one page at 200 rows however many match. The total computed below still counts
        // every match, so a client can tell when more pages remain.
        const int hardMaxPageSize = 200;

        // Soft-deleted events are always excluded. includeInactive only decides whether IsActive
        // must also be true.
        var events = _context.SchedulerEvent.AsNoTracking()
            .Where(e => !e.Deleted);
        if (!includeInactive) events = events.Where(e => e.IsActive);
        // orderBy acts as an id cursor: 0 means start from the beginning, and any other value
        // keeps only ids above it. Example: orderBy=50 returns events 51, 52 and so on, up to 200
        // of them in id order, and the client passes the last id it received to get the next page.
        if (orderBy != 0) events = events.Where(e => e.Id > orderBy);

        // The count and the page are read inside one transaction that is never committed.
        // Disposing it at the end of the method rolls it back, which changes nothing because this
        // method writes nothing.
        await using var transaction = await _context.Database.BeginTransactionAsync(cancellationToken);
        // total is counted after the deleted, active and cursor filters but before Take, so it is
        // the number of events remaining from the cursor, not the size of this page.
        var total = await events.AsNoTracking().LongCountAsync(cancellationToken);

        // Ordering by Id before Take keeps the page in step with the orderBy cursor: the last item
        // returned carries the largest id, ready to be sent back as the next cursor.
        var items = await events.OrderBy(x => x.Id)
            .Select(e => new SchedulerEventCoreDto
            {
                Id = e.Id,
                Name = e.Name,
                IsActive = e.IsActive
            })
            .Take(hardMaxPageSize)
            .AsNoTracking().ToListAsync(cancellationToken);

        return Ok(new SchedulerCollectionDto<SchedulerEventCoreDto>(items, total));
    }

    [HttpPost]
    public async Task<ActionResult<long>> CreateEvent([FromBody] SchedulerNewEventDto request,
        CancellationToken cancellationToken = default)
    {
        // A null name becomes empty and surrounding whitespace is trimmed, so a name made only of
        // spaces is rejected by the next check and a stored name never has leading or trailing
        // whitespace.
        var name = (request.Name ?? "").Trim();
        if (string.IsNullOrEmpty(name)) return BadRequest();

        // The event, the creator's status row and the creation change are all written under this
        // transaction. If anything throws before the commit, disposal rolls all three back
        // together.
        await using var transaction = await _context.Database.BeginTransactionAsync(cancellationToken);

        var entity = new SchedulerEventModel
        {
            Name = name,
            IsActive = true,
        };
        _context.SchedulerEvent.Add(entity);
        // This first save makes the database assign entity.Id, which the status and change rows
        // below need as their foreign key.
        await _context.SaveChangesAsync(cancellationToken);

        // Registers the caller as a participant of the new event through a status row whose dates
        // are left unset. The participant id comes from masterDb.EnsureParticipantId for the
        // caller's name.
        await _context.SchedulerEventParticipantStatus.AddAsync(
            new SchedulerEventParticipantStatusModel
            {
                SchedulerEventModelId = entity.Id,
                ParticipantId = await masterDb.EnsureParticipantId(User.Identity.Name)
            }, cancellationToken);

        // Logs an EventCreated change, which GetEventChanges lists as unread until MarkFeedRead
        // sets its ReadAtUtcMs.
        await _context.SchedulerEventChange.AddAsync(new SchedulerEventChangeModel
        {
            SchedulerEventModelId = entity.Id,
            ChangeType = SchedulerEventChangeType.EventCreated
        }, cancellationToken);

        await _context.SaveChangesAsync(cancellationToken);
        await transaction.CommitAsync(cancellationToken);
        // Returns the generated id so the client can address the event in later calls.
        return Ok(entity.Id);
    }
    
    // ---------------------------------------------------------------
    // EVENTS ACTIVE-STATE
    // ---------------------------------------------------------------

    [HttpPost]
    public async Task<ActionResult> SetEventIsActive(long id, [FromBody] bool isActive,
        CancellationToken cancellationToken = default)
    {
        // Only negative ids are rejected. Id 0 passes and simply finds no row.
        if (id < 0) return BadRequest();

        await using var transaction = await _context.Database.BeginTransactionAsync(cancellationToken);

        // Loaded with tracking (no AsNoTracking) so that SaveChangesAsync detects and writes the
        // IsActive assignment. The lookup does not filter on Deleted, so a soft-deleted event can
        // still be toggled.
        var row = await _context.SchedulerEvent.FirstOrDefaultAsync(x => x.Id == id, cancellationToken);
        // A missing event is treated as success and no change row is logged, so repeating the call
        // for an unknown id has no effect.
        if (row == null) return Ok();

        row.IsActive = isActive;
        
        // Each call logs a change even if IsActive already had the requested value. The change
        // type is EventActivate for true and EventDeactivate for false.
        await _context.SchedulerEventChange.AddAsync(new SchedulerEventChangeModel
        {
            SchedulerEventModelId = row.Id,
            ChangeType = isActive ? SchedulerEventChangeType.EventActivate : SchedulerEventChangeType.EventDeactivate
        }, cancellationToken);

        await _context.SaveChangesAsync(cancellationToken);
        await transaction.CommitAsync(cancellationToken);
        return Ok();
    }

    [HttpPost]
    public async Task<ActionResult> SetEventDeleted(long id, [FromBody] bool deleted,
        CancellationToken cancellationToken = default)
    {
        if (id < 0) return BadRequest();

        await using var transaction = await _context.Database.BeginTransactionAsync(cancellationToken);

        var row = await _context.SchedulerEvent.FirstOrDefaultAsync(x => x.Id == id, cancellationToken);
        if (row == null) return Ok();

        // Deleted is a soft-delete flag: the row stays, and sending false restores the event.
        // Unlike SetEventIsActive, no change row is logged here.
        row.Deleted = deleted;

        await _context.SaveChangesAsync(cancellationToken);
        await transaction.CommitAsync(cancellationToken);
        return Ok();
    }

    // ---------------------------------------------------------------
    // FEED
    // ---------------------------------------------------------------

    [HttpGet]
    public async Task<ActionResult<SchedulerCollectionDto<SchedulerFeedDto>>> GetFeedByEvent(
        [FromQuery] long eventId,
        [FromQuery] long orderBy,
        CancellationToken cancellationToken = default)
    {
        // Negative event ids are rejected. An event id with no posts yields an empty list and a
        // total of 0.
        if (eventId < 0) return BadRequest();

        var eventPostsQuery = _context.SchedulerEventPost.AsNoTracking()
            .Where(p => p.SchedulerEventModelId == eventId);
        // Applies the same cursor rule as GetEvents to post ids: only posts whose Id is above
        // orderBy are returned, and 0 disables the filter.
        if (orderBy != 0) eventPostsQuery = eventPostsQuery.Where(p => p.Id > orderBy);
        
        // total counts posts before the join with Participant, so a post whose ParticipantModelId
        // matches no participant is counted but not listed.
        var total = await eventPostsQuery.AsNoTracking().LongCountAsync(cancellationToken);

        // The inner join attaches the author's username to each post. Results are ordered by post
        // id ascending and capped at 500 per call, which keeps the orderBy cursor usable for the
        // next page.
        var items = await eventPostsQuery
            .Join(_context.Participant,
                p => p.ParticipantModelId,
                u => u.Id,
                (p, u) => new { p = p, u = u })
            .OrderBy(a => a.p.Id)
            .Take(500)
            .Select(a => new SchedulerFeedDto
            {
                Id = a.p.Id,
                ParticipantId = a.u.Id,
                ParticipantName = a.u.Username,
                PublishedAtUtcMs = a.p.PublishedAtUtcMs,
                Content = a.p.Content
            })
            .ToListAsync(cancellationToken);

        return Ok(new SchedulerCollectionDto<SchedulerFeedDto>(items, total));
    }
    
    [HttpGet]
    public async Task<ActionResult<SchedulerCollectionDto<SchedulerFeedDto>>> GetFeedByUser(
        [FromQuery] long eventId,
        [FromQuery] long orderBy,
        CancellationToken cancellationToken = default)
    {
        if (eventId < 0) return BadRequest();
        
        // The caller's participant id is needed to find the caller's own status row for this
        // event.
        var myParticipant = await masterDb.EnsureParticipantId(User.Identity.Name);
        var myParticipation =
            await _context.SchedulerEventParticipantStatus.FirstOrDefaultAsync(s =>
                s.SchedulerEventModelId == eventId && s.ParticipantId == myParticipant, cancellationToken);
        // A caller with no status row for the event gets BadRequest. A caller whose row exists but
        // does not allow reading gets the Ok(null) result below.
        if (myParticipation == null) return BadRequest();
        // Reading requires a membership that has been accepted and not ended: DateAccepted set and
        // LeaveDateAccepted unset. A pending applicant, or someone whose leave was accepted, gets
        // a 200 response with a null body instead of an error.
        if (myParticipation.DateAccepted is null || myParticipation.LeaveDateAccepted is not null) return Ok(null);

        var eventPostsQuery = _context.SchedulerEventPost.AsNoTracking()
            .Where(p => p.SchedulerEventModelId == eventId);
        // Uses the same post-id cursor as GetFeedByEvent: only posts with Id above orderBy, or all
        // posts when orderBy is 0.
        if (orderBy != 0) eventPostsQuery = eventPostsQuery.Where(p => p.Id > orderBy);

        var total = await eventPostsQuery.AsNoTracking().LongCountAsync(cancellationToken);

        // Uses the same join and projection as GetFeedByEvent and returns at most 500 posts per
        // call.
        var items = await eventPostsQuery
            .Join(_context.Participant,
                p => p.ParticipantModelId,
                u => u.Id,
                (p, u) => new { p = p, u = u })
            .Take(500)
            .Select(a => new SchedulerFeedDto
            {
                Id = a.p.Id,
                ParticipantId = a.u.Id,
                ParticipantName = a.u.Username,
                PublishedAtUtcMs = a.p.PublishedAtUtcMs,
                Content = a.p.Content
            })
            .ToListAsync(cancellationToken);

        return Ok(new SchedulerCollectionDto<SchedulerFeedDto>(items, total));
    }

    [HttpPost]
    public async Task<ActionResult<SchedulerEventPostModel>> CreateEventPost([FromBody] SchedulerNewPostDto request,
        CancellationToken cancellationToken = default)
    {
        if (request.SchedulerEventModelId < 0 || string.IsNullOrWhiteSpace(request.Content)) return BadRequest();

        await using var transaction = await _context.Database.BeginTransactionAsync(cancellationToken);

        // The author is the caller and the publish time is taken from the server clock as UTC
        // epoch milliseconds through AppClock, whatever the request contains.
        var post = new SchedulerEventPostModel
        {
            SchedulerEventModelId = request.SchedulerEventModelId,
            ParticipantModelId = await masterDb.EnsureParticipantId(User.Identity.Name),
            Content = request.Content.Trim(),
            PublishedAtUtcMs = AppClock.ToUtcEpochMs(DateTime.UtcNow)
        };

        _context.SchedulerEventPost.Add(post);
        await _context.SaveChangesAsync(cancellationToken);
        await transaction.CommitAsync(cancellationToken);

        // Returns the saved entity itself, whose Id has been filled in by SaveChangesAsync.
        return Ok(post);
    }

    [HttpPost]
    public async Task<ActionResult> DeleteFeedPost([FromBody] long postId,
        CancellationToken cancellationToken = default)
    {
        if (postId < 0) return BadRequest();

        await using var transaction = await _context.Database.BeginTransactionAsync(cancellationToken);
        // FindAsync looks the post up by primary key and returns an entity the context already
        // tracks before it queries the database.
        var post = await _context.SchedulerEventPost.FindAsync([postId], cancellationToken: cancellationToken);
        if (post == null) return NotFound();

        // The post row is removed from the table, and no change row is logged for the deletion.
        _context.SchedulerEventPost.Remove(post);
        await _context.SaveChangesAsync(cancellationToken);
        await transaction.CommitAsync(cancellationToken);

        return Ok();
    }

    // ---------------------------------------------------------------
    // CHANGES / ACTIVITY
    // ---------------------------------------------------------------

    [HttpGet]
    public async Task<ActionResult<IEnumerable<SchedulerActivityDto>>> GetEventChanges(
        [FromQuery] int? recent,
        CancellationToken cancellationToken = default)
    {
        // recent limits only the read changes. Null defaults to 30 and other values are clamped
        // into 0..200, so recent=500 gives 200 read rows and recent=-5 gives none.
        var clamped = int.Clamp(recent ?? 30, 0, 200);

        // An inner join, so only changes whose event row exists are listed. Read is derived from
        // ReadAtUtcMs being non-null, which is why MarkFeedRead writing 0 counts as marking a row
        // read.
        var eventChanges = _context.SchedulerEventChange.Join(_context.SchedulerEvent,
            c => c.SchedulerEventModelId,
            e => e.Id,
            (c, e) => new SchedulerActivityDto
            {
                Id = c.Id.Value,
                EventId = e.Id.Value,
                EventName = e.Name,
                ChangeType = c.ChangeType,
                UserName = c.UserName,
                AtUtcMs = c.AtUtcMs,
                Note = c.Note,
                Read = c.ReadAtUtcMs != null
            });

        // Unread changes are capped separately at 500, newest first, so the smaller read quota
        // never crowds them out.
        var unread = await eventChanges
            .Where(a => !a.Read)
            .OrderByDescending(a => a.AtUtcMs)
            .Take(500)
            .ToListAsync(cancellationToken);

        // Read changes get their own limit from recent and are also taken newest first.
        var read = await eventChanges
            .Where(a => a.Read)
            .OrderByDescending(a => a.AtUtcMs)
            .Take(clamped)
            .ToListAsync(cancellationToken);

        // The two lists are merged in memory and reordered by AtUtcMs descending. Example: with
        // recent omitted, up to 500 unread and 30 read changes come back interleaved by time.
        return Ok(unread.Concat(read).OrderByDescending(a => a.AtUtcMs).ToList());
    }

    [HttpPost]
    public async Task<ActionResult> MarkFeedRead([FromBody] IEnumerable<SchedulerActivityDto> readList,
        CancellationToken cancellationToken = default)
    {
        // Reuses the body if it was already deserialized as an array; otherwise it is materialized
        // once so it is not enumerated twice.
        var list = readList as SchedulerActivityDto[] ?? readList.ToArray();
        // An empty list returns before any transaction is opened.
        if (list.Length == 0) return Ok();
        await using var transaction = await _context.Database.BeginTransactionAsync(cancellationToken);

        var ids = new List<long>();
        var novel = new List<SchedulerEventChangeModel>();
        foreach (var item in list)
        {
            // Items without a ChangeType are marked read by their id. Items that carry a
            // ChangeType instead each produce a new EventViewed change row on their event.
            if (item.ChangeType == null)
            {
                ids.Add(item.Id);
                continue;
            }

            // EnsureParticipantId is awaited once for each such item. Example: an item with Id 12
            // and EventId 4 produces an EventViewed row on event 4 whose note reads Event Change
            // 12 marked read by 1 user.
            var model = new SchedulerEventChangeModel
            {
                SchedulerEventModelId = item.EventId,
                ParticipantModelId = await masterDb.EnsureParticipantId(User.Identity.Name),
                ChangeType = SchedulerEventChangeType.EventViewed,
                Note = $"Event Change {item.Id} marked read by 1 user"
            };

            novel.Add(model);
        }

        // The same id list is applied to both SchedulerEventChange and SchedulerContactUsChange,
        // so any row in either table with a matching id gets ReadAtUtcMs = 0. The rows are
        // tracked, so the SaveChangesAsync below writes these assignments. When no item had a null
        // ChangeType, ids is empty and nothing matches.
        foreach (var change in _context.SchedulerEventChange.Where(x => ids.Contains(x.Id))) change.ReadAtUtcMs = 0;
        foreach (var change in _context.SchedulerContactUsChange.Where(x => ids.Contains(x.Id))) change.ReadAtUtcMs = 0;

        // The new EventViewed rows are staged after the marking so that one save and one commit
        // write both kinds of change.
        await _context.SchedulerEventChange.AddRangeAsync(novel, cancellationToken);
        await _context.SaveChangesAsync(cancellationToken);
        await transaction.CommitAsync(cancellationToken);
        
        return Ok();
    }

    // ---------------------------------------------------------------
    // AVAILABLE SCHEDULES
    // ---------------------------------------------------------------

    [HttpGet]
    public async Task<ActionResult<SchedulerCollectionDto<SchedulerEventCoreDto>>> GetAvailableSchedules(
        [FromQuery] long startId = 0,
        CancellationToken cancellationToken = default)
    {
        const int hardMaxPageSize = 200;
        var participantId = await masterDb.EnsureParticipantId(User.Identity.Name);

        // Only active, non-deleted events are offered.
        var events = _context.SchedulerEvent.AsNoTracking()
            .Where(e => !e.Deleted && e.IsActive);

        await using var transaction = await _context.Database.BeginTransactionAsync(cancellationToken);
        // total counts events, while the list below is built from event and status join rows.
        var total = await events.AsNoTracking().LongCountAsync(cancellationToken);

        // Each event appears once for every status row it has: an event with three status rows
        // yields three identical items, and an event with none yields no item. The cap of 200
        // applies to joined rows, not to distinct events.
        var joined = events.Join(_context.SchedulerEventParticipantStatus, e => e.Id,
                status => status.SchedulerEventModelId, (e, status) => new { e, status })
            .Take(hardMaxPageSize)
            .Select(row => new SchedulerEventCoreDto
            {
                Id = row.e.Id,
                Name = row.e.Name,
                IsActive = row.e.IsActive,
            });

        var items = await joined.ToListAsync(cancellationToken);

        return Ok(new SchedulerCollectionDto<SchedulerEventCoreDto>(items, total));
    }

    [HttpGet]
    public async Task<ActionResult<SchedulerCollectionDto<SchedulerEventCoreDto>>> GetMyEvents(
        [FromQuery] bool? onlyEnabled,
        [FromQuery] bool? onlyParticipated,
        [FromQuery] bool? onlyPending,
        [FromQuery] long startId = 0,
        CancellationToken cancellationToken = default)
    {
        const int hardMaxPageSize = 200;
        // The caller's participant id restricts the join below to the caller's own status rows.
        var participantId = await masterDb.EnsureParticipantId(User.Identity.Name);

        var events = _context.SchedulerEvent.AsNoTracking()
            .Where(e => !e.Deleted);
        // onlyEnabled, onlyParticipated and onlyPending are nullable, and null counts as false, so
        // omitting them applies no filter.
        if (onlyEnabled ?? false) events = events.Where(e => e.IsActive);

        await using var transaction = await _context.Database.BeginTransactionAsync(cancellationToken);

        var joined
            = events.Join(_context.SchedulerEventParticipantStatus, e => e.Id,
                    status => status.SchedulerEventModelId, (e, status) => new { e, status })
                .Where(row => row.status.ParticipantId == participantId);

        // Participated means accepted and with no accepted leave.
        if (onlyParticipated ?? false)
            joined = joined.Where(row =>
                row.status.DateAccepted != null && row.status.LeaveDateAccepted == null);
        // Pending means applied but not yet accepted. If both onlyParticipated and onlyPending are
        // set, DateAccepted must be both set and unset, so the result is empty.
        if (onlyPending ?? false)
            joined = joined.Where(row =>
                row.status.DateApplied != null && row.status.DateAccepted == null);

        // total is counted before the 200-row cap, so it covers all of the caller's matching
        // events.
        var total = await joined.LongCountAsync(cancellationToken);
        joined = joined.Take(hardMaxPageSize);

        var items = await joined.Select(row => new SchedulerEventCoreDto
        {
            Id = row.e.Id,
            Name = row.e.Name,
            IsActive = row.e.IsActive,
        }).ToListAsync(cancellationToken);

        return Ok(new SchedulerCollectionDto<SchedulerEventCoreDto>(items, total));
    }

    [HttpGet]
    public async Task<ActionResult<SchedulerEventDetailDto>> GetEventDetail([FromQuery] long id,
        CancellationToken cancellationToken = default)
    {
        // Resolved before the event check. It picks the caller's own status row out of the
        // participant list further down.
        var participantId = await masterDb.EnsureParticipantId(User.Identity.Name);

        await using var transaction = await _context.Database.BeginTransactionAsync(cancellationToken);
        var row = await _context.SchedulerEvent
            .AsNoTracking()
            .Where(x => x.Id == id && !x.Deleted)
            .FirstOrDefaultAsync(cancellationToken);
        // Soft-deleted events are reported as NotFound here. GetEventSummary on its own does not
        // check Deleted.
        if (row is null) return NotFound();

        // GetEventSummary reloads the event and fills the summary part with its own queries.
        var summary = await GetEventSummary(id, cancellationToken);
        if (summary is null) return NotFound();

        // Every status row of the event is loaded into memory together with its username. The
        // counts and filters below run over that list rather than in the database.
        var participantsQuery = _context.SchedulerEventParticipantStatus
            .AsNoTracking()
            .Where(s => s.SchedulerEventModelId == id)
            .Join(_context.Participant,
                s => s.ParticipantId,
                p => p.Id,
                (s, p) => new { s, username = p.Username });

        var participants = await participantsQuery.ToListAsync(cancellationToken);

        // Counts current members: accepted and with no accepted leave.
        var participantsCount = participants.LongCount(s =>
            s.s.DateAccepted is not null && s.s.LeaveDateAccepted is null);

        // Open applications are those applied, not accepted and with no accepted leave. The newest
        // 15 by DateApplied are kept.
        var applications = participants
            .Where(s => s.s.DateApplied is not null && s.s.DateAccepted is null && s.s.LeaveDateAccepted is null)
            .Select(s => new SchedulerEventApplicationDto
            {
                UserName = s.username,
                DateApplied = s.s.DateApplied
            })
            .OrderByDescending(x => x.DateApplied)
            .Take(15)
            .ToList();

        // Only the newest post by publish time is included, as a one-item list.
        var feedItems = await _context.SchedulerEventPost
            .AsNoTracking()
            .Where(p => p.SchedulerEventModelId == id)
            .Join(_context.Participant,
                p => p.ParticipantModelId,
                u => u.Id,
                (p, u) => new { p = p, u = u })
            .OrderByDescending(a => a.p.PublishedAtUtcMs)
            .Take(1)
            .Select(a => new SchedulerFeedDto
            {
                Id = a.p.Id,
                ParticipantId = a.u.Id,
                ParticipantName = a.u.Username,
                PublishedAtUtcMs = a.p.PublishedAtUtcMs,
                Content = a.p.Content
            })
            .ToListAsync(cancellationToken);

        // The 24 schedule entries with the latest start times.
        var schedule = await _context.SchedulerEventSchedule
            .AsNoTracking()
            .Where(s => s.SchedulerEventModelId == id)
            .OrderByDescending(s => s.StartUtcMs)
            .Take(24)
            .Select(s => new SchedulerEventScheduleDto
            {
                Id = s.Id,
                EventId = s.SchedulerEventModelId,
                StartUtcMs = s.StartUtcMs,
                DurationMinutes = s.DurationMinutes
            })
            .ToListAsync(cancellationToken);

        // Up to 140 calendar items, ordered by TimeZoneOffsetMs descending.
        var calendar = await _context.SchedulerEventCalendar
            .AsNoTracking()
            .Where(c => c.SchedulerEventModelId == id)
            .OrderByDescending(c => c.TimeZoneOffsetMs)
            .Take(140)
            .Select(c => new SchedulerEventCalendarDto
            {
                Id = c.Id,
                EventId = c.SchedulerEventModelId,
                Name = c.Name,
                ContentJson = c.ContentJson,
                ContentPdf = c.ContentPdf,
                ContentImage = c.ContentImage,
                ContentImageThumbnail = c.ContentImageThumbnail,
                TimeZoneOffsetMs = c.TimeZoneOffsetMs
            }).ToListAsync(cancellationToken);

        // Collaborator bindings come from SchedulerEventCollaborator, a table separate from the
        // status rows. Inactive bindings are included, up to 25.
        var collaborators = await _context.SchedulerEventCollaborator
            .AsNoTracking()
            .Where(b => b.SchedulerEventModelId == id)
            .Join(_context.Participant, b => b.ParticipantId, u => u.Id, (b, u) => new SchedulerEventBindingDto
            {
                UserId = u.Id,
                UserName = u.Username!,
                IsActive = b.IsActive,
            }).Take(25)
            .ToListAsync(cancellationToken);

        // The lobby is the status row flagged IsPluginHub. Take(1) keeps at most one, so Lobby
        // below is that row or null.
        var lobby = await _context.SchedulerEventParticipantStatus
            .AsNoTracking()
            .Where(b => b.SchedulerEventModelId == id && b.IsPluginHub)
            .Join(_context.Participant, b => b.ParticipantId, u => u.Id, (b, u) => new SchedulerEventPluginHubDto
            {
                UserId = u.Id,
                UserName = u.Username!,
                IsLobby = b.IsPluginHub,
                IsMuted = b.IsMuted,
                IsSoundOff = b.IsSoundOff,
            }).Take(1)
            .ToListAsync(cancellationToken);

        // The firewall row shares its Id with the event. When none exists, a newly constructed
        // SchedulerFirewallModel is used, so the flags take that type's defaults instead of
        // producing NotFound as in GetFirewall.
        var firewall = await _context.SchedulerFirewall
            .AsNoTracking().FirstOrDefaultAsync(s => s.Id == id, cancellationToken: cancellationToken)
                       ?? new SchedulerFirewallModel();
        var canSend = firewall.CanParticipantsPost;

        // Proposal changes are allowed only when both collaborator flags are set.
        var canChangeProposal = firewall.CanCollaboratorsChangeProposals && firewall.CanCollaboratorsTakeLead;
        // Maps the three flags back to the single role number that SetLegacyQueueModel accepts:
        // posting gives 2, otherwise taking the lead gives 1, otherwise 0. Example: flags written
        // for role 1 (take lead and change proposals) read back as 1, and flags written for role 2
        // read back as 2.
        var legacyRole = firewall.CanParticipantsPost ? 2L :
            firewall.CanCollaboratorsTakeLead ? 1L : 0;
        var participant = participants.FirstOrDefault(e => e.s.ParticipantId == participantId);

        // Derives the caller's state. The caller is active when accepted with no accepted leave,
        // and a collaborator when applied with no accepted leave, whether or not accepted. A
        // caller with no status row gets false for all three.
        bool amActive = participant is { s.DateAccepted: not null, s.LeaveDateAccepted: null },
            amCollaborator = participant is { s.DateApplied: not null, s.LeaveDateAccepted: null },
            canEnterLobby = participant is
            {
                // Entering the lobby requires the caller's row to be the plugin-hub row and still
                // pending: applied, not accepted and with no accepted leave.
                s:
                {
                    IsPluginHub: true, DateApplied: not null, DateAccepted: null, LeaveDateAccepted: null
                }
            };
        // Status is null when the caller has no row for this event.
        SchedulerParticipantStatus? participantStatus = participant is null
            ? null
            : new SchedulerParticipantStatus
            {
                ParticipantId = participant.s.ParticipantId,
                Username = participant.username,
                DateApplied = participant.s.DateApplied,
                DateAccepted = participant.s.DateAccepted,
                LeaveDateApplied = participant.s.LeaveDateApplied,
                LeaveDateAccepted = participant.s.LeaveDateAccepted,
                EditHistoryJson = participant.s.EditHistoryJson
            };

        // Participants lists the first 15 usernames as loaded, including applicants and leavers,
        // while ParticipantsCount counts only current members. Participated is true when any
        // schedule entry exists, or when proposal changes are allowed and a calendar item exists,
        // because && binds before ||. HasLobby is true only when the single lobby entry has an
        // accepted date and no accepted leave.
        return Ok(new SchedulerEventDetailDto
        {
            Event = summary,
            Participants = participants.Select(p => p.username).Take(15).ToList(),
            Applications = applications,
            ParticipantsCount = participantsCount,
            Feed = feedItems,
            Schedule = schedule,
            Calendar = calendar,
            Participated = schedule.Count > 0 || canChangeProposal && calendar.Count > 0,
            CanParticipate = canSend && amCollaborator,
            Collaborators = collaborators,
            Lobby = lobby.FirstOrDefault(),
            CanMute = lobby.Any(s => s.IsMuted),
            CanSoundOff = lobby.Any(s => s.IsSoundOff),
            RequestedAssistance = canEnterLobby,
            RequestedCollaboration = amCollaborator,
            IsLobby = amActive && canChangeProposal,
            HasLobby = lobby.Count(s =>
                    s is { DateAccepted: not null, LeaveDateAccepted: null })
                == 1,

            UserRole = legacyRole,
            IsActive = amActive,
            Status = participantStatus
        });
    }

    [HttpGet]
    public async Task<ActionResult<SchedulerCollectionDto<SchedulerEventParticipantStatusDto>>>
        GetEventCollaborators([FromQuery] long eventId, [FromQuery] long startId = 0,
            CancellationToken cancellationToken = default)
    {
        const int hardMaxPageSize = 500;

        // startId is a cursor over participant ids: only participants whose Id is above it are
        // returned, and the client passes the last UserId it saw to continue.
        var query = _context.SchedulerEventParticipantStatus
            .AsNoTracking()
            .Where(s => s.SchedulerEventModelId == eventId)
            .Join(_context.Participant, s => s.ParticipantId, u => u.Id, (s, u) => new { s, u })
            .Where(a => a.u.Id > startId);

        await using var transaction = await _context.Database.BeginTransactionAsync(cancellationToken);
        // total counts every status row past the cursor, not just the 500 returned in this page.
        var total = await query.AsNoTracking().LongCountAsync(cancellationToken);

        var items = await query.Take(hardMaxPageSize)
            .Select(a => new SchedulerEventParticipantStatusDto
            {
                UserId = a.u.Id,
                UserName = a.u.Username,
                DateApplied = a.s.DateApplied,
                DateAccepted = a.s.DateAccepted,
                LeaveDateApplied = a.s.LeaveDateApplied,
                LeaveDateAccepted = a.s.LeaveDateAccepted,
                EditHistoryJson = a.s.EditHistoryJson
            })
            .ToListAsync(cancellationToken);

        return Ok(new SchedulerCollectionDto<SchedulerEventParticipantStatusDto>(items, total));
    }

    // ---------------------------------------------------------------
    // REBINDING
    // ---------------------------------------------------------------
    [HttpPost]
    public async Task<ActionResult> JoinEvent([FromBody] long eventId, CancellationToken cancellationToken = default)
    {
        // Joining always acts on the caller. The event id comes from the body and is used as
        // given.
        var participantId = await masterDb.EnsureParticipantId(User.Identity.Name);

        await using var transaction = await _context.Database.BeginTransactionAsync(cancellationToken);

        var statusRow = await _context.SchedulerEventParticipantStatus
            .FirstOrDefaultAsync(x => x.SchedulerEventModelId == eventId && x.ParticipantId == participantId,
                cancellationToken);

        // Upsert on the (event, participant) pair: a first join inserts a row and a repeated join
        // reuses it.
        if (statusRow is null)
        {
            await _context.SchedulerEventParticipantStatus.AddAsync(new SchedulerEventParticipantStatusModel
            {
                SchedulerEventModelId = eventId,
                ParticipantId = participantId,
                DateApplied = AppClock.ToUtcEpochMs(DateTime.UtcNow),
                DateAccepted = null,
                LeaveDateApplied = null,
                LeaveDateAccepted = null
            }, cancellationToken);
        }
        else
        {
            // Rejoining resets the row to a fresh application: DateApplied becomes now and the
            // accepted and leave dates are cleared. Someone who had been accepted or had left is
            // therefore pending again.
            statusRow.DateApplied = AppClock.ToUtcEpochMs(DateTime.UtcNow);
            statusRow.DateAccepted = null;
            statusRow.LeaveDateApplied = null;
            statusRow.LeaveDateAccepted = null;
        }

        // Every join, new or repeated, logs a ParticipantJoin change stamped with the current
        // time.
        await _context.SchedulerEventChange.AddAsync(new SchedulerEventChangeModel
        {
            SchedulerEventModelId = eventId,
            ParticipantModelId = participantId,
            AtUtcMs = AppClock.ToUtcEpochMs(DateTime.UtcNow),
            ChangeType = SchedulerEventChangeType.ParticipantJoin
        }, cancellationToken);

        await _context.SaveChangesAsync(cancellationToken);
        await transaction.CommitAsync(cancellationToken);
        return Ok();
    }

    [HttpPost]
    public async Task<ActionResult> LeaveEvent([FromBody] long eventId, CancellationToken cancellationToken = default)
    {
        var participantId = await masterDb.EnsureParticipantId(User.Identity.Name);

        await using var transaction = await _context.Database.BeginTransactionAsync(cancellationToken);

        var statusRow = await _context.SchedulerEventParticipantStatus.FirstOrDefaultAsync(
            x => x.SchedulerEventModelId == eventId && x.ParticipantId == participantId,
            cancellationToken);
        // Without a status row there is nothing to leave, and no change row is logged.
        if (statusRow is null) return Ok();

        // Leaving only records a request: LeaveDateApplied is set and LeaveDateAccepted is
        // cleared. Membership checks elsewhere look at LeaveDateAccepted, so the caller still
        // counts as a member until that date is set.
        statusRow.LeaveDateApplied = AppClock.ToUtcEpochMs(DateTime.UtcNow);
        statusRow.LeaveDateAccepted = null;

        await _context.SchedulerEventChange.AddAsync(new SchedulerEventChangeModel
        {
            SchedulerEventModelId = eventId,
            ParticipantModelId = participantId,
            AtUtcMs = AppClock.ToUtcEpochMs(DateTime.UtcNow),
            ChangeType = SchedulerEventChangeType.ParticipantLeft
        }, cancellationToken);

        await _context.SaveChangesAsync(cancellationToken);
        await transaction.CommitAsync(cancellationToken);
        return Ok();
    }

    [HttpPost]
    public async Task<ActionResult> AcceptParticipant(
        [FromBody] SchedulerBindingChangeDto request,
        CancellationToken cancellationToken = default)
    {
        // Event id 0 is rejected here too, unlike the checks for negative ids only in the event
        // endpoints above.
        if (request.EventId <= 0 || string.IsNullOrWhiteSpace(request.UserName))
            return BadRequest();

        await using var transaction = await _context.Database.BeginTransactionAsync(cancellationToken);

        // The event must exist and must not be soft-deleted before anyone can be accepted into it.
        var eventExists = await _context.SchedulerEvent.AsNoTracking()
            .AnyAsync(e => e.Id == request.EventId && !e.Deleted, cancellationToken);
        if (!eventExists) return NotFound();

        var username = request.UserName.Trim();
        // EnsureParticipant receives the trimmed username. Item2 of its result is used as the
        // participant id for both the status row and the change row.
        var row = await masterDb.EnsureParticipant(username);

        var participantJoinApplied = await _context.SchedulerEventParticipantStatus.FirstOrDefaultAsync(
            c => c.SchedulerEventModelId == request.EventId && c.ParticipantId == row.Item2,
            cancellationToken);
        // An existing row keeps its application and leave dates and only gets DateAccepted set to
        // now. A user with no row is inserted as accepted directly, with DateApplied left unset.
        if (participantJoinApplied is not null)
            participantJoinApplied.DateAccepted = AppClock.ToUtcEpochMs(DateTime.UtcNow);
        else
        {
            await _context.SchedulerEventParticipantStatus.AddAsync(new SchedulerEventParticipantStatusModel
            {
                SchedulerEventModelId = request.EventId,
                ParticipantId = row.Item2,
                DateAccepted = AppClock.ToUtcEpochMs(DateTime.UtcNow)
            }, cancellationToken);
        }
        
        // Logs the acceptance as ParticipantJoin, the same type JoinEvent uses. AtUtcMs is not set
        // here, so it keeps whatever the model or database supplies.
        await _context.SchedulerEventChange.AddAsync(new SchedulerEventChangeModel
        {
            SchedulerEventModelId = request.EventId,
            ParticipantModelId = row.Item2,
            ChangeType = SchedulerEventChangeType.ParticipantJoin
        }, cancellationToken);

        await _context.SaveChangesAsync(cancellationToken);
        await transaction.CommitAsync(cancellationToken);
        return Ok();
    }
    
    [HttpPost]
    public async Task<ActionResult> AcceptArchivist(
        [FromBody] SchedulerBindingChangeDto request,
        CancellationToken cancellationToken = default)
    {
        if (request.EventId <= 0 || string.IsNullOrWhiteSpace(request.UserName))
            return BadRequest();

        await using var transaction = await _context.Database.BeginTransactionAsync(cancellationToken);

        var eventExists = await _context.SchedulerEvent.AsNoTracking()
            .AnyAsync(e => e.Id == request.EventId && !e.Deleted, cancellationToken);
        if (!eventExists) return NotFound();

        var username = request.UserName.Trim();
        var row = await masterDb.EnsureParticipant(username);

        var participantJoinApplied = await _context.SchedulerEventParticipantStatus.FirstOrDefaultAsync(
            c => c.SchedulerEventModelId == request.EventId && c.ParticipantId == row.Item2,
            cancellationToken);
        if (participantJoinApplied is not null)
        {
            // Works the same way as AcceptParticipant, and also sets IsPluginHub to true, which
            // makes this the lobby row that GetEventDetail reads.
            participantJoinApplied.DateAccepted = AppClock.ToUtcEpochMs(DateTime.UtcNow);
            participantJoinApplied.IsPluginHub = true;
        }
        else
        {
            await _context.SchedulerEventParticipantStatus.AddAsync(new SchedulerEventParticipantStatusModel
            {
                SchedulerEventModelId = request.EventId,
                ParticipantId = row.Item2,
                DateAccepted = AppClock.ToUtcEpochMs(DateTime.UtcNow),
                IsPluginHub = true,
            }, cancellationToken);
        }
        
        await _context.SchedulerEventChange.AddAsync(new SchedulerEventChangeModel
        {
            SchedulerEventModelId = request.EventId,
            ParticipantModelId = row.Item2,
            ChangeType = SchedulerEventChangeType.ParticipantJoin
        }, cancellationToken);

        await _context.SaveChangesAsync(cancellationToken);
        await transaction.CommitAsync(cancellationToken);
        return Ok();
    }

    [HttpPost]
    public async Task<ActionResult> SetArchivistMode(
        [FromBody] SchedulerEventPluginHubDto request, CancellationToken cancellationToken = default)
    {
        // UserName must be non-blank, but the status row is found by UserId and the name plays no
        // part in the lookup.
        if (request.EventId <= 0 || string.IsNullOrWhiteSpace(request.UserName) || request.UserId <= 0)
            return BadRequest();

        await using var transaction = await _context.Database.BeginTransactionAsync(cancellationToken);

        var eventExists = await _context.SchedulerEvent.AsNoTracking()
            .AnyAsync(e => e.Id == request.EventId && !e.Deleted, cancellationToken);
        if (!eventExists) return NotFound();

        var archivist = await _context.SchedulerEventParticipantStatus
            .FirstOrDefaultAsync(
                x => x.SchedulerEventModelId == request.EventId && x.ParticipantId == request.UserId,
                cancellationToken);
        // Returns NotFound when the participant has no status row in this event, whereas the
        // name-based endpoints below return Ok in that case.
        if (archivist is null) return NotFound();
        
        // A ParticipantBecameCollaborator change is staged before the flags are copied. The single
        // save below writes both.
        await _context.SchedulerEventChange.AddAsync(new SchedulerEventChangeModel
        {
            SchedulerEventModelId = request.EventId,
            ParticipantModelId = request.UserId,
            AtUtcMs = AppClock.ToUtcEpochMs(DateTime.UtcNow),
            ChangeType = SchedulerEventChangeType.ParticipantBecameCollaborator
        }, cancellationToken);

        // Only IsMuted and IsSoundOff are copied from the request. IsPluginHub and the dates stay
        // as they are.
        archivist.IsMuted = request.IsMuted;
        archivist.IsSoundOff = request.IsSoundOff;

        await _context.SaveChangesAsync(cancellationToken);
        await transaction.CommitAsync(cancellationToken);
        return Ok();
    }

    [HttpPost]
    public async Task<ActionResult> KickParticipant(
        [FromBody] SchedulerBindingChangeDto request,
        CancellationToken cancellationToken = default)
    {
        if (request.EventId <= 0 || string.IsNullOrWhiteSpace(request.UserName))
            return BadRequest();

        await using var transaction = await _context.Database.BeginTransactionAsync(cancellationToken);

        // The participant is looked up by exact username. An unknown name gives NotFound, while a
        // known user with no row in the event gives Ok.
        var username = request.UserName.Trim();
        var participant = await _context.Participant
            .AsNoTracking().FirstOrDefaultAsync(u => u.Username == username, cancellationToken);
        if (participant is null) return NotFound();

        var statusRow = await _context.SchedulerEventParticipantStatus.FirstOrDefaultAsync(
            x => x.SchedulerEventModelId == request.EventId && x.ParticipantId == participant.Id,
            cancellationToken);
        if (statusRow is null) return Ok();

        statusRow.LeaveDateAccepted = AppClock.ToUtcEpochMs(DateTime.UtcNow);

        // The status row is deleted outright, so a later JoinEvent by this user inserts a fresh
        // row and starts again as a new applicant.
        _context.SchedulerEventParticipantStatus.Remove(statusRow);
        await _context.SchedulerEventChange.AddAsync(new SchedulerEventChangeModel
        {
            SchedulerEventModelId = request.EventId,
            ParticipantModelId = participant.Id,
            AtUtcMs = AppClock.ToUtcEpochMs(DateTime.UtcNow),
            ChangeType = SchedulerEventChangeType.ParticipantKicked
        }, cancellationToken);

        await _context.SaveChangesAsync(cancellationToken);
        await transaction.CommitAsync(cancellationToken);
        return Ok();
    }
    
    [HttpPost]
    public async Task<ActionResult> MuteArchivist(
        [FromBody] SchedulerBindingChangeDto request,
        CancellationToken cancellationToken = default)
    {
        if (request.EventId <= 0 || string.IsNullOrWhiteSpace(request.UserName))
            return BadRequest();

        await using var transaction = await _context.Database.BeginTransactionAsync(cancellationToken);

        // Uses the same lookup pattern as KickParticipant: trimmed exact username, then the status
        // row for this event.
        var username = request.UserName.Trim();
        var participant = await _context.Participant
            .AsNoTracking().FirstOrDefaultAsync(u => u.Username == username, cancellationToken);
        if (participant is null) return NotFound();

        var statusRow = await _context.SchedulerEventParticipantStatus.FirstOrDefaultAsync(
            x => x.SchedulerEventModelId == request.EventId && x.ParticipantId == participant.Id,
            cancellationToken);
        if (statusRow is null) return Ok();

        // IsMuted takes the requested value, true or false, and the change is logged as
        // CollaboratorMuted in both cases.
        statusRow.IsMuted = request.IsMuted;
        await _context.SchedulerEventChange.AddAsync(new SchedulerEventChangeModel
        {
            SchedulerEventModelId = request.EventId,
            ParticipantModelId = participant.Id,
            AtUtcMs = AppClock.ToUtcEpochMs(DateTime.UtcNow),
            ChangeType = SchedulerEventChangeType.CollaboratorMuted
        }, cancellationToken);

        await _context.SaveChangesAsync(cancellationToken);
        await transaction.CommitAsync(cancellationToken);
        return Ok();
    }
    
    [HttpPost]
    public async Task<ActionResult> SoundOffArchivist(
        [FromBody] SchedulerBindingChangeDto request,
        CancellationToken cancellationToken = default)
    {
        if (request.EventId <= 0 || string.IsNullOrWhiteSpace(request.UserName))
            return BadRequest();

        await using var transaction = await _context.Database.BeginTransactionAsync(cancellationToken);

        var username = request.UserName.Trim();
        var participant = await _context.Participant
            .AsNoTracking().FirstOrDefaultAsync(u => u.Username == username, cancellationToken);
        if (participant is null) return NotFound();

        var statusRow = await _context.SchedulerEventParticipantStatus.FirstOrDefaultAsync(
            x => x.SchedulerEventModelId == request.EventId && x.ParticipantId == participant.Id,
            cancellationToken);
        if (statusRow is null) return Ok();

        // The change type follows the new value: AssistanceSoundOff when IsSoundOff is true, and
        // AssistanceRestored when it is false.
        statusRow.IsSoundOff = request.IsSoundOff;
        await _context.SchedulerEventChange.AddAsync(new SchedulerEventChangeModel
        {
            SchedulerEventModelId = request.EventId,
            ParticipantModelId = participant.Id,
            AtUtcMs = AppClock.ToUtcEpochMs(DateTime.UtcNow),
            ChangeType = request.IsSoundOff
                ? SchedulerEventChangeType.AssistanceSoundOff
                : SchedulerEventChangeType.AssistanceRestored
        }, cancellationToken);

        await _context.SaveChangesAsync(cancellationToken);
        await transaction.CommitAsync(cancellationToken);
        return Ok();
    }

    [HttpGet]
    public async Task<ActionResult<List<SchedulerEventBindingDto>>> GetMyStatus(
        [FromQuery] long eventId,
        CancellationToken cancellationToken = default)
    {
        // Event id 0 and negative ids are rejected.
        if (eventId <= 0) return BadRequest();

        await using var transaction = await _context.Database.BeginTransactionAsync(cancellationToken);

        var participantId = await masterDb.EnsureParticipantId(User.Identity.Name);
        // Only the caller's own rows for this event are fetched, keyed by participant id.
        // ToDictionaryAsync throws on a repeated key, so two status rows for one (event,
        // participant) pair would make this call fail.
        var rows = await _context.SchedulerEventParticipantStatus.AsNoTracking()
            .Where(x => x.SchedulerEventModelId == eventId && x.ParticipantId == participantId)
            .ToDictionaryAsync(p => p.ParticipantId, cancellationToken);

        // Joins the dictionary keys to participant names. With a single key the list holds at most
        // one entry, and IsActive means there is no accepted leave.
        var items = await _context.Participant.AsNoTracking()
            .Where(u => rows.Keys.Contains(u.Id))
            .OrderBy(u => u.Id)
            .Select(u => new SchedulerEventBindingDto
            {
                UserId = u.Id,
                UserName = u.Username!,
                IsActive = rows[u.Id].LeaveDateAccepted is null,
                IsPluginHub = rows[u.Id].IsPluginHub,
                IsMuted = rows[u.Id].IsMuted,
                IsSoundOff = rows[u.Id].IsSoundOff
            })
            .Take(10)
            .ToListAsync(cancellationToken);

        return Ok(items);
    }

    [HttpGet]
    public async Task<ActionResult<SchedulerEventBindingDto>> GetStatus(
        [FromQuery] long eventId, [FromQuery] long userId,
        CancellationToken cancellationToken = default)
    {
        if (eventId <= 0) return BadRequest();

        await using var transaction = await _context.Database.BeginTransactionAsync(cancellationToken);

        // Any userId can be queried here, unlike GetMyStatus. NotFound is returned when either the
        // status row or the participant is missing.
        var participant = await _context.SchedulerEventParticipantStatus.AsNoTracking()
            .FirstOrDefaultAsync(p => p.SchedulerEventModelId == eventId && p.ParticipantId == userId,
                cancellationToken: cancellationToken);
        if (participant is null) return NotFound();

        var user = await _context.Participant.AsNoTracking()
            .FirstOrDefaultAsync(u => u.Id == userId, cancellationToken);
        if (user is null) return NotFound();

        return Ok(new SchedulerEventBindingDto
        {
            UserId = user.Id,
            UserName = user.Username!,
            IsActive = participant.LeaveDateAccepted is null,
            IsPluginHub = participant.IsPluginHub,
            IsMuted = participant.IsMuted,
            IsSoundOff = participant.IsSoundOff
        });
    }

    // ---------------------------------------------------------------
    // PLANNING
    // ---------------------------------------------------------------

    [HttpGet]
    public async Task<ActionResult<SchedulerSchedulesDto>> GetEventSchedules(
        [FromQuery] long startId,
        [FromQuery] long eventId,
        [FromQuery] long? atUtcMsMin,
        [FromQuery] long? atUtcMsMax,
        CancellationToken cancellationToken = default)
    {
        if (eventId < 0) return BadRequest();

        const int hardMaxPageSize = 500;

        // startId selects which lists are returned, by parity: 0 gives both, a positive even
        // number only the calendar and a positive odd number only the schedules. Example: startId
        // 4 returns calendar items and an empty schedule list. In C# a negative odd value leaves a
        // remainder of -1, so startId -3 returns both lists empty.
        var includeCalendar = startId == 0 || startId % 2 == 0;
        var includeSchedules = startId == 0 || startId % 2 == 1;

        var calendar = new List<SchedulerEventCalendarDto>();
        var schedules = new List<SchedulerEventScheduleDto>();

        if (includeCalendar)
        {
            var calendarQuery = _context.SchedulerEventCalendar
                .AsNoTracking()
                .Where(x => x.SchedulerEventModelId == eventId);

            // Calendar items are filtered on TimeZoneOffsetMs, with the requested window widened
            // by TimeZoneHelper.MAX_TIME_ZONE_RANGE on each side. The schedules below use the
            // window exactly, on StartUtcMs.
            if (atUtcMsMin is not null)
                calendarQuery = calendarQuery.Where(x =>
                    x.TimeZoneOffsetMs >= atUtcMsMin.Value - TimeZoneHelper.MAX_TIME_ZONE_RANGE);
            if (atUtcMsMax is not null)
                calendarQuery = calendarQuery.Where(x =>
                    x.TimeZoneOffsetMs <= atUtcMsMax.Value + TimeZoneHelper.MAX_TIME_ZONE_RANGE);

            // Takes the 500 highest calendar ids. Name is not part of this projection.
            calendar = await calendarQuery
                .OrderByDescending(x => x.Id)
                .Take(hardMaxPageSize)
                .Select(x => new SchedulerEventCalendarDto
                {
                    Id = x.Id,
                    EventId = x.SchedulerEventModelId,
                    TimeZoneOffsetMs = x.TimeZoneOffsetMs,
                    ContentJson = x.ContentJson,
                    ContentPdf = x.ContentPdf,
                    ContentImage = x.ContentImage,
                    ContentImageThumbnail = x.ContentImageThumbnail,
                })
                .ToListAsync(cancellationToken);
        }

        if (includeSchedules)
        {
            var scheduleQuery = _context.SchedulerEventSchedule
                .AsNoTracking()
                .Where(x => x.SchedulerEventModelId == eventId);

            if (atUtcMsMin is not null)
                scheduleQuery = scheduleQuery.Where(x => x.StartUtcMs >= atUtcMsMin.Value);
            if (atUtcMsMax is not null)
                scheduleQuery = scheduleQuery.Where(x => x.StartUtcMs <= atUtcMsMax.Value);

            // Takes the 500 highest schedule ids within the window.
            schedules = await scheduleQuery
                .OrderByDescending(x => x.Id)
                .Take(hardMaxPageSize)
                .Select(x => new SchedulerEventScheduleDto
                {
                    Id = x.Id,
                    EventId = x.SchedulerEventModelId,
                    StartUtcMs = x.StartUtcMs,
                    DurationMinutes = x.DurationMinutes
                })
                .ToListAsync(cancellationToken);
        }

        return Ok(new SchedulerSchedulesDto
        {
            Calendar = calendar,
            Schedule = schedules
        });
    }

    [HttpGet]
    public async Task<ActionResult<SchedulerCollectionDto<SchedulerEventScheduleDto>>> GetEventSchedule(
        [FromQuery] long startId,
        [FromQuery] long eventId,
        [FromQuery] long? atUtcMsMin,
        [FromQuery] long? atUtcMsMax,
        CancellationToken cancellationToken = default)
    {
        if (eventId < 0) return BadRequest();

        const int hardMaxPageSize = 500;

        var scheduleQuery = _context.SchedulerEventSchedule
            .AsNoTracking()
            .Where(x => x.SchedulerEventModelId == eventId);

        if (atUtcMsMin is not null)
            scheduleQuery = scheduleQuery.Where(x => x.StartUtcMs >= atUtcMsMin.Value);
        if (atUtcMsMax is not null)
            scheduleQuery = scheduleQuery.Where(x => x.StartUtcMs <= atUtcMsMax.Value);
        // Here startId is compared with StartUtcMs rather than an id, so it acts as a further
        // lower time bound alongside atUtcMsMin.
        if (startId != 0)
            scheduleQuery = scheduleQuery.Where(x => x.StartUtcMs >= startId);

        // total counts every entry that passes the window and startId bounds, before the 500 cap.
        var totalSchedules = await scheduleQuery.LongCountAsync(cancellationToken);

        // Results are ordered by Id descending, not by start time.
        List<SchedulerEventScheduleDto> schedules =
        [
            ..(await scheduleQuery
                .OrderByDescending(x => x.Id)
                .Take(hardMaxPageSize)
                .Select(x => new SchedulerEventScheduleDto
                {
                    Id = x.Id,
                    EventId = x.SchedulerEventModelId,
                    StartUtcMs = x.StartUtcMs,
                    DurationMinutes = x.DurationMinutes
                })
                .ToListAsync(cancellationToken))
        ];

        return Ok(new SchedulerCollectionDto<SchedulerEventScheduleDto>(schedules, totalSchedules));
    }

    [HttpGet]
    public async Task<ActionResult<SchedulerCollectionDto<SchedulerEventCalendarDto>>> GetEventCalendar(
        [FromQuery] long startId,
        [FromQuery] long eventId,
        [FromQuery] bool withPdf,
        CancellationToken cancellationToken = default)
    {
        if (eventId < 0) return BadRequest();

        const int hardMaxPageSize = 500;
        
        var calendarQuery = _context.SchedulerEventCalendar
            .AsNoTracking()
            .Where(x => x.SchedulerEventModelId == eventId);
        // startId is a lower bound on TimeZoneOffsetMs, and 0 disables it.
        if (startId != 0) calendarQuery = calendarQuery.Where(x => x.TimeZoneOffsetMs >= startId);

        var totalCalendar = await calendarQuery.AsNoTracking().LongCountAsync(cancellationToken);
        // Sorted by TimeZoneOffsetMs ascending, up to 500 items. When withPdf is false the stored
        // ContentPdf is not sent, and the literal string pdf takes its place.
        List<SchedulerEventCalendarDto> calendar =
        [
            ..await calendarQuery
               .OrderBy(x => x.TimeZoneOffsetMs)
               .Take(hardMaxPageSize)
               .Select(x => new SchedulerEventCalendarDto
               {
                   Id = x.Id,
                   EventId = x.SchedulerEventModelId,
                   TimeZoneOffsetMs = x.TimeZoneOffsetMs,
                   ContentJson = x.ContentJson,
                   ContentPdf = withPdf ? x.ContentPdf : "pdf",
                   ContentImage = x.ContentImage,
                   ContentImageThumbnail = x.ContentImageThumbnail
               })
               .ToListAsync(cancellationToken),
        ];

        return Ok(new SchedulerCollectionDto<SchedulerEventCalendarDto>(calendar, totalCalendar));
    }

    [HttpGet]
    public async Task<ActionResult<SchedulerEventCalendarDto>> GetEventCalendarItem([FromQuery] long id,
        CancellationToken cancellationToken = default)
    {
        // Looked up by calendar item id alone.
        var row = await _context.SchedulerEventCalendar.AsNoTracking().FirstOrDefaultAsync(x => x.Id == id);
        if (row is null) return NotFound();
        return Ok(new SchedulerEventCalendarDto
        {
            Id = row.Id,
            EventId = row.SchedulerEventModelId,
            TimeZoneOffsetMs = row.TimeZoneOffsetMs,
            ContentJson = row.ContentJson,
            ContentPdf = row.ContentPdf,
            ContentImage = row.ContentImage,
            ContentImageThumbnail = row.ContentImageThumbnail
        });
    }

    [HttpPost]
    public async Task<ActionResult> DeleteEventCalendarItem([FromQuery] long id)
    {
        // The row is read untracked. Remove then attaches it in the deleted state, so
        // SaveChangesAsync deletes it by key. No transaction or change row is involved.
        var row = await _context.SchedulerEventCalendar.AsNoTracking().FirstOrDefaultAsync(x => x.Id == id);
        if (row is null) return NotFound();
        _context.SchedulerEventCalendar.Remove(row);
        await _context.SaveChangesAsync();
        return Ok();
    }

    [HttpPost]
    public async Task<ActionResult<SchedulerEventCalendarDto>> SaveEventCalendarItem(
        [FromBody] SchedulerEventCalendarModel request,
        CancellationToken cancellationToken = default)
    {
        // The event id must be positive and must belong to a non-deleted event.
        if (request.SchedulerEventModelId <= 0) return BadRequest();

        var eventExists = await _context.SchedulerEvent.AsNoTracking()
            .AnyAsync(e => e.Id == request.SchedulerEventModelId && !e.Deleted, cancellationToken);
        if (!eventExists) return NotFound();

        SchedulerEventCalendarModel? row;
        // request.Id chooses the action: 0 inserts a new item, a positive id updates an existing
        // one, and a negative id is rejected.
        switch (request.Id)
        {
            case < 0: return BadRequest();
            case 0:
                row = new SchedulerEventCalendarModel
                {
                    SchedulerEventModelId = request.SchedulerEventModelId
                };
                _context.SchedulerEventCalendar.Add(row);
                break;
            default:
            {
                row = await _context.SchedulerEventCalendar.FirstOrDefaultAsync(c => c.Id == request.Id,
                    cancellationToken);
                if (row is null) return NotFound();
                break;
            }
        }

        // One field copy serves both cases. SchedulerEventModelId is taken from the request only
        // when inserting, so an update keeps the item's existing event link.
        row.TimeZoneOffsetMs = request.TimeZoneOffsetMs;
        row.Name = request.Name;
        row.ContentJson = request.ContentJson;
        row.ContentPdf = request.ContentPdf;
        row.ContentImage = request.ContentImage;
        row.ContentImageThumbnail = request.ContentImageThumbnail;

        // This save and the change save below run without an explicit transaction. If the second
        // save fails, the calendar edit remains written without its change row.
        await _context.SaveChangesAsync(cancellationToken);

        // Created versus Updated is decided from request.Id, which is still 0 for an insert even
        // though row.Id has now been assigned.
        await _context.SchedulerEventChange.AddAsync(new SchedulerEventChangeModel
        {
            SchedulerEventModelId = row.SchedulerEventModelId,
            ParticipantModelId = await masterDb.EnsureParticipantId(User.Identity.Name),
            AtUtcMs = AppClock.ToUtcEpochMs(DateTime.UtcNow),
            ChangeType = request.Id == 0
                ? SchedulerEventChangeType.CalendarCreated
                : SchedulerEventChangeType.CalendarUpdated
        }, cancellationToken);
        await _context.SaveChangesAsync(cancellationToken);

        return Ok(new SchedulerEventCalendarDto
        {
            Id = row.Id,
            EventId = row.SchedulerEventModelId,
            TimeZoneOffsetMs = row.TimeZoneOffsetMs,
            ContentJson = row.ContentJson,
            ContentPdf = row.ContentPdf,
            ContentImage = row.ContentImage,
            ContentImageThumbnail = row.ContentImageThumbnail
        });
    }

    [HttpGet]
    public async Task<ActionResult<SchedulerCollectionDto<SchedulerEventScheduleDto>>> GetEventScheduleItems(
        [FromQuery] long startId,
        [FromQuery] long eventId,
        CancellationToken cancellationToken = default)
    {
        if (eventId < 0) return BadRequest();

        const int hardMaxPageSize = 500;
        // Ordered by start time ascending. The startId filter added after the OrderBy still
        // composes into the same query.
        IQueryable<SchedulerEventScheduleModel> query = _context.SchedulerEventSchedule.AsNoTracking().Where(x => x.SchedulerEventModelId == eventId).OrderBy(s => s.StartUtcMs);
        // startId is a lower bound on StartUtcMs, and 0 disables it. Example: passing the last
        // StartUtcMs received returns entries starting at or after it, so that entry appears again
        // at the top of the next page.
        if (startId != 0) query = query.Where(x => x.StartUtcMs >= startId);
        
        var totalSchedules = await query.AsNoTracking().LongCountAsync(cancellationToken);
        var schedule = await query
            .Take(hardMaxPageSize)
            .Select(x => new SchedulerEventScheduleDto
            {
                Id = x.Id,
                EventId = x.SchedulerEventModelId,
                StartUtcMs = x.StartUtcMs,
                DurationMinutes = x.DurationMinutes
            }).ToListAsync(cancellationToken);

        return Ok(new SchedulerCollectionDto<SchedulerEventScheduleDto>(schedule, totalSchedules));
    }

    [HttpGet]
    public async Task<ActionResult<SchedulerEventScheduleDto>> GetEventScheduleItem([FromQuery] long id)
    {
        var row = await _context.SchedulerEventSchedule.AsNoTracking().FirstOrDefaultAsync(x => x.Id == id);
        if (row is null) return NotFound();
        return Ok(new SchedulerEventScheduleDto
        {
            Id = row.Id,
            EventId = row.SchedulerEventModelId,
            StartUtcMs = row.StartUtcMs,
            DurationMinutes = row.DurationMinutes
        });
    }

    [HttpPost]
    public async Task<ActionResult> DeleteEventScheduleItem([FromQuery] long id)
    {
        // As with calendar items, Remove attaches the untracked row and SaveChangesAsync deletes
        // it by key.
        var row = await _context.SchedulerEventSchedule.AsNoTracking().FirstOrDefaultAsync(x => x.Id == id);
        if (row is null) return NotFound();
        _context.SchedulerEventSchedule.Remove(row);
        await _context.SaveChangesAsync();
        return Ok();
    }

    [HttpPost]
    public async Task<ActionResult<SchedulerEventScheduleDto>> SaveEventScheduleItem([FromBody] SchedulerEventScheduleModel request,
        CancellationToken cancellationToken = default)
    {
        // Only negative event ids are rejected here. Id 0 passes and then depends on the existence
        // check.
        if (request.SchedulerEventModelId < 0) return BadRequest();

        var eventExists = await _context.SchedulerEvent.AsNoTracking()
            .AnyAsync(e => e.Id == request.SchedulerEventModelId && !e.Deleted, cancellationToken);
        if (!eventExists) return NotFound();

        SchedulerEventScheduleModel? row;
        switch (request.Id)
        {
            case < 0: return BadRequest();
            case 0:
                row = new SchedulerEventScheduleModel
                {
                    SchedulerEventModelId = request.SchedulerEventModelId
                };
                _context.SchedulerEventSchedule.Add(row);
                break;
            default:
            {
                row = await _context.SchedulerEventSchedule.FirstOrDefaultAsync(c => c.Id == request.Id,
                    cancellationToken);
                if (row is null) return NotFound();
                break;
            }
        }

        // Only the start time and the duration are copied. An update keeps the existing row's
        // event link.
        row.StartUtcMs = request.StartUtcMs;
        row.DurationMinutes = request.DurationMinutes;

        // As in SaveEventCalendarItem, the entry and its change row are saved in two separate
        // steps.
        await _context.SaveChangesAsync(cancellationToken);

        await _context.SchedulerEventChange.AddAsync(new SchedulerEventChangeModel
        {
            SchedulerEventModelId = row.SchedulerEventModelId,
            ParticipantModelId = await masterDb.EnsureParticipantId(User.Identity.Name),
            AtUtcMs = AppClock.ToUtcEpochMs(DateTime.UtcNow),
            ChangeType = request.Id == 0
                ? SchedulerEventChangeType.ScheduleCreated
                : SchedulerEventChangeType.ScheduleUpdated
        }, cancellationToken);
        await _context.SaveChangesAsync(cancellationToken);

        return Ok(new SchedulerEventScheduleDto
        {
            Id = row.Id,
            EventId = row.SchedulerEventModelId,
            StartUtcMs = row.StartUtcMs,
            DurationMinutes = row.DurationMinutes
        });
    }

    // ---------------------------------------------------------------
    // FIREWALL
    // ---------------------------------------------------------------

    [HttpGet]
    public async Task<ActionResult<SchedulerFirewallDto>> GetFirewall([FromQuery] long eventId,
        CancellationToken cancellationToken = default)
    {
        if (eventId <= 0) return BadRequest();

        await using var transaction = await _context.Database.BeginTransactionAsync(cancellationToken);

        // The firewall row is keyed by the event id. A missing row gives NotFound here, whereas
        // GetEventDetail falls back to default flags.
        var row = await _context.SchedulerFirewall.AsNoTracking()
            .FirstOrDefaultAsync(x => x.Id == eventId, cancellationToken);
        if (row is null) return NotFound();

        return Ok(new SchedulerFirewallDto
        {
            EventId = row.Id,
            CanParticipantsPost = row.CanParticipantsPost,
            CanCollaboratorsTakeLead = row.CanCollaboratorsTakeLead,
            CanCollaboratorsChangeProposals = row.CanCollaboratorsChangeProposals
        });
    }

    [HttpPost]
    public async Task<ActionResult> SetQueueModel(
        [FromBody] SchedulerModeDto request,
        CancellationToken cancellationToken = default)
    {
        if (request.EventId <= 0) return BadRequest();

        await using var transaction = await _context.Database.BeginTransactionAsync(cancellationToken);

        // Rows are only updated, never created, so an event without a firewall row gets NotFound.
        var row = await _context.SchedulerFirewall
            .FirstOrDefaultAsync(x => x.Id == request.EventId, cancellationToken);
        if (row is null) return NotFound();

        // All three flags are overwritten from the request, so a client must send every flag, not
        // just the one it wants to change.
        row.CanParticipantsPost = request.CanParticipantsPost;
        row.CanCollaboratorsChangeProposals = request.CanCollaboratorsChangeProposals;
        row.CanCollaboratorsTakeLead = request.CanCollaboratorsTakeLead;

        await _context.SaveChangesAsync(cancellationToken);
        await transaction.CommitAsync(cancellationToken);
        return Ok();
    }
    
    [HttpPost]
    public async Task<ActionResult> SetLegacyQueueModel(
        [FromBody] SchedulerModeDto request,
        CancellationToken cancellationToken = default)
    {
        if (request.EventId <= 0) return BadRequest();

        await using var transaction = await _context.Database.BeginTransactionAsync(cancellationToken);

        var row = await _context.SchedulerFirewall
            .FirstOrDefaultAsync(x => x.Id == request.EventId, cancellationToken);
        if (row is null) return NotFound();

        bool post = false;
        bool active = false;
        bool change = false;
        // Translates a single role number into the three flags. 0 and any unlisted value leave all
        // three false, 1 sets take-lead and change-proposals, and 2 sets only posting.
        // GetEventDetail maps the flags back with the reverse rule.
        switch (request.UserRole)
        {
            case 0: break;
            case 1:
                active = true;
                change = true;
                break;
            case 2:
                post = true;
                break;
        }

        row.CanParticipantsPost = post;
        row.CanCollaboratorsTakeLead = active;
        row.CanCollaboratorsChangeProposals = change;
        
        await _context.SaveChangesAsync(cancellationToken);
        await transaction.CommitAsync(cancellationToken);
        return Ok();
    }

    // ---------------------------------------------------------------
    // PRIVATE
    // ---------------------------------------------------------------

    async Task<SchedulerEventSummaryDto?> GetEventSummary(long eventId, CancellationToken cancellationToken)
    {
        // No Deleted filter is applied here. GetEventDetail checks that before calling.
        var evt = await _context.SchedulerEvent
            .AsNoTracking()
            .Where(e => e.Id == eventId)
            .FirstOrDefaultAsync(cancellationToken);
        if (evt is null) return null;

        // Current members, at most 15. Only participant ids are included; no usernames are joined
        // here.
        var participants = await _context.SchedulerEventParticipantStatus.AsNoTracking()
            .Where(s => s.SchedulerEventModelId == eventId
                        && s.DateAccepted != null
                        && s.LeaveDateAccepted == null)
            .Select(s => new SchedulerEventParticipantStatusDto
            {
                UserId = s.ParticipantId,
                DateApplied = s.DateApplied,
                DateAccepted = s.DateAccepted,
                LeaveDateApplied = s.LeaveDateApplied,
                LeaveDateAccepted = s.LeaveDateAccepted,
                EditHistoryJson = s.EditHistoryJson
            })
            .Take(15)
            .ToListAsync(cancellationToken);

        // Open applications under the same conditions as in GetEventDetail, but selected in the
        // database and limited to 15.
        var applications = await _context.SchedulerEventParticipantStatus.AsNoTracking()
            .Where(s => s.SchedulerEventModelId == eventId
                        && s.DateApplied != null
                        && s.DateAccepted == null
                        && s.LeaveDateAccepted == null)
            .Select(s => new SchedulerEventParticipantStatusDto
            {
                UserId = s.ParticipantId,
                DateApplied = s.DateApplied,
                DateAccepted = s.DateAccepted,
                LeaveDateApplied = s.LeaveDateApplied,
                LeaveDateAccepted = s.LeaveDateAccepted,
                EditHistoryJson = s.EditHistoryJson
            })
            .Take(15)
            .ToListAsync(cancellationToken);

        // Votes are summed over every proposal of the event. The nullable cast together with ?? 0
        // gives 0 when the event has no proposals.
        var approvals = await _context.SchedulerEventProposal.AsNoTracking()
            .Where(p => p.SchedulerEventModelId == eventId)
            .SumAsync(p => (int?)p.VotesApprove, cancellationToken) ?? 0;
        var objections = await _context.SchedulerEventProposal.AsNoTracking()
            .Where(p => p.SchedulerEventModelId == eventId)
            .SumAsync(p => (int?)p.VotesObject, cancellationToken) ?? 0;

        // Uses the same 24-entry schedule window and 140-item calendar window as GetEventDetail,
        // so the two views list the same entries.
        var schedule = await _context.SchedulerEventSchedule.AsNoTracking()
            .Where(s => s.SchedulerEventModelId == eventId)
            .OrderByDescending(s => s.StartUtcMs)
            .Take(24)
            .Select(x => new SchedulerEventScheduleDto
            {
                Id = x.Id,
                EventId = x.SchedulerEventModelId,
                StartUtcMs = x.StartUtcMs,
                DurationMinutes = x.DurationMinutes
            })
            .ToListAsync(cancellationToken);

        var calendar = await _context.SchedulerEventCalendar.AsNoTracking()
            .Where(c => c.SchedulerEventModelId == eventId)
            .OrderByDescending(c => c.TimeZoneOffsetMs)
            .Take(140)
            .Select(x => new SchedulerEventCalendarDto
            {
                Id = x.Id,
                EventId = x.SchedulerEventModelId,
                TimeZoneOffsetMs = x.TimeZoneOffsetMs,
                ContentJson = x.ContentJson,
                ContentPdf = x.ContentPdf,
                ContentImage = x.ContentImage,
                ContentImageThumbnail = x.ContentImageThumbnail,
            })
            .ToListAsync(cancellationToken);

        // The full member count is computed separately because the member list above stops at 15.
        var participantsCount = await _context.SchedulerEventParticipantStatus.AsNoTracking()
            .Where(s => s.SchedulerEventModelId == eventId && s.DateAccepted != null && s.LeaveDateAccepted == null)
            .LongCountAsync(cancellationToken);

        // Only active collaborator bindings, returned as usernames, at most 10.
        var collaborators = await _context.SchedulerEventCollaborator.AsNoTracking()
            .Where(c => c.SchedulerEventModelId == eventId && c.IsActive)
            .Join(_context.Participant, b => b.ParticipantId, u => u.Id,
                (b, u) => u.Username)
            .Take(10).ToListAsync();

        return new SchedulerEventSummaryDto
        {
            Id = evt.Id,
            Name = evt.Name,
            IsActive = evt.IsActive,
            ParticipantsCount = participantsCount,
            Participants = participants,
            Applications = applications,
            Calendar = calendar,
            Schedule = schedule,
            Approvals = approvals,
            Objections = objections,
            Collaborators = collaborators!,
        };
    }
}
