// CoreStandIn: the stand-in core's transcribers and speech models. A held transcriber whose model
// is installed starts listening (to silence: no audio moves here) until stopped. Models are
// uploaded or downloaded from the addresses their files name, checked against each file's size
// and SHA-256 and then held as installed (the files themselves are not kept); the stand-in ships
// no model catalog, copies no model from another core, has no GPU and runs no speech engine. See
// Program.cs.
using System.Security.Cryptography;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using ValbeLia.Protos;

namespace CoreStandIn;

public sealed partial class SpeechToTextServiceImpl
{
    private TranscriberStatus StatusOf(uint sessionId)
    {
        lock (control.Gate)
            return new TranscriberStatus { SessionId = sessionId, State = control.RunningTranscribers.Contains(sessionId) ? TranscriberState.Listening : TranscriberState.Stopped };
    }

    public override Task<GetTranscribersResponse> GetTranscribers(Empty request, ServerCallContext context)
    {
        var response = new GetTranscribersResponse();
        lock (state.Gate) response.Transcribers.AddRange(state.Configuration.Transcribers.Select(t => t.Clone()));
        response.Status.AddRange(response.Transcribers.Select(t => StatusOf(t.SessionId)));
        return Task.FromResult(response);
    }

    public override Task<StartTranscribersResponse> StartTranscribers(StartTranscribersRequest request, ServerCallContext context)
    {
        var response = new StartTranscribersResponse { UserData = request.UserData };
        foreach (var sessionId in request.SessionIds)
        {
            Transcriber? transcriber;
            lock (state.Gate) transcriber = state.Configuration.Transcribers.FirstOrDefault(t => t.SessionId == sessionId);
            lock (control.Gate)
            {
                var ready = transcriber is not null && (transcriber.ModelId.Length == 0 || control.SpeechModels.ContainsKey(transcriber.ModelId));
                if (ready) control.RunningTranscribers.Add(sessionId);
                response.Status.Add(Held.Audio(ready));
            }
        }
        return Task.FromResult(response);
    }

    public override Task<StopTranscribersResponse> StopTranscribers(StopTranscribersRequest request, ServerCallContext context)
    {
        var response = new StopTranscribersResponse { UserData = request.UserData };
        foreach (var sessionId in request.SessionIds)
        {
            bool held;
            lock (state.Gate) held = state.Configuration.Transcribers.Any(t => t.SessionId == sessionId);
            lock (control.Gate) control.RunningTranscribers.Remove(sessionId);
            response.Status.Add(Held.Audio(held));
        }
        return Task.FromResult(response);
    }

    public override Task<GetModelCatalogResponse> GetModelCatalog(Empty request, ServerCallContext context) =>
        Task.FromResult(new GetModelCatalogResponse());

    public override Task<GetSpeechModelsResponse> GetSpeechModels(Empty request, ServerCallContext context)
    {
        var response = new GetSpeechModelsResponse { FreeDiskBytes = new DriveInfo(Path.GetTempPath()).AvailableFreeSpace };
        List<Transcriber> transcribers;
        lock (state.Gate) transcribers = state.Configuration.Transcribers.ToList();
        lock (control.Gate)
            foreach (var model in control.SpeechModels.Values)
            {
                var listed = model.Clone();
                listed.UsedBy.AddRange(transcribers.Where(t => t.ModelId == model.ModelId).Select(t => t.SessionId));
                response.Models.Add(listed);
            }
        return Task.FromResult(response);
    }

    /// <summary>The model's files as the stream names them, each checked against the size and SHA-256 the model lists.</summary>
    public override async Task<UploadSpeechModelResponse> UploadSpeechModel(IAsyncStreamReader<UploadSpeechModelRequest> requestStream, ServerCallContext context)
    {
        UploadSpeechModelRequest? head = null;
        var received = new Dictionary<string, (IncrementalHash Hash, long Size)>();
        try
        {
            await foreach (var chunk in requestStream.ReadAllAsync(context.CancellationToken))
            {
                if (chunk.Model is not null)
                {
                    head = chunk;
                    continue;
                }
                if (!received.TryGetValue(chunk.FileName, out var file)) file = (IncrementalHash.CreateHash(HashAlgorithmName.SHA256), 0L);
                file.Hash.AppendData(chunk.Data.Span);
                received[chunk.FileName] = (file.Hash, file.Size + chunk.Data.Length);
            }
            var response = new UploadSpeechModelResponse { UserData = head?.UserData ?? 0, Status = AudioActionStatus.Fail };
            if (head is null || head.Model.ModelId.Length == 0)
            {
                response.Error = "The upload names no model.";
                return response;
            }
            var wrong = head.Model.Files.FirstOrDefault(f => !received.TryGetValue(f.Name, out var file) || file.Size != f.SizeBytes
                || !string.Equals(Convert.ToHexString(file.Hash.GetHashAndReset()), f.Sha256, StringComparison.OrdinalIgnoreCase));
            if (wrong is not null)
            {
                response.Error = $"{wrong.Name} didn't arrive as its size and SHA-256 say.";
                return response;
            }
            response.Model = Install(head.Model, head.Overwrite, out var error);
            response.Error = error;
            response.Status = response.Model is null ? AudioActionStatus.Fail : AudioActionStatus.Success;
            return response;
        }
        finally
        {
            foreach (var file in received.Values) file.Hash.Dispose();
        }
    }

    /// <summary>
    /// Fetches a custom model's files from their addresses, reporting each file; a catalog or
    /// mesh source fails, as the stand-in has neither.
    /// </summary>
    public override async Task DownloadSpeechModel(DownloadSpeechModelRequest request, IServerStreamWriter<SpeechModelTransferProgress> responseStream, ServerCallContext context)
    {
        var progress = new SpeechModelTransferProgress
        {
            TransferId = Guid.NewGuid().ToString("N"), Phase = SpeechModelTransferPhase.Checking,
            ModelId = request.Custom?.ModelId ?? (request.Mesh is null ? request.CatalogModelId : request.Mesh.ModelId),
        };
        using var cancel = CancellationTokenSource.CreateLinkedTokenSource(context.CancellationToken);
        lock (control.Gate) control.SpeechTransfers[progress.TransferId] = cancel;
        try
        {
            await responseStream.WriteAsync(progress.Clone());
            if (request.Custom is null)
                Fail(request.Mesh is null ? $"{progress.ModelId} isn't in this core's catalog: the stand-in ships none." : "The stand-in core copies no models from other cores.");
            else if (await Fetched(request.Custom))
            {
                progress.Phase = SpeechModelTransferPhase.Verifying;
                await responseStream.WriteAsync(progress.Clone());
                if (Install(request.Custom, request.Overwrite, out var error) is null) Fail(error);
                else progress.Phase = SpeechModelTransferPhase.Done;
            }
        }
        catch (OperationCanceledException) when (!context.CancellationToken.IsCancellationRequested)
        {
            progress.Phase = SpeechModelTransferPhase.Cancelled;
        }
        catch (Exception e) when (e is HttpRequestException or InvalidOperationException)
        {
            Fail(e.Message);
        }
        finally
        {
            lock (control.Gate) control.SpeechTransfers.Remove(progress.TransferId);
        }
        if (!context.CancellationToken.IsCancellationRequested)
            await responseStream.WriteAsync(progress);

        void Fail(string error)
        {
            progress.Phase = SpeechModelTransferPhase.Failed;
            progress.Error = error;
        }

        async Task<bool> Fetched(CustomSpeechModel model)
        {
            progress.BytesTotal = model.Files.Sum(f => f.SizeBytes);
            using var http = new HttpClient();
            foreach (var file in model.Files)
            {
                progress.Phase = SpeechModelTransferPhase.Transferring;
                progress.CurrentFile = file.Name;
                await responseStream.WriteAsync(progress.Clone());
                using var hash = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);
                long size = 0;
                await using (var body = await http.GetStreamAsync(file.Url, cancel.Token))
                {
                    var buffer = new byte[81920];
                    for (int read; (read = await body.ReadAsync(buffer, cancel.Token)) > 0; size += read, progress.BytesDone += read)
                        hash.AppendData(buffer, 0, read);
                }
                if (size != file.SizeBytes || !string.Equals(Convert.ToHexString(hash.GetHashAndReset()), file.Sha256, StringComparison.OrdinalIgnoreCase))
                {
                    Fail($"{file.Name} doesn't match its size and SHA-256.");
                    return false;
                }
            }
            return true;
        }
    }

    public override Task<CancelSpeechModelTransferResponse> CancelSpeechModelTransfer(CancelSpeechModelTransferRequest request, ServerCallContext context)
    {
        lock (control.Gate)
        {
            var running = control.SpeechTransfers.GetValueOrDefault(request.TransferId);
            running?.Cancel();
            return Task.FromResult(new CancelSpeechModelTransferResponse { Status = Held.Audio(running is not null) });
        }
    }

    public override Task<DeleteSpeechModelResponse> DeleteSpeechModel(DeleteSpeechModelRequest request, ServerCallContext context)
    {
        lock (control.Gate)
            return Task.FromResult(new DeleteSpeechModelResponse { Status = { request.ModelId.Select(id => Held.Audio(control.SpeechModels.Remove(id))) } });
    }

    /// <summary>The limits as last set; no GPU and no speech engine is available here.</summary>
    public override Task<SpeechToTextSettings> GetSpeechToTextSettings(Empty request, ServerCallContext context)
    {
        lock (control.Gate) return Task.FromResult(control.SpeechSettings.Clone());
    }

    public override Task<SetSpeechToTextSettingsResponse> SetSpeechToTextSettings(SpeechToTextSettings request, ServerCallContext context)
    {
        if (request.UseGpu)
            return Task.FromResult(new SetSpeechToTextSettingsResponse { Status = AudioActionStatus.Fail, Error = "This core has no GPU." });
        lock (control.Gate)
            control.SpeechSettings = new SpeechToTextSettings { MaxRunningTranscribers = request.MaxRunningTranscribers, MaxThreads = request.MaxThreads, MaxQueueMs = request.MaxQueueMs };
        return Task.FromResult(new SetSpeechToTextSettingsResponse { Status = AudioActionStatus.Success });
    }

    /// <summary>Holds the model as installed and ready, unless one of its id is held and may not be replaced.</summary>
    private SpeechModel? Install(CustomSpeechModel model, bool overwrite, out string error)
    {
        lock (control.Gate)
        {
            if (control.SpeechModels.ContainsKey(model.ModelId) && !overwrite)
            {
                error = $"A model {model.ModelId} is installed already; overwrite it to replace it.";
                return null;
            }
            var held = new SpeechModel
            {
                ModelId = model.ModelId, DisplayName = model.DisplayName, Engine = model.Engine, Kind = model.Kind, Languages = { model.Languages },
                Streaming = model.Streaming, SupportsTranslation = model.SupportsTranslation, SizeBytes = model.Files.Sum(f => f.SizeBytes),
                State = SpeechModelState.Ready, InstalledUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), Files = { model.Files.Select(f => f.Clone()) },
            };
            control.SpeechModels[model.ModelId] = held;
            error = "";
            return held.Clone();
        }
    }
}
