/*
 * Relays speech-to-text management for one core to a web client: HTTP actions become calls on the
 * core's gRPC client, and the replies are turned into DTOs or HTTP error results. Most actions go
 * through WithCore, which runs Connected and then maps any RpcException through RpcProblem.
 * Connected checks three things in turn: the instance row exists, the core's client is alive, and
 * the core advertises the RPC. Model downloads are handed to the transfer tracker as start and
 * cancel delegates, so they outlive the request. The two transcript streams write server-sent
 * events straight to the response, with keep-alive comments while the core is quiet.
 */
using System.ComponentModel.DataAnnotations;
using System.Security.Cryptography;
using Grpc.Core;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using ValbeLia.Compatibility;
using ValbeLia.Protos;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Filters;

namespace ValbeLia.WebServer.Controllers;

/// <summary>Speech-to-text on a core: which transcribers are running, what model they use and live transcripts.</summary>
[ApiController]
[Route("api/[controller]/[Action]")]
[RequiresOperableCore]
public class SpeechToTextController(
    AppDbContext context,
    AtherInstanceManager atherInstanceManager,
    CoreCapabilityRegistry coreCapabilities,
    SpeechModelTransferTracker transfers,
    IOptions<JsonOptions> jsonOptions,
    ILogger<SpeechToTextController> logger) : ControllerBase
{
    /// <summary>
    /// How long a transcript stream may stay idle before a keep-alive comment line is written, so
    /// the connection keeps seeing traffic.
    /// </summary>
    private static readonly TimeSpan KeepAlive = TimeSpan.FromSeconds(15);
    /// <summary>
    /// Service prefix that Connected joins with the rpc argument to form the full method path it
    /// checks against the core's capabilities.
    /// </summary>
    private const string Rpc = "audio_worker.SpeechToTextService/";
    /// <summary>
    /// Upload limit of 8 × 1024³ = 8,589,934,592 bytes. The 8L makes the product a long, because
    /// that value does not fit in an int.
    /// </summary>
    private const long MaxUploadBytes = 8L * 1024 * 1024 * 1024;

    /// <summary>Live snapshot of a core's transcribers — who they listen to and which model they use.</summary>
    [Authorize(Policy = "Transcribers_Read")]
    [HttpGet("{id:long}")]
    public Task<ActionResult<List<TranscriberStatusDto>>> GetTranscriberStatus(long id, CancellationToken cancellationToken) =>
        WithCore(id, "GetTranscribers", async client =>
        {
            // The core's RPC is named GetTranscribers, which is why the rpc string here is that
            // name and not nameof of this action.
            var status = await client.SpeechToText.GetTranscribers(cancellationToken);
            // Sorting by session id gives a stable order, whatever order the core reports them in.
            return status.Status.Select(TranscriberStatusDto.From)
                .OrderBy(s => s.SessionId)
                .ToList();
        });

    /// <summary>Starts transcribers for radio sessions; per-session status, in the order they were asked for.</summary>
    [Authorize(Policy = "Transcribers_Write")]
    [HttpPost("{id:long}")]
    public Task<ActionResult<List<TranscriberActionResultDto>>> StartTranscribers(
        long id, [FromBody] TranscriberSessionIdsDto dto, CancellationToken cancellationToken) =>
        WithCore(id, nameof(StartTranscribers), async client =>
        {
            // The reply's statuses are positional: status i belongs to dto.SessionIds[i], and
            // Results relies on that.
            var reply = await client.SpeechToText.StartTranscribers(dto.SessionIds, cancellationToken);
            logger.LogInformation("Transcribers {Sessions} on instance {InstanceId} started by {User}",
                dto.SessionIds, id, User.Identity?.Name);
            // Results pairs each requested id with the status at the same index, so the response
            // keeps the request's order.
            return Results(dto.SessionIds, reply.Status);
        });

    /// <summary>Stops transcribers; per-session status, in the order they were asked for.</summary>
    [Authorize(Policy = "Transcribers_Write")]
    [HttpPost("{id:long}")]
    public Task<ActionResult<List<TranscriberActionResultDto>>> StopTranscribers(
        long id, [FromBody] TranscriberSessionIdsDto dto, CancellationToken cancellationToken) =>
        WithCore(id, nameof(StopTranscribers), async client =>
        {
            var reply = await client.SpeechToText.StopTranscribers(dto.SessionIds, cancellationToken);
            logger.LogInformation("Transcribers {Sessions} on instance {InstanceId} stopped by {User}",
                dto.SessionIds, id, User.Identity?.Name);
            return Results(dto.SessionIds, reply.Status);
        });

    /// <summary>The core's model catalog, with which models are already installed.</summary>
    [Authorize(Policy = "Transcribers_Read")]
    [HttpGet("{id:long}")]
    public Task<ActionResult<List<SpeechModelCatalogEntryDto>>> GetModelCatalog(long id, CancellationToken cancellationToken) =>
        WithCore(id, nameof(GetModelCatalog), async client =>
        {
            // Two separate calls: the catalog lists what can be downloaded, and GetSpeechModels
            // lists what is on the core. Either failing goes to WithCore's error mapping.
            var catalog = await client.SpeechToText.GetModelCatalog(cancellationToken);
            // Any model that isn't Ready (for example still downloading or failed) is left out of
            // the installed set below.
            var models = await client.SpeechToText.GetSpeechModels(cancellationToken);
            // Ready = on the disk, whether the catalog downloaded or it was added by hand.
            var installed = models.Models.Where(m => m.State == SpeechModelState.Ready)
                .Select(m => m.ModelId)
                .ToHashSet(StringComparer.Ordinal);
            // Installed is an ordinal, case-sensitive lookup, so a catalog id counts as installed
            // only if a Ready model has exactly the same id.
            return catalog.Entries.Select(e => new SpeechModelCatalogEntryDto
            {
                ModelId = e.ModelId,
                DisplayName = e.DisplayName,
                Engine = e.Engine,
                Kind = e.Kind,
                Languages = e.Languages.ToList(),
                Streaming = e.Streaming,
                SupportsTranslation = e.SupportsTranslation,
                DownloadSizeBytes = e.DownloadSizeBytes,
                MemoryBytes = e.MemoryBytes,
                RelativeSpeed = e.RelativeSpeed,
                Description = e.Description,
                License = e.License,
                Installed = installed.Contains(e.ModelId)
            }).ToList();
        });

    /// <summary>Every model a core has downloaded, how big it is and what it's in use for.</summary>
    [Authorize(Policy = "Transcribers_Read")]
    [HttpGet("{id:long}")]
    public Task<ActionResult<SpeechModelsDto>> GetSpeechModels(long id, CancellationToken cancellationToken) =>
        WithCore(id, nameof(GetSpeechModels), async client =>
        {
            // A failure here propagates to WithCore. Only the names lookup below is allowed to
            // fail quietly.
            var models = await client.SpeechToText.GetSpeechModels(cancellationToken);
            // Names are best-effort: a core may drop between the two calls.
            var names = new Dictionary<uint, string>();
            // If GetTranscribers throws, names stays empty and ToDto leaves each UsedBy name null
            // instead of failing the whole request.
            try
            {
                var transcribers = await client.SpeechToText.GetTranscribers(cancellationToken);
                // If a session id appears twice, the later transcriber's name overwrites the
                // earlier one.
                foreach (var transcriber in transcribers.Transcribers)
                    names[transcriber.SessionId] = transcriber.Name;
            }
            catch (RpcException ex)
            {
                // Logged at Debug only, because the response is still useful without names.
                logger.LogDebug(ex, "Couldn't read transcriber names from instance {InstanceId}", id);
            }

            // Every model is mapped with the same names map, so a session using several models
            // shows the same name under each.
            return new SpeechModelsDto
            {
                FreeDiskBytes = models.FreeDiskBytes,
                Models = models.Models.Select(m => ToDto(m, names)).ToList()
            };
        });

    /// <summary>Model transfers Admin is running towards a core — downloading or copying another core's model.</summary>
    [Authorize(Policy = "Transcribers_Read")]
    [HttpGet("{id:long}")]
    public ActionResult<List<SpeechModelTransferDto>> GetSpeechModelTransfers(long id) =>
        transfers.List(id).Select(SpeechModelTransferDto.From).ToList();

    /// <summary>
    /// Pulls a model onto a core — from BelbeRa's catalog, from a custom download, or from another
    /// core in the same mesh. The download runs in the background; follow it through <see cref="GetSpeechModelTransfers"/>.
    /// </summary>
    [Authorize(Policy = "Transcribers_Write")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<SpeechModelTransferDto>> DownloadSpeechModel(
        long id, [FromBody] DownloadSpeechModelDto dto)
    {
        // The connection is checked before the body is validated, so a disconnected core answers
        // 503 even for a malformed request.
        var connected = await Connected(id, nameof(DownloadSpeechModel));
        if (connected.Result is not null) return connected.Result;
        var speech = connected.Client!.SpeechToText;

        var request = new DownloadSpeechModelRequest { Overwrite = dto.Overwrite };
        // Counts how many sources were given; a whitespace-only catalog id counts as none. For
        // example, a catalog id plus a custom download gives 2, and so does a custom download plus
        // a donor core. Either way the request is rejected below.
        var sources = (string.IsNullOrWhiteSpace(dto.CatalogModelId) ? 0 : 1)
            + (dto.Custom is null ? 0 : 1)
            + (dto.FromInstanceId is null ? 0 : 1);
        if (sources != 1) return BadRequest("Choose one source: a catalog model, a custom download, or another core.");

        string modelId, source;
        // The branches test the same three fields in the same order as the count, and since
        // exactly one is set, exactly one branch runs.
        if (!string.IsNullOrWhiteSpace(dto.CatalogModelId))
        {
            if (!TranscriberMapping.ValidModelId(dto.CatalogModelId)) return BadRequest("That isn't a valid model id.");
            request.CatalogModelId = dto.CatalogModelId;
            modelId = dto.CatalogModelId;
            source = "catalog";
        }
        else if (dto.Custom is not null)
        {
            // URLs are required here because the core itself fetches every file.
            var custom = CustomProblem(dto.Custom, requireUrls: true);
            if (custom is not null) return BadRequest(custom);
            request.Custom = ToProto(dto.Custom);
            modelId = dto.Custom.ModelId;
            source = "url";
        }
        else
        {
            if (!TranscriberMapping.ValidModelId(dto.FromModelId)) return BadRequest("Choose the model to copy.");
            // Copying a core's model onto itself is refused before any database lookup.
            if (dto.FromInstanceId == id) return BadRequest("Choose another core to copy from.");

            // Both ends must be in the same mesh: the files travel over it.
            var instances = await context.AtherInstance
                .Where(i => i.Id == id || i.Id == dto.FromInstanceId)
                .Select(i => new { i.Id, i.Name, i.MeshCoreId })
                .ToListAsync();
            var donor = instances.FirstOrDefault(i => i.Id == dto.FromInstanceId);
            var receiver = instances.FirstOrDefault(i => i.Id == id);
            // A missing donor gives 404. The receiver already passed Connected's existence check.
            if (donor is null) return NotFound("The core to copy from doesn't exist.");
            // The "is not > 0" pattern rejects both a null and a non-positive mesh core id on
            // either side, answering 409.
            if (donor.MeshCoreId is not > 0 || receiver?.MeshCoreId is not > 0)
                return Conflict("Both cores must be in the same mesh to copy a model between them.");

            // The donor is named to the core by its mesh core id, not by this application's
            // instance id.
            request.Mesh = new MeshModelSource { CoreId = donor.MeshCoreId!.Value, ModelId = dto.FromModelId! };
            modelId = dto.FromModelId!;
            // The source label goes both into the log line and into the transfer record the
            // tracker keeps.
            source = "core:" + donor.Name;
        }

        // The tracker receives two delegates. One starts the download with a token the tracker
        // controls, so it outlives this request. The other asks the core to cancel by transfer id.
        // When Start returns null, refusal holds the reason, which becomes the 409 body.
        var started = transfers.Start(id, modelId, source, User.Identity?.Name,
            cancellationToken => speech.DownloadSpeechModel(request, cancellationToken),
            async transferId => await speech.CancelSpeechModelTransfer(transferId, default),
            out var refusal);
        if (started is null) return Conflict(refusal);
        logger.LogInformation("Speech model {ModelId} transfer to instance {InstanceId} from {Source} started by {User}",
            modelId, id, source, User.Identity?.Name);
        return SpeechModelTransferDto.From(started);
    }

    /// <summary>Stops a model transfer Admin is running.</summary>
    [Authorize(Policy = "Transcribers_Write")]
    [HttpPost("{id:long}/{transferId}")]
    public async Task<IActionResult> CancelSpeechModelTransfer(long id, string transferId)
    {
        // Only the tracker is consulted, with no connection check. A transfer the tracker does not
        // know for this instance gives 404.
        var cancelled = await transfers.Cancel(id, transferId);
        return cancelled ? NoContent() : NotFound();
    }

    /// <summary>Installs a model from files uploaded through the browser.</summary>
    [Authorize(Policy = "Transcribers_Write")]
    [HttpPost("{id:long}")]
    [RequestSizeLimit(MaxUploadBytes)]
    [RequestFormLimits(MultipartBodyLengthLimit = MaxUploadBytes)]
    public async Task<ActionResult<SpeechModelUploadResultDto>> UploadSpeechModel(
        long id,
        [FromForm] string modelId,
        [FromForm] string? displayName,
        [FromForm] SpeechEngine engine,
        [FromForm] SpeechModelKind kind,
        [FromForm] string? languages,
        [FromForm] bool streaming,
        [FromForm] bool supportsTranslation,
        [FromForm] bool overwrite,
        [FromForm] List<IFormFile> files,
        CancellationToken cancellationToken)
    {
        // Rejected before any hashing, so an empty form costs nothing.
        if (files is null || files.Count == 0) return BadRequest("Choose the model's files.");

        // Form fields are gathered into the same DTO a custom download uses, so CustomProblem
        // applies the same rules. A blank display name falls back to the trimmed model id.
        var custom = new CustomSpeechModelDto
        {
            ModelId = modelId?.Trim() ?? "",
            DisplayName = string.IsNullOrWhiteSpace(displayName) ? modelId?.Trim() ?? "" : displayName.Trim(),
            Engine = engine,
            Kind = kind,
            Languages = (languages ?? "").Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries).ToList(),
            Streaming = streaming,
            SupportsTranslation = supportsTranslation
        };
        // Every file is read in full once to compute its hash, before anything is sent to the
        // core.
        foreach (var file in files)
        {
            await using var stream = file.OpenReadStream();
            // Path.GetFileName keeps only the last segment of the client-supplied name before
            // CustomProblem checks it.
            custom.Files.Add(new SpeechModelFileDto
            {
                Name = Path.GetFileName(file.FileName),
                SizeBytes = file.Length,
                Sha256 = Convert.ToHexString(await SHA256.HashDataAsync(stream, cancellationToken)).ToLowerInvariant()
            });
        }

        // URLs aren't required because the bytes come in the request body. Validation runs before
        // Connected, so bad input never reaches the core.
        var problem = CustomProblem(custom, requireUrls: false);
        if (problem is not null) return BadRequest(problem);

        var connected = await Connected(id, nameof(UploadSpeechModel));
        if (connected.Result is not null) return connected.Result;

        try
        {
            // The method group f.OpenReadStream is passed, not an open stream, so each file is
            // opened again when it is actually sent, separately from the stream used for hashing.
            var uploadFiles = files
                .Select(f => new SpeechModelUploadFile(Path.GetFileName(f.FileName), f.OpenReadStream))
                .ToList();
            // Overwrite travels beside the model description, not inside it.
            var reply = await connected.Client!.SpeechToText.UploadSpeechModel(ToProto(custom), uploadFiles, overwrite, cancellationToken);
            logger.LogInformation("Speech model {ModelId} uploaded to instance {InstanceId} by {User}: {Status} {Error}",
                custom.ModelId, id, User.Identity?.Name, reply.Status, reply.Error);
            // The core's status is returned as is, even a failure, with an empty error string
            // turned into null. UsedBy names stay null because an empty names map is passed.
            return new SpeechModelUploadResultDto
            {
                Status = reply.Status,
                Error = string.IsNullOrEmpty(reply.Error) ? null : reply.Error,
                Model = reply.Model is null ? null : ToDto(reply.Model, new Dictionary<uint, string>())
            };
        }
        catch (RpcException ex)
        {
            return RpcProblem(ex, nameof(UploadSpeechModel), id);
        }
    }

    /// <summary>Deletes an installed model from the core's disk.</summary>
    [Authorize(Policy = "Transcribers_Write")]
    [HttpDelete("{id:long}/{modelId}")]
    public Task<ActionResult<SpeechModelActionResultDto>> DeleteSpeechModel(long id, string modelId, CancellationToken cancellationToken) =>
        WithCore(id, nameof(DeleteSpeechModel), async client =>
        {
            // A single-element batch. If the core returns no status for it, the model counts as
            // deleted, the same convention Results uses.
            var reply = await client.SpeechToText.DeleteSpeechModels([modelId], cancellationToken);
            logger.LogInformation("Speech model {ModelId} deleted from instance {InstanceId} by {User}",
                modelId, id, User.Identity?.Name);
            return new SpeechModelActionResultDto
            {
                ModelId = modelId,
                Status = reply.Status.Count > 0 ? reply.Status[0] : AudioActionStatus.Success
            };
        });

    /// <summary>Defaults for the core's speech-to-text and what it can run.</summary>
    [Authorize(Policy = "Transcribers_Read")]
    [HttpGet("{id:long}")]
    public Task<ActionResult<SpeechToTextSettingsDto>> GetSettings(long id, CancellationToken cancellationToken) =>
        WithCore(id, "GetSpeechToTextSettings", async client =>
        {
            var settings = await client.SpeechToText.GetSettings(cancellationToken);
            // GpuAvailable and EnginesAvailable are only reported by the core. SetSettings does
            // not send them back.
            return new SpeechToTextSettingsDto
            {
                MaxRunningTranscribers = settings.MaxRunningTranscribers,
                MaxThreads = settings.MaxThreads,
                MaxQueueMs = settings.MaxQueueMs,
                UseGpu = settings.UseGpu,
                GpuAvailable = settings.GpuAvailable,
                EnginesAvailable = settings.EnginesAvailable.ToList()
            };
        });

    /// <summary>Changes the default limits.</summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPut("{id:long}")]
    public async Task<ActionResult<CoreActionResultDto>> SetSettings(
        long id, [FromBody] SpeechToTextSettingsDto dto, CancellationToken cancellationToken)
    {
        // The ranges are checked before contacting the core. The "is < 0 or > 64" pattern rejects
        // values on both sides, for example -1 or 65.
        if (dto.MaxRunningTranscribers is < 0 or > 64)
            return BadRequest("Running transcribers go from 0 (no limit) to 64.");
        if (dto.MaxThreads is < 0 or > 256)
            return BadRequest("Threads go from 0 (automatic) to 256.");
        // 600,000 ms is the 10 minutes the message mentions.
        if (dto.MaxQueueMs is < 0 or > 600_000)
            return BadRequest("The queue goes up to 10 minutes.");

        // Changing limits needs the instance write policy, not the transcriber one used elsewhere
        // in this controller.
        return await WithCore(id, "SetSpeechToTextSettings", async client =>
        {
            var reply = await client.SpeechToText.SetSettings(new SpeechToTextSettings
            {
                MaxRunningTranscribers = dto.MaxRunningTranscribers,
                MaxThreads = dto.MaxThreads,
                MaxQueueMs = dto.MaxQueueMs,
                UseGpu = dto.UseGpu
            }, cancellationToken);
            logger.LogInformation("Speech-to-text limits on instance {InstanceId} changed by {User}: {Status}",
                id, User.Identity?.Name, reply.Status);
            // Any audio status other than Success is reported as Fail.
            return new CoreActionResultDto
            {
                Status = reply.Status == AudioActionStatus.Success ? SystemActionStatus.Success : SystemActionStatus.Fail,
                Error = string.IsNullOrEmpty(reply.Error) ? null : reply.Error
            };
        });
    }

    /// <summary>Streams transcripts as server-sent events: "segment", "keyword" and "status" (one transcriber's state changed).</summary>
    [Authorize(Policy = "Transcribers_Write")]
    [HttpGet("{id:long}")]
    [Produces("text/event-stream")]
    public async Task StreamTranscripts(
        long id,
        [FromQuery] List<uint>? sessionIds,
        [FromQuery] bool includePartials,
        [FromQuery] bool keywordsOnly,
        [FromQuery] int backlogSeconds,
        CancellationToken cancellationToken)
    {
        // This action returns a bare Task, so a Connected failure can't be returned as an
        // ActionResult. The status code and body are written by hand instead.
        var (client, error) = await Connected(id, nameof(StreamTranscripts));
        if (error is not null)
        {
            // An ObjectResult with no status code falls back to 500.
            Response.StatusCode = error.StatusCode ?? StatusCodes.Status500InternalServerError;
            await Response.WriteAsJsonAsync(error.Value, cancellationToken);
            return;
        }

        // The backlog is clamped to 0..300 seconds, so 900 becomes 300 and -5 becomes 0.
        var request = new StreamTranscriptsRequest
        {
            IncludePartials = includePartials,
            KeywordsOnly = keywordsOnly,
            BacklogSeconds = Math.Clamp(backlogSeconds, 0, 300)
        };
        // Without a session filter, the request's SessionIds list is left empty.
        if (sessionIds is not null) request.SessionIds.AddRange(sessionIds);

        Response.ContentType = "text/event-stream";
        Response.Headers.CacheControl = "no-cache";
        // The X-Accel-Buffering header tells nginx-style reverse proxies not to buffer, so each
        // event reaches the browser as it is written.
        Response.Headers["X-Accel-Buffering"] = "no";
        // Flushing now sends the headers at once, so the client sees the stream open before the
        // first event arrives.
        await Response.Body.FlushAsync(cancellationToken);

        var json = jsonOptions.Value.JsonSerializerOptions;
        try
        {
            // Disposing the call when the loop exits ends the gRPC call, including on cancellation
            // or error.
            using var call = client!.SpeechToText.StreamTranscripts(request, cancellationToken);
            // One MoveNext is kept pending across keep-alive rounds and only replaced after it
            // completes, because a gRPC stream reader allows only one read at a time.
            var next = call.ResponseStream.MoveNext(cancellationToken);
            while (true)
            {
                // The pending read races a fresh 15-second delay. If the delay wins, the read
                // stays pending and is awaited again on the next pass.
                var finished = await Task.WhenAny(next, Task.Delay(KeepAlive, cancellationToken));
                if (finished != next)
                {
                    // A line starting with ':' is an SSE comment, which clients ignore apart from
                    // it keeping the connection busy.
                    await WriteSse(": keep-alive\n\n", cancellationToken);
                    continue;
                }

                // A false result means the core closed the stream normally.
                if (!await next) break;
                var evt = call.ResponseStream.Current;
                // An event whose case is none of these three is skipped without writing anything.
                switch (evt.EventCase)
                {
                    case TranscriptEvent.EventOneofCase.Segment:
                        await WriteEvent("segment", TranscriptSegmentDto.From(evt.Segment), json, cancellationToken);
                        break;
                    case TranscriptEvent.EventOneofCase.KeywordHit:
                        await WriteEvent("keyword", KeywordHitDto.From(evt.KeywordHit), json, cancellationToken);
                        break;
                    case TranscriptEvent.EventOneofCase.Status:
                        await WriteEvent("status", TranscriberStatusDto.From(evt.Status), json, cancellationToken);
                        break;
                }
                next = call.ResponseStream.MoveNext(cancellationToken);
            }
            // An explicit end event lets the client tell a normal close from a dropped connection.
            await WriteSse("event: end\ndata: {}\n\n", cancellationToken);
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
            // The browser left.
        }
        catch (RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.Cancelled && cancellationToken.IsCancellationRequested)
        {
            // The browser left; the core reporting that is expected.
        }
        catch (RpcException ex)
        {
            // Any other gRPC failure is reported to the client as an error event, since the
            // headers and status were already sent.
            logger.LogWarning(ex, "Transcript stream from instance {InstanceId} ended", id);
            var message = ex.StatusCode == Grpc.Core.StatusCode.PermissionDenied
                ? "The core needs a key with configure rights to stream transcripts."
                : $"The core ended the transcript stream ({ex.StatusCode}: {ex.Status.Detail}).";
            // CancellationToken.None makes the error event get written whatever the state of the
            // request token.
            await WriteEvent("error", new { message }, json, CancellationToken.None);
        }
    }

    /// <summary>Streams party line transcripts as server-sent events: "segment" and "status".</summary>
    [Authorize(Policy = "Transcribers_Write")]
    [HttpGet("{id:long}")]
    [Produces("text/event-stream")]
    public async Task StreamPartyLineTranscripts(
        long id,
        [FromQuery] List<uint>? partyLineIds,
        [FromQuery] bool includePartials,
        [FromQuery] int backlogSeconds,
        CancellationToken cancellationToken)
    {
        // The party line service prefix replaces the default, so the capability check looks for
        // this RPC under that service.
        var (client, error) = await Connected(id, nameof(StreamPartyLineTranscripts), "audio_worker.PartyLineService/");
        if (error is not null)
        {
            Response.StatusCode = error.StatusCode ?? StatusCodes.Status500InternalServerError;
            await Response.WriteAsJsonAsync(error.Value, cancellationToken);
            return;
        }

        // Unlike the radio stream, there is no keyword filter here. The backlog is clamped the
        // same way, to 0..300 seconds.
        var request = new StreamPartyLineTranscriptsRequest
        {
            IncludePartials = includePartials,
            BacklogSeconds = Math.Clamp(backlogSeconds, 0, 300)
        };
        if (partyLineIds is not null) request.PartyLineIds.AddRange(partyLineIds);

        Response.ContentType = "text/event-stream";
        Response.Headers.CacheControl = "no-cache";
        Response.Headers["X-Accel-Buffering"] = "no";
        await Response.Body.FlushAsync(cancellationToken);

        var json = jsonOptions.Value.JsonSerializerOptions;
        try
        {
            // This follows the same single-pending-read and keep-alive pattern as
            // StreamTranscripts.
            using var call = client!.PartyLines.StreamPartyLineTranscripts(request, cancellationToken);
            var next = call.ResponseStream.MoveNext(cancellationToken);
            while (true)
            {
                var finished = await Task.WhenAny(next, Task.Delay(KeepAlive, cancellationToken));
                if (finished != next)
                {
                    await WriteSse(": keep-alive\n\n", cancellationToken);
                    continue;
                }

                if (!await next) break;
                var evt = call.ResponseStream.Current;
                // Only segment and status events exist here. Any other case is skipped.
                switch (evt.EventCase)
                {
                    case PartyLineTranscriptEvent.EventOneofCase.Segment:
                        await WriteEvent("segment", PartyLineTranscriptSegmentDto.From(evt.Segment), json, cancellationToken);
                        break;
                    case PartyLineTranscriptEvent.EventOneofCase.Status:
                        await WriteEvent("status", PartyLineTranscriptionStatusDto.From(evt.Status), json, cancellationToken);
                        break;
                }
                next = call.ResponseStream.MoveNext(cancellationToken);
            }
            await WriteSse("event: end\ndata: {}\n\n", cancellationToken);
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
            // The browser left.
        }
        catch (RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.Cancelled && cancellationToken.IsCancellationRequested)
        {
            // The browser left; the core reporting that is expected.
        }
        catch (RpcException ex)
        {
            // As in StreamTranscripts, the failure is turned into an SSE error event because the
            // response has already started.
            logger.LogWarning(ex, "Party line transcript stream from instance {InstanceId} ended", id);
            var message = ex.StatusCode == Grpc.Core.StatusCode.PermissionDenied
                ? "The core needs a key with configure rights to stream transcripts."
                : $"The core ended the transcript stream ({ex.StatusCode}: {ex.Status.Detail}).";
            await WriteEvent("error", new { message }, json, CancellationToken.None);
        }
    }

    private async Task WriteEvent(string name, object payload, System.Text.Json.JsonSerializerOptions json,
        CancellationToken cancellationToken)
    {
        // Serializes by runtime type with the application's JSON options, so anonymous payloads
        // and DTOs get the same naming as the rest of the API. Non-indented output keeps the JSON
        // on the single data line that SSE framing needs.
        var data = System.Text.Json.JsonSerializer.Serialize(payload, payload.GetType(), json);
        await WriteSse($"event: {name}\ndata: {data}\n\n", cancellationToken);
    }

    private async Task WriteSse(string text, CancellationToken cancellationToken)
    {
        // Each chunk is flushed straight away, so events and keep-alives are not held in a buffer.
        await Response.Body.WriteAsync(System.Text.Encoding.UTF8.GetBytes(text), cancellationToken);
        await Response.Body.FlushAsync(cancellationToken);
    }

    /// <summary>
    /// Pairs ids with statuses by index, and any missing status counts as Success. For example, ids
    /// [3, 5, 7] with statuses [Fail] give 3 Fail, 5 Success and 7 Success.
    /// </summary>
    private static List<TranscriberActionResultDto> Results(List<uint> sessionIds, IList<AudioActionStatus> statuses) =>
        sessionIds.Select((s, i) => new TranscriberActionResultDto
        {
            SessionId = s,
            // The core answers per session; whatever it didn't say counts as done.
            Status = i < statuses.Count ? statuses[i] : AudioActionStatus.Success
        }).ToList();

    /// <summary>
    /// A missing display name falls back to the model id, and an install time of 0 becomes null.
    /// Each UsedBy session is given its name from names, or null if it has none.
    /// </summary>
    private static SpeechModelDto ToDto(SpeechModel m, IReadOnlyDictionary<uint, string> names) => new()
    {
        ModelId = m.ModelId,
        DisplayName = string.IsNullOrEmpty(m.DisplayName) ? m.ModelId : m.DisplayName,
        Engine = m.Engine,
        Kind = m.Kind,
        Languages = m.Languages.ToList(),
        Streaming = m.Streaming,
        SupportsTranslation = m.SupportsTranslation,
        SizeBytes = m.SizeBytes,
        MemoryBytes = m.MemoryBytes,
        State = m.State,
        Error = string.IsNullOrEmpty(m.Error) ? null : m.Error,
        InstalledAt = m.InstalledUnixMs > 0 ? DateTimeOffset.FromUnixTimeMilliseconds(m.InstalledUnixMs) : null,
        FromCatalog = m.FromCatalog,
        UsedBy = m.UsedBy.Select(s => new SpeechModelUserDto
            { SessionId = s, Name = names.TryGetValue(s, out var name) ? name : null }).ToList()
    };

    /// <summary>
    /// Strings are trimmed again here, so callers may pass untrimmed input.
    /// </summary>
    private static CustomSpeechModel ToProto(CustomSpeechModelDto dto)
    {
        var model = new CustomSpeechModel
        {
            ModelId = dto.ModelId.Trim(),
            DisplayName = dto.DisplayName.Trim(),
            Engine = dto.Engine,
            Kind = dto.Kind,
            Streaming = dto.Streaming,
            SupportsTranslation = dto.SupportsTranslation
        };
        // Blank languages are dropped, so an input like ["en", " "] sends only "en".
        model.Languages.AddRange(dto.Languages.Select(l => l.Trim()).Where(l => l.Length > 0));
        // A null URL or hash becomes "" for the proto. Hashes are trimmed and lowercased, so
        // "ABC…" and "abc…" reach the core the same way.
        model.Files.AddRange(dto.Files.Select(f => new SpeechModelFile
        {
            Name = f.Name,
            Url = f.Url ?? "",
            SizeBytes = f.SizeBytes,
            Sha256 = f.Sha256?.Trim().ToLowerInvariant() ?? ""
        }));
        return model;
    }

    /// <summary>What's wrong with a custom model, if anything.</summary>
    internal static string? CustomProblem(CustomSpeechModelDto dto, bool requireUrls)
    {
        // Checks run in order and stop at the first problem, so the client sees one message at a
        // time.
        if (!TranscriberMapping.ValidModelId(dto.ModelId?.Trim())) return "The model id may use letters, digits, '.', '-' and '_' (up to 100 characters).";
        if (dto.Engine is not (SpeechEngine.SherpaOnnx or SpeechEngine.Whisper or SpeechEngine.KeywordsOnly))
            return "Choose the engine this model is for.";
        if (dto.Kind == SpeechModelKind.Unknown) return "Choose what the model does.";
        if (dto.DisplayName?.Length > 200) return "The display name is too long.";
        if (dto.Files.Count == 0) return "A model needs at least one file.";
        if (dto.Files.Count > 64) return "A model can have at most 64 files.";

        // Names are compared case-insensitively, so "Model.bin" and "model.bin" count as the same
        // file.
        var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var file in dto.Files)
        {
            // A plain file name, so a model can't make a core read or write outside its model's directory.
            if (string.IsNullOrWhiteSpace(file.Name) || file.Name.Length > 200 || file.Name.StartsWith('.')
                || file.Name.Contains("..") || file.Name.Contains('\\') || file.Name.StartsWith('/') || file.Name.Contains(':'))
                return $"'{file.Name}' isn't a valid file name.";
            // This name is refused for every model file, in any letter case.
            if (string.Equals(file.Name, "model.json", StringComparison.OrdinalIgnoreCase)) return "'model.json' is reserved.";
            if (!names.Add(file.Name)) return $"'{file.Name}' is listed twice.";

            if (requireUrls ? Uri.TryCreate(file.Url, UriKind.Absolute, out var downloadUri) is false
                || downloadUri!.Scheme is not ("https" or "http") : false)
                return $"'{file.Name}' needs an http(s) address.";

            // The hash is optional. If given, its trimmed form must be exactly 64 hex digits in
            // either case.
            if (!string.IsNullOrEmpty(file.Sha256) &&
                (file.Sha256.Trim().Length != 64 || !file.Sha256.Trim().All(Uri.IsHexDigit)))
                return $"The SHA-256 for '{file.Name}' must be 64 hex characters.";
            if (file.SizeBytes < 0) return $"The size of '{file.Name}' can't be negative.";
        }
        return null;
    }

    /// <summary>
    /// Turns either the Connected failure or the mapped RPC error into the ActionResult. Otherwise
    /// it converts the callback's value implicitly.
    /// </summary>
    private async Task<ActionResult<T>> WithCore<T>(long id, string rpc, Func<AudioEngineGrpcClient, Task<T>> call)
    {
        var connected = await Connected(id, rpc);
        if (connected.Result is not null) return connected.Result;

        try
        {
            return await call(connected.Client!);
        }
        catch (RpcException ex)
        {
            return RpcProblem(ex, rpc, id);
        }
    }

    /// <summary>
    /// The gates run in order: the database row, then the live client, then the capability lookup.
    /// The first gate that fails decides the error result.
    /// </summary>
    private async Task<(AudioEngineGrpcClient? Client, ObjectResult? Result)> Connected(
        long id, string rpc, string service = Rpc)
    {
        var exists = await context.AtherInstance.AnyAsync(i => i.Id == id);
        if (!exists) return (null, NotFound("This instance doesn't exist."));

        var client = atherInstanceManager.GetClient(id);
        if (client is null || !client.IsAlive)
            return (null, StatusCode(StatusCodes.Status503ServiceUnavailable, "The core is not connected."));

        var capabilities = coreCapabilities.Get(id);
        // The RPC is refused up front only when reflection data is available. Otherwise the call
        // goes ahead, and an Unimplemented reply maps to the same Unsupported message in
        // RpcProblem.
        if (capabilities is { ReflectionAvailable: true } && !capabilities.Supports(service + rpc))
            return (null, Conflict(Unsupported));

        return (client, null);
    }

    private const string Unsupported = "This core doesn't support speech-to-text yet. Update the core to use it.";

    /// <summary>
    /// Maps gRPC status codes onto HTTP ones: Unauthenticated and PermissionDenied give 403,
    /// DeadlineExceeded gives 504, Unimplemented gives 409, and everything else gives 502 with the
    /// core's detail text.
    /// </summary>
    private ObjectResult RpcProblem(RpcException ex, string rpc, long id)
    {
        logger.LogWarning(ex, "{Rpc} failed for instance {InstanceId}", rpc, id);
        return ex.StatusCode switch
        {
            Grpc.Core.StatusCode.Unimplemented => Conflict(Unsupported),
            Grpc.Core.StatusCode.Unauthenticated => StatusCode(StatusCodes.Status403Forbidden, "The core refused Admin's credentials."),
            Grpc.Core.StatusCode.PermissionDenied => StatusCode(StatusCodes.Status403Forbidden,
                "Admin's key on this core doesn't have the rights for this."),
            Grpc.Core.StatusCode.DeadlineExceeded => StatusCode(StatusCodes.Status504GatewayTimeout, "The core didn't answer in time."),
            _ => StatusCode(StatusCodes.Status502BadGateway, $"The core returned an error ({ex.StatusCode}: {ex.Status.Detail}).")
        };
    }
}
