/*
 * Lets the web layer inspect and control NMOS nodes over HTTP: it reads IS-04 node resources,
 * drives IS-05 connections, reads and activates IS-08 channel maps, and reads IS-07 event states.
 * Each public method first resolves a base URL to a known node through the shared node directory.
 * That directory also performs the HTTP requests and API version negotiation. Control endpoints
 * are found from device "controls" entries whose type starts with one of three URN prefixes, with
 * fallbacks to conventional paths under the node's base URL. Reads fan out in parallel with
 * Task.WhenAll, and per-item failures are mostly captured into DTO error fields, while
 * cancellation is left out of the general catch filters so it propagates.
 */
using System.Text.Json.Nodes;
using Microsoft.Extensions.Logging;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.Services.Nmos;

/// <summary>
/// Server-side IS-04 query / IS-05 connection management, IS-08 channel mapping
/// and IS-07 event state for managed NMOS nodes.
/// </summary>
public class NmosControlService
{
    /// <summary>
    /// Shared directory that resolves nodes, negotiates API versions and carries out every HTTP
    /// request this class makes; no method here talks to the network directly.
    /// </summary>
    private NmosNodeDirectory _directory;
    private Microsoft.Extensions.Logging.ILogger<NmosControlService> _logger;
    /// <summary>
    /// Control type prefixes are matched case-insensitively against the start of a device control's
    /// "type". When several controls of one family match, ControlHref picks the one whose full type
    /// sorts highest.
    /// </summary>
    private const string ConnectionControlPrefix = "urn:x-nmos:control:sr-ctrl/";
    private const string ChannelMappingControlPrefix = "urn:x-nmos:control:cm-ctrl/";
    private const string EventsControlPrefix = "urn:x-nmos:control:events/";

    public NmosControlService(NmosNodeDirectory directory, Microsoft.Extensions.Logging.ILogger<NmosControlService> logger)
    {
        _directory = directory;
        _logger = logger;
    }

    // --- Querying ---------------------------------------------------------

    /// <summary>Loads the full IS-04 resource set of a node and distils it into devices,
    /// senders and receivers with resolved media-profile details.</summary>
    public async Task<NmosNodeDetailDto> GetNodeDetailAsync(string baseUrl, CancellationToken cancellationToken)
    {
        // Neither resolution nor loading is guarded here, so any failure reaches the caller.
        // GetRoutingSnapshotAsync relies on that to mark a node offline.
        NmosNodeDirectory.KnownNode node = await _directory.ResolveAsync(baseUrl, cancellationToken);
        NodeResources resources = await LoadResourcesAsync(node, cancellationToken);
        return ToDetail(resources);
    }

    /// <summary>Aggregates all online nodes of the node directory into one routing model.</summary>
    public async Task<NmosRoutingSnapshotDto> GetRoutingSnapshotAsync(CancellationToken cancellationToken)
    {
        // The node list comes from the directory and is returned as-is in the snapshot, so offline
        // nodes still appear in Nodes even though they contribute no senders or receivers.
        var nodes = await _directory.GetNodesAsync(cancellationToken);
        // Only nodes flagged online are queried. Each query goes through GetDetailSafe, so one
        // unreachable node yields null instead of faulting the whole WhenAll.
        NmosNodeDetailDto?[] details = await Task.WhenAll((from n in nodes
        where n.Online
        select GetDetailSafe(n, cancellationToken)));
        // Removes the nodes whose detail load failed; their senders and receivers are simply
        // absent from the snapshot.
        var detailDtos = (from d in details
        where d != null
        select d).ToList();
        // Senders and receivers from all successfully loaded nodes are flattened into two lists,
        // each keeping the per-node label order that ToDetail produced.
        return new NmosRoutingSnapshotDto()
        {
            Nodes = nodes,
            Senders = (from d in detailDtos
            from s in d.Senders
            select s).ToList(),
            Receivers = (from d in detailDtos
            from r in d.Receivers
            select r).ToList()
        };

        // Wraps GetNodeDetailAsync so that a failure is recorded on the node DTO instead of
        // thrown; cancellation is not caught and still aborts the snapshot.
        async Task<NmosNodeDetailDto?> GetDetailSafe(NmosNodeDto n, CancellationToken cancellationToken)
        {
            try
            {
                NmosNodeDetailDto detail = await GetNodeDetailAsync(n.BaseUrl, cancellationToken);
                return detail;
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                // Mutates the same DTO instance that is placed in the snapshot's Nodes list, so
                // the client sees the node as offline together with the reason.
                n.Online = false;
                n.Error = ex.Message;
                return null;
            }
        }
    }

    /// <summary>Returns a single IS-04 resource (self, device, sender, receiver or source) as indented JSON.</summary>
    public async Task<string> GetResourceJsonAsync(string baseUrl, NmosResourceKind kind, string id, CancellationToken cancellationToken)
    {
        NmosNodeDirectory.KnownNode node = await _directory.ResolveAsync(baseUrl, cancellationToken);
        string root = await NodeRootAsync(node, cancellationToken);
        // The node itself (self) is a singleton without an id. Other kinds map to their plural collection, for
        // example Device gives "devices/{id}".
        string path = kind == NmosResourceKind.Node ? "self" : kind.ToString().ToLowerInvariant() + "s/" + Uri.EscapeDataString(id ?? "");
        string json = await _directory.GetStringAsync(node, root + "/" + path, cancellationToken);
        // The resource is returned re-indented for display, not as a parsed object.
        return NmosJson.Pretty(json);
    }

    // --- IS-05 connection management ----------------------------------------

    /// <summary>Reads staged, active, constraints and (for senders) transportfile of an IS-05 endpoint.</summary>
    public async Task<NmosConnectionStateDto> GetConnectionStateAsync(string baseUrl, NmosConnectionKind kind, string id, CancellationToken cancellationToken)
    {
        NmosNodeDirectory.KnownNode node = await _directory.ResolveAsync(baseUrl, cancellationToken);
        var state = new NmosConnectionStateDto();
        string resourceUrl;
        try
        {
            // A failure to locate the IS-05 endpoint is reported through state.Error so the caller
            // still gets a DTO; failures in ResolveAsync above are not caught and propagate.
            resourceUrl = await ConnectionResourceUrlAsync(node, kind, id, cancellationToken);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            state.Error = ex.Message;
            return state;
        }
        // All reads are started before any is awaited, so they run concurrently against the node.
        Task<string?> staged = GetPartialAsync("staged", true);
        Task<string?> active = GetPartialAsync("active", true);
        Task<string?> constraints = GetPartialAsync("constraints", true);
        // Only senders expose a transport file; for receivers a completed null task keeps the
        // WhenAll and the Result reads uniform.
        Task<string?> transportFile = (kind == NmosConnectionKind.Sender ? GetPartialAsync("transportfile", false) : Task.FromResult<string?>(null));
        // GetPartialAsync swallows every non-cancellation error, so this WhenAll faults only on
        // cancellation, and reading .Result afterwards cannot block.
        await Task.WhenAll(staged, active, constraints, transportFile);
        state.Staged = staged.Result;
        state.Active = active.Result;
        state.Constraints = constraints.Result;
        state.TransportFile = transportFile.Result;
        return state;

        // Local function that captures node, resourceUrl and the token; it must run only after
        // resourceUrl has been assigned above.
        async Task<string?> GetPartialAsync(string suffix, bool pretty = true)
        {
            try
            {
                string json = await _directory.GetStringAsync(node, resourceUrl + "/" + suffix, cancellationToken);
                // The transport file is SDP text rather than JSON, which is why its caller passes
                // pretty = false.
                return pretty ? NmosJson.Pretty(json) : json;
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                // A failed part becomes readable text in its own field, so the other parts of the
                // state are still shown.
                return "Unavailable: " + ex.Message;
            }
        }
    }

    /// <summary>Subscribes a receiver to a sender, issuing an activate_immediate PATCH on the receiver's /staged resource.</summary>
    public async Task<NmosOperationResultDto> ConnectAsync(NmosConnectRequestDto request, CancellationToken cancellationToken)
    {
        // Sender and receiver may live on different nodes, so both are resolved independently; the
        // PATCH goes only to the receiver's node.
        NmosNodeDirectory.KnownNode receiverNode = await _directory.ResolveAsync(request.ReceiverNodeBaseUrl, cancellationToken);
        NmosNodeDirectory.KnownNode senderNode = await _directory.ResolveAsync(request.SenderNodeBaseUrl, cancellationToken);
        string receiverUrl = await ConnectionResourceUrlAsync(receiverNode, NmosConnectionKind.Receiver, request.ReceiverId, cancellationToken);
        // Returns null when the sender has no usable SDP. Connecting still proceeds, relying on
        // sender_id alone.
        string? sdp = await GetSenderTransportFileAsync(senderNode, request.SenderId, cancellationToken);
        // Staged patch for the receiver, for example
        // {"sender_id":"abc","master_enable":true,"activation":{"mode":"activate_immediate"}},
        // which asks the node to apply the change at once.
        JsonObject body = new JsonObject(default(JsonNodeOptions?))
        {
            ["sender_id"] = request.SenderId,
            ["master_enable"] = true,
            ["activation"] = new JsonObject(default(JsonNodeOptions?))
            {
                ["mode"] = "activate_immediate"
            }
        };
        // The transport_file object is added only when SDP was found. Otherwise the key is omitted
        // rather than sent as null.
        if (sdp != null)
        {
            body["transport_file"] = new JsonObject(default(JsonNodeOptions?))
            {
                ["data"] = sdp,
                ["type"] = "application/sdp"
            };
        }
        NmosOperationResultDto result = await PatchStagedAsync(receiverNode, receiverUrl, body, cancellationToken);
        // On success without SDP, the generic "Activated." message is replaced so the user knows
        // no transport parameters were sent.
        if (result.Success && sdp == null)
        {
            result.Message = "Connected by sender ID only: the sender has no transport file.";
        }
        return result;
    }

    /// <summary>Disconnects a receiver by clearing its sender_id and disabling the transport.</summary>
    public async Task<NmosOperationResultDto> DisconnectAsync(NmosDisconnectRequestDto request, CancellationToken cancellationToken)
    {
        NmosNodeDirectory.KnownNode node = await _directory.ResolveAsync(request.ReceiverNodeBaseUrl, cancellationToken);
        string resourceUrl = await ConnectionResourceUrlAsync(node, NmosConnectionKind.Receiver, request.ReceiverId, cancellationToken);
        // Sending sender_id as an explicit JSON null clears the subscription, and master_enable
        // false stops the receiver's transport, both activated immediately.
        NmosOperationResultDto result = await PatchStagedAsync(node, resourceUrl, new JsonObject(default(JsonNodeOptions?))
        {
            ["sender_id"] = null,
            ["master_enable"] = false,
            ["activation"] = new JsonObject(default(JsonNodeOptions?))
            {
                ["mode"] = "activate_immediate"
            }
        }, cancellationToken);
        return result;
    }

    /// <summary>Enables or disables transmission of a sender (master_enable on the staged resource).</summary>
    public async Task<NmosOperationResultDto> SetSenderEnabledAsync(NmosSenderEnableRequestDto request, CancellationToken cancellationToken)
    {
        NmosNodeDirectory.KnownNode node = await _directory.ResolveAsync(request.NodeBaseUrl, cancellationToken);
        string resourceUrl = await ConnectionResourceUrlAsync(node, NmosConnectionKind.Sender, request.SenderId, cancellationToken);
        // Only master_enable and activation are sent, so the sender's other staged parameters are
        // left as the node has them.
        NmosOperationResultDto result = await PatchStagedAsync(node, resourceUrl, new JsonObject(default(JsonNodeOptions?))
        {
            ["master_enable"] = request.Enabled,
            ["activation"] = new JsonObject(default(JsonNodeOptions?))
            {
                ["mode"] = "activate_immediate"
            }
        }, cancellationToken);
        return result;
    }

    /// <summary>Submits an IS-05 staged patch and turns the response into an operation result.</summary>
    private async Task<NmosOperationResultDto> PatchStagedAsync(NmosNodeDirectory.KnownNode node, string resourceUrl, JsonObject body, CancellationToken cancellationToken)
    {
        // IS-05 changes are always made by patching the "staged" sub-resource of the
        // single-resource URL.
        string url = resourceUrl + "/staged";
        (int status, string responseBody) = await _directory.SendJsonAsync(node, HttpMethod.Patch, url, body, cancellationToken);
        // Non-2xx statuses arrive here as a value from SendJsonAsync. Any 2xx counts as success,
        // and anything else, such as 400 or 500, is logged and turned into a readable message.
        if (status >= 200 && status < 300)
        {
            return new NmosOperationResultDto()
            {
                Success = true,
                Message = "Activated."
            };
        }
        _logger.LogWarning("NMOS PATCH {Url} returned {Status}: {Body}", new object[]
        {
            url,
            status,
            responseBody
        });
        return new NmosOperationResultDto()
        {
            Success = false,
            Message = NmosErrorMessage(status, responseBody)
        };
    }

    /// <summary>Fetches the SDP of a sender, preferring its manifest_href over the IS-05 transportfile endpoint.</summary>
    private async Task<string?> GetSenderTransportFileAsync(NmosNodeDirectory.KnownNode senderNode, string senderId, CancellationToken cancellationToken)
    {
        // Fetching the sender resource itself is not guarded, so a missing sender or unreachable
        // node propagates to ConnectAsync.
        string root = await NodeRootAsync(senderNode, cancellationToken);
        JsonNode? sender = await _directory.GetJsonAsync(senderNode, root + "/senders/" + Uri.EscapeDataString(senderId), cancellationToken);
        string? manifest = NmosJson.Str(sender?["manifest_href"]);
        // A missing or empty manifest_href skips straight to the IS-05 transportfile endpoint.
        if (manifest != null && manifest.Length > 0)
        {
            try
            {
                // The manifest href is passed through RebaseHref with the node's base URL before
                // fetching.
                string manifestText = await _directory.GetStringAsync(senderNode, NmosNodeDirectory.RebaseHref(senderNode.BaseUrl, manifest), cancellationToken);
                // The text is accepted only if its first non-blank characters are "v=", the SDP
                // version line. Anything else falls through to IS-05 without being logged.
                if (manifestText.TrimStart().StartsWith("v=", StringComparison.Ordinal))
                {
                    return manifestText;
                }
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                // A failed manifest fetch is logged at information level only, because the IS-05
                // route below is still tried.
                _logger.LogInformation("NMOS manifest {Href} unavailable, trying IS-05: {Message}", new object[]
                {
                    manifest,
                    ex.Message
                });
            }
        }
        try
        {
            string resourceUrl = await ConnectionResourceUrlAsync(senderNode, NmosConnectionKind.Sender, senderId, cancellationToken);
            string transportFile = await _directory.GetStringAsync(senderNode, resourceUrl + "/transportfile", cancellationToken);
            // An empty or whitespace-only transport file is reported as null, so ConnectAsync
            // treats it the same as no SDP.
            return string.IsNullOrWhiteSpace(transportFile) ? null : transportFile;
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            _logger.LogInformation("NMOS sender {SenderId} has no transport file: {Message}", new object[]
            {
                senderId,
                ex.Message
            });
            // Null here means "no SDP available", not an error. ConnectAsync then connects by
            // sender ID only.
            return null;
        }
    }

    /// <summary>Determines the IS-05 single-resource URL of a sender or receiver from its device's controls,
    /// falling back to the negotiated connection API version.</summary>
    private async Task<string> ConnectionResourceUrlAsync(NmosNodeDirectory.KnownNode node, NmosConnectionKind kind, string id, CancellationToken cancellationToken)
    {
        // Reads the IS-04 sender or receiver first to learn its device_id; this lookup is not
        // guarded and can throw to the caller.
        string root = await NodeRootAsync(node, cancellationToken);
        string plural = kind == NmosConnectionKind.Sender ? "senders" : "receivers";
        JsonNode? resource = await _directory.GetJsonAsync(node, $"{root}/{plural}/{Uri.EscapeDataString(id)}", cancellationToken);
        string? deviceId = NmosJson.Str(resource?["device_id"]);
        string? apiBase = null;
        if (deviceId != null)
        {
            JsonNode? device = await _directory.GetJsonAsync(node, root + "/devices/" + Uri.EscapeDataString(deviceId), cancellationToken);
            // The device's connection control, if present, gives the exact IS-05 API base the node
            // advertises, including its version.
            apiBase = ControlHref(node, device, ConnectionControlPrefix);
        }
        // Used when the resource has no device_id or its device lists no connection control. The
        // directory's negotiated connection version then builds a conventional path under the node
        // base URL.
        if (apiBase == null)
        {
            string baseUrl = node.BaseUrl;
            string version = await _directory.GetApiVersionAsync(node, "connection", cancellationToken);
            apiBase = baseUrl + "/x-nmos/connection/" + version;
        }
        // For example, an API base of {base}/x-nmos/connection/v1.1 and receiver id "abc" give
        // {base}/x-nmos/connection/v1.1/single/receivers/abc.
        return $"{apiBase}/single/{plural}/{Uri.EscapeDataString(id)}";
    }

    // --- IS-08 channel mapping ----------------------------------------------------

    /// <summary>Reads the channel mapping IO and active map of a node exposing an IS-08 control.</summary>
    public async Task<NmosChannelMapDto> GetChannelMapAsync(string baseUrl, CancellationToken cancellationToken)
    {
        NmosNodeDirectory.KnownNode node = await _directory.ResolveAsync(baseUrl, cancellationToken);
        NmosChannelMapDto result = new NmosChannelMapDto();
        // With no IS-08 control on any device, the empty DTO is returned without being marked
        // Supported.
        string? controlBase = await FindNodeControlAsync(node, ChannelMappingControlPrefix, cancellationToken);
        if (controlBase == null)
        {
            return result;
        }
        result.Supported = true;
        try
        {
            // The IO description and the active map are fetched in parallel; a failure in either
            // lands in result.Error through the catch below.
            Task<JsonNode?> ioTask = _directory.GetJsonAsync(node, controlBase + "/io", cancellationToken);
            Task<JsonNode?> activeTask = _directory.GetJsonAsync(node, controlBase + "/map/active", cancellationToken);
            await Task.WhenAll(ioTask, activeTask);
            JsonNode? io = ioTask.Result;
            // The inputs object is keyed by input id. The name falls back to that id and the
            // description to an empty string.
            foreach (var (inputId, input) in NmosJson.Props(io?["inputs"]))
            {
                result.Inputs.Add(new NmosChannelMapInputDto()
                {
                    Id = inputId,
                    Name = NmosJson.Str(input?["properties"]?["name"]) ?? inputId,
                    Description = NmosJson.Str(input?["properties"]?["description"]) ?? "",
                    ParentId = NmosJson.Str(input?["parent"]?["id"]),
                    ParentType = NmosJson.Str(input?["parent"]?["type"]),
                    ReorderingAllowed = NmosJson.Bool(input?["caps"]?["reordering"]).GetValueOrDefault(true),
                    BlockSize = NmosJson.Int(input?["caps"]?["block_size"]).GetValueOrDefault(1),
                    Channels = NmosJson.Items(input?["channels"]).Select((JsonObject c) =>
                    {
                        return NmosJson.Str(c["label"]) ?? "";
                    }).ToList()
                });
            }
            foreach (var (outputId, output) in NmosJson.Props(io?["outputs"]))
            {
                // RoutableInputs stays null when the caps entry is missing, which is distinct from
                // an empty list.
                JsonArray? routableInputs = output?["caps"]?["routable_inputs"] as JsonArray;
                result.Outputs.Add(new NmosChannelMapOutputDto()
                {
                    Id = outputId,
                    Name = NmosJson.Str(output?["properties"]?["name"]) ?? outputId,
                    Description = NmosJson.Str(output?["properties"]?["description"]) ?? "",
                    SourceId = NmosJson.Str(output?["source_id"]),
                    RoutableInputs = routableInputs != null ? routableInputs.Select(i => NmosJson.Str(i)).ToList() : null,
                    Channels = NmosJson.Items(output?["channels"]).Select((JsonObject c) =>
                    {
                        return NmosJson.Str(c["label"]) ?? "";
                    }).ToList()
                });
            }
            // The active map is nested as output id, then channel index as a string key, then
            // route; for example {"out1":{"0":{"input":"in1","channel_index":2}}} yields one
            // entry: out1 channel 0 from in1 channel 2.
            foreach (var (outputId, channels) in NmosJson.Props(activeTask.Result?["map"]))
            {
                foreach (var (channelKey, route) in NmosJson.Props(channels))
                {
                    // Keys that are not integers are skipped rather than failing the whole map.
                    if (int.TryParse(channelKey, out int outputChannel))
                    {
                        // A null route or one without input gives InputId null, which the client
                        // can show as an unrouted output channel.
                        result.Active.Add(new NmosChannelMapEntryDto()
                        {
                            OutputId = outputId,
                            OutputChannel = outputChannel,
                            InputId = NmosJson.Str(route?["input"]),
                            InputChannel = NmosJson.Int(route?["channel_index"])
                        });
                    }
                }
            }
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            // Inputs, outputs and entries already added before the failure remain in the result
            // alongside the error.
            result.Error = ex.Message;
        }
        return result;
    }

    /// <summary>Activates a channel mapping by posting an activation to the node's map/activations endpoint.</summary>
    public async Task<NmosOperationResultDto> SetChannelMapAsync(NmosChannelMapRequestDto request, CancellationToken cancellationToken)
    {
        NmosNodeDirectory.KnownNode node = await _directory.ResolveAsync(request.NodeBaseUrl, cancellationToken);
        string? controlBase = await FindNodeControlAsync(node, ChannelMappingControlPrefix, cancellationToken);
        if (controlBase == null)
        {
            // Success is not set in this result, and no request is sent when the node has no IS-08
            // control.
            return new NmosOperationResultDto()
            {
                Message = "This node does not support IS-08 channel mapping."
            };
        }
        JsonObject action = new JsonObject(default(JsonNodeOptions?));
        // Entries are grouped by output id because the activation's action object is keyed by
        // output and then by output channel.
        foreach (IGrouping<string, NmosChannelMapEntryDto> output in request.Entries.GroupBy((NmosChannelMapEntryDto e) => e.OutputId))
        {
            JsonObject channels = new JsonObject(default(JsonNodeOptions?));
            foreach (NmosChannelMapEntryDto entry in output)
            {
                // A channel counts as routed only when both input id and input channel are given;
                // otherwise both fields are sent as JSON null, which unroutes that output channel.
                bool routed = entry.InputId != null && entry.InputChannel.HasValue;
                // Output channel numbers become string keys. If two entries name the same output
                // channel, the later one replaces the earlier.
                channels[entry.OutputChannel.ToString()] = new JsonObject(default(JsonNodeOptions?))
                {
                    ["input"] = (routed ? entry.InputId : null),
                    ["channel_index"] = (routed ? entry.InputChannel : null)
                };
            }
            action[output.Key] = channels;
        }
        // For example, one entry out1/0 from in1/2 gives
        // {"activation":{"mode":"activate_immediate"},"action":{"out1":{"0":{"input":"in1","channel_index":2}}}}.
        JsonObject body = new JsonObject(default(JsonNodeOptions?))
        {
            ["activation"] = new JsonObject(default(JsonNodeOptions?))
            {
                ["mode"] = "activate_immediate"
            },
            ["action"] = action
        };
        string url = controlBase + "/map/activations";
        (int status, string responseBody) = await _directory.SendJsonAsync(node, HttpMethod.Post, url, body, cancellationToken);
        // As with IS-05 patches, any 2xx status is success, and other statuses are logged and
        // summarised by NmosErrorMessage.
        if (status >= 200 && status < 300)
        {
            return new NmosOperationResultDto()
            {
                Success = true,
                Message = "Channel map activated."
            };
        }
        _logger.LogWarning("NMOS POST {Url} returned {Status}: {Body}", new object[]
        {
            url,
            status,
            responseBody
        });
        return new NmosOperationResultDto()
        {
            Message = NmosErrorMessage(status, responseBody)
        };
    }

    // --- IS-07 event & tally ------------------------------------------------

    /// <summary>Reads the current state of all IS-07 sources exposed by a node, with display labels taken from IS-04.</summary>
    public async Task<NmosEventStatesDto> GetEventStatesAsync(string baseUrl, CancellationToken cancellationToken)
    {
        NmosNodeDirectory.KnownNode node = await _directory.ResolveAsync(baseUrl, cancellationToken);
        NmosEventStatesDto result = new NmosEventStatesDto();
        // The events API base comes from the node's advertised control when present.
        string? control = await FindNodeControlAsync(node, EventsControlPrefix, cancellationToken);
        // Without an events control, the conventional v1.0 path under the node base URL is tried.
        string apiBase = control ?? (node.BaseUrl + "/x-nmos/events/v1.0");
        JsonArray? sourceIds;
        try
        {
            sourceIds = await _directory.GetJsonAsync(node, apiBase + "/sources", cancellationToken) as JsonArray;
        }
        catch (NmosHttpException ex) when (ex.Status == 404)
        {
            return result;
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            result.Error = ex.Message;
            return result;
        }
        // Supported is set only once the source list request succeeded.
        result.Supported = true;

        // Labels come from IS-04 sources keyed case-insensitively by id, so an events source id
        // still matches when its case differs.
        var labels = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        // Label lookup is best effort. On failure it is logged at debug level, and the states are
        // still read, with null labels.
        try
        {
            string root = await NodeRootAsync(node, cancellationToken);
            foreach (JsonObject source in NmosJson.Items(await _directory.GetJsonAsync(node, root + "/sources", cancellationToken)))
            {
                string? sourceId = NmosJson.Str(source["id"]);
                // An IS-04 source without a label is stored with an empty string, not omitted.
                if (sourceId != null) labels[sourceId] = NmosJson.Str(source["label"]) ?? "";
            }
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            _logger.LogDebug("Could not read IS-04 sources for event labels: {Message}", ex.Message);
        }
        // Source ids are listed with trailing slashes, so "abc/" becomes "abc"; entries that are
        // empty after trimming are dropped.
        List<string> ids = NmosJson.Strings(sourceIds)
            .Select(s => s.TrimEnd('/'))
            .Where(s => s.Length > 0)
            .ToList();
        // Each source's state is read in parallel. A failure is captured per source in dto.Error,
        // so one bad source does not hide the others.
        var states = await Task.WhenAll(ids.Select(async (id) =>
        {
            var dto = new NmosEventStateDto { SourceId = id, Label = labels.GetValueOrDefault(id) };
            try
            {
                JsonNode? state = await _directory.GetJsonAsync(node, apiBase + "/sources/" + Uri.EscapeDataString(id) + "/state", cancellationToken);
                dto.EventType = NmosJson.Str(state?["event_type"]) ?? "";
                // The payload value is converted for display by NmosJson.Display.
                dto.Value = NmosJson.Display(state?["payload"]?["value"]);
                dto.Timestamp = NmosJson.Str(state?["timing"]?["creation_timestamp"]);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                dto.Error = ex.Message;
            }
            return dto;
        }));
        // Sorted by label when one was found, otherwise by source id, case-insensitively. A source
        // with an empty label therefore sorts before all labelled ones.
        result.Sources = states
            .OrderBy((NmosEventStateDto s) => s.Label ?? s.SourceId, StringComparer.OrdinalIgnoreCase)
            .ToList();
        return result;
    }

    // --- helpers ------------------------------------------------------------

    /// <summary>Negotiates the highest supported IS-04 version and returns the node API root.</summary>
    private async Task<string> NodeRootAsync(NmosNodeDirectory.KnownNode node, CancellationToken cancellationToken)
    {
        string baseUrl = node.BaseUrl;
        // Builds {base}/x-nmos/node/{version} from whatever version string the directory
        // negotiates for the node API.
        string version = await _directory.GetApiVersionAsync(node, "node", cancellationToken);
        return baseUrl + "/x-nmos/node/" + version;
    }

    /// <summary>Loads all IS-04 resources of a node in parallel.</summary>
    private async Task<NodeResources> LoadResourcesAsync(NmosNodeDirectory.KnownNode node, CancellationToken cancellationToken)
    {
        // Builds the same root as NodeRootAsync, and the version is kept because ToDetail reports
        // it as ApiVersion.
        string version = await _directory.GetApiVersionAsync(node, "node", cancellationToken);
        string root = node.BaseUrl + "/x-nmos/node/" + version;
        // The self request and the five collection requests are all started before awaiting, so
        // they run concurrently.
        Task<JsonNode?> self = _directory.GetJsonAsync(node, root + "/self", cancellationToken);
        Task<List<JsonObject>> devices = GetElementsAsync("devices");
        Task<List<JsonObject>> sources = GetElementsAsync("sources");
        Task<List<JsonObject>> flows = GetElementsAsync("flows");
        Task<List<JsonObject>> senders = GetElementsAsync("senders");
        Task<List<JsonObject>> receivers = GetElementsAsync("receivers");
        // If any one collection fails, the combined task faults and the whole load fails, with no
        // partial NodeResources.
        await Task.WhenAll(self, devices, sources, flows, senders, receivers);
        return new NodeResources(node, root, version, self.Result, devices.Result, sources.Result, flows.Result, senders.Result, receivers.Result);

        // Local function that captures root, node and the token, and turns a collection response
        // into a list of its object items.
        async Task<List<JsonObject>> GetElementsAsync(string path)
        {
            JsonNode? json = await _directory.GetJsonAsync(node, root + "/" + path, cancellationToken);
            return NmosJson.Items(json).ToList();
        }
    }

    /// <summary>Finds the base URL of a node-level control by scanning devices for a matching control type.</summary>
    private async Task<string?> FindNodeControlAsync(NmosNodeDirectory.KnownNode node, string typePrefix, CancellationToken cancellationToken)
    {
        string root = await NodeRootAsync(node, cancellationToken);
        // Devices are scanned in the order the node lists them, and the first device with a
        // matching control wins.
        foreach (JsonObject device in NmosJson.Items(await _directory.GetJsonAsync(node, root + "/devices", cancellationToken)))
        {
            string? href = ControlHref(node, device, typePrefix);
            if (href != null)
            {
                return href;
            }
        }
        return null;
    }

    /// <summary>Resolves the api href of a control whose type starts with the given prefix, preferring the
    /// highest-sorting type (the newest version).</summary>
    private static string? ControlHref(NmosNodeDirectory.KnownNode node, JsonNode? device, string typePrefix)
    {
        // Controls without an href are dropped, and a missing type becomes "" so it never matches
        // a non-empty prefix. Sorting descending puts ".../sr-ctrl/v1.1" ahead of
        // ".../sr-ctrl/v1.0".
        string? href = NmosJson.Items(device?["controls"])
            .Select(c => (type: NmosJson.Str(c["type"]) ?? "", href: NmosJson.Str(c["href"])))
            .Where(c => c.href != null && c.type.StartsWith(typePrefix, StringComparison.OrdinalIgnoreCase))
            .OrderByDescending(c => c.type, StringComparer.OrdinalIgnoreCase)
            .Select(c => c.href)
            .FirstOrDefault();
        if (href != null)
        {
            // The href is passed through RebaseHref with the node base URL, and its trailing slash
            // is removed so callers can append paths like "/io" or "/single/...".
            return NmosNodeDirectory.RebaseHref(node.BaseUrl, href).TrimEnd('/');
        }
        return null;
    }

    /// <summary>Distils raw IS-04 resources into the view DTOs used by the web interface.</summary>
    private static NmosNodeDetailDto ToDetail(NodeResources r)
    {
        // Flows and sources are indexed by id case-insensitively for the sender lookups below;
        // items without an id are skipped, and two with the same id would make ToDictionary throw.
        Dictionary<string, JsonObject> flowsById = r.Flows
            .Where(f => NmosJson.Str(f["id"]) != null)
            .ToDictionary(f => NmosJson.Str(f["id"])!, StringComparer.OrdinalIgnoreCase);
        Dictionary<string, JsonObject> sourcesById = r.Sources
            .Where(s => NmosJson.Str(s["id"]) != null)
            .ToDictionary(s => NmosJson.Str(s["id"])!, StringComparer.OrdinalIgnoreCase);
        // Missing text fields of the node's self resource default to empty strings so the view
        // never receives null labels.
        NmosNodeDetailDto detail = new NmosNodeDetailDto
        {
            BaseUrl = r.Node.BaseUrl,
            ApiVersion = r.Version,
            NodeId = NmosJson.Str(r.Self?["id"]) ?? "",
            Label = NmosJson.Str(r.Self?["label"]) ?? "",
            Description = NmosJson.Str(r.Self?["description"]) ?? "",
            Hostname = NmosJson.Str(r.Self?["hostname"]) ?? "",
            Version = NmosJson.Str(r.Self?["version"]) ?? "",
            Clocks = NmosJson.Items(r.Self?["clocks"]).Select((c) => new NmosClockDto
            {
                Name = NmosJson.Str(c["name"]) ?? "",
                RefType = NmosJson.Str(c["ref_type"]) ?? "",
                Gmid = NmosJson.Str(c["gmid"]),
                Locked = NmosJson.Bool(c["locked"]),
                Traceable = NmosJson.Bool(c["traceable"]),
                Version = NmosJson.Str(c["version"])
            }).ToList(),
            Interfaces = NmosJson.Items(r.Self?["interfaces"]).Select((i) => new NmosInterfaceDto
            {
                Name = NmosJson.Str(i["name"]) ?? "",
                ChassisId = NmosJson.Str(i["chassis_id"]),
                PortId = NmosJson.Str(i["port_id"])
            }).ToList(),
            Devices = r.Devices.Select((d) => new NmosDeviceDto
            {
                Id = NmosJson.Str(d["id"]) ?? "",
                Label = NmosJson.Str(d["label"]) ?? "",
                Description = NmosJson.Str(d["description"]) ?? "",
                Type = NmosJson.Str(d["type"]) ?? "",
                ControlTypes = NmosJson.Items(d["controls"]).Select((c) => NmosJson.Str(c["type"]) ?? "").ToList()
            }).ToList()
        };
        foreach (JsonObject sender in r.Senders)
        {
            // Each sender is joined to its flow, then the flow to its source; a missing link at
            // any step leaves the later fields null instead of failing.
            string? flowId = NmosJson.Str(sender["flow_id"]);
            JsonObject? flow = ((flowId != null) ? flowsById.GetValueOrDefault(flowId) : null);
            string? sourceId = NmosJson.Str(flow?["source_id"]);
            JsonObject? source = ((sourceId != null) ? sourcesById.GetValueOrDefault(sourceId) : null);
            JsonNode? sampleRate = flow?["sample_rate"];
            int? numerator = NmosJson.Int(sampleRate?["numerator"]);
            // A missing denominator defaults to 1, so a numerator alone is used as the rate.
            int denominator = NmosJson.Int(sampleRate?["denominator"]).GetValueOrDefault(1);
            // The channel count comes from the source's channels array, not from the flow.
            JsonArray? channels = source?["channels"] as JsonArray;
            detail.Senders.Add(new NmosSenderDto
            {
                NodeBaseUrl = r.Node.BaseUrl,
                Id = (NmosJson.Str(sender["id"]) ?? ""),
                Label = (NmosJson.Str(sender["label"]) ?? ""),
                Description = (NmosJson.Str(sender["description"]) ?? ""),
                DeviceId = (NmosJson.Str(sender["device_id"]) ?? ""),
                FlowId = flowId,
                Transport = (NmosJson.Str(sender["transport"]) ?? ""),
                Format = NmosJson.Str(flow?["format"]),
                MediaType = NmosJson.Str(flow?["media_type"]),
                SampleRate = ((numerator.HasValue && denominator != 0) ? numerator / denominator : null),
                BitDepth = NmosJson.Int(flow?["bit_depth"]),
                ChannelCount = channels?.Count,
                SubscriptionActive = NmosJson.Bool(sender["subscription"]?["active"]),
                SubscriptionReceiverId = NmosJson.Str(sender["subscription"]?["receiver_id"])
            });
        }
        foreach (JsonObject receiver in r.Receivers)
        {
            detail.Receivers.Add(new NmosReceiverDto
            {
                NodeBaseUrl = r.Node.BaseUrl,
                Id = (NmosJson.Str(receiver["id"]) ?? ""),
                Label = (NmosJson.Str(receiver["label"]) ?? ""),
                Description = (NmosJson.Str(receiver["description"]) ?? ""),
                DeviceId = (NmosJson.Str(receiver["device_id"]) ?? ""),
                Transport = (NmosJson.Str(receiver["transport"]) ?? ""),
                Format = NmosJson.Str(receiver["format"]),
                MediaTypes = NmosJson.Strings(receiver["caps"]?["media_types"]).ToList(),
                SubscriptionActive = NmosJson.Bool(receiver["subscription"]?["active"]),
                SubscriptionSenderId = NmosJson.Str(receiver["subscription"]?["sender_id"])
            });
        }
        // Senders and receivers are sorted by label case-insensitively for display.
        detail.Senders = detail.Senders.OrderBy((NmosSenderDto s) => s.Label, StringComparer.OrdinalIgnoreCase).ToList();
        detail.Receivers = detail.Receivers.OrderBy((NmosReceiverDto s) => s.Label, StringComparer.OrdinalIgnoreCase).ToList();
        return detail;
    }

    /// <summary>Extracts a human-readable message from an NMOS error response body.</summary>
    private static string NmosErrorMessage(int status, string body)
    {
        try
        {
            // NMOS error bodies are expected as JSON with "error" and optional "debug" fields.
            JsonNode? json = JsonNode.Parse(body);
            string? error = NmosJson.Str(json?["error"]);
            string? debug = NmosJson.Str(json?["debug"]);
            if (error != null)
            {
                // For example, status 400 with {"error":"Bad request","debug":"x"} gives "400: Bad
                // request (x)", and without debug gives "400: Bad request".
                return (debug != null) ? $"{status}: {error} ({debug})" : $"{status}: {error}";
            }
        }
        catch (System.Text.Json.JsonException)
        {
        }
        if (!string.IsNullOrWhiteSpace(body))
        {
            // Non-JSON text, or JSON without an "error" field, is shown raw after the status, such
            // as "500: oops".
            return $"{status}: {body}";
        }
        // With an empty or blank body, only the status is reported.
        return $"Node returned {status}.";
    }

    /// <summary>
    /// Immutable bundle of one parallel IS-04 load, carrying the node, API root and version
    /// together with the raw self object and each resource collection for ToDetail.
    /// </summary>
    private sealed record NodeResources(
        NmosNodeDirectory.KnownNode Node,
        string Root,
        string Version,
        JsonNode? Self,
        List<JsonObject> Devices,
        List<JsonObject> Sources,
        List<JsonObject> Flows,
        List<JsonObject> Senders,
        List<JsonObject> Receivers);
}
