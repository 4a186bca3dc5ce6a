/*
 * Runs a two-sided link test. Each core gets its own copy of the plan carrying its role. Both
 * cores' update streams are merged through one channel, and each step is released only once both
 * sides report ready for it. Results from either side are then sent to the report builder. An
 * Admin cancellation ends the session as Cancelled. A timeout, an RPC error or a side's error or
 * early end becomes a failure message; both cores are told to cancel, and whatever results exist
 * are still reported.
 */
using System.Threading.Channels;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using ValbeLia.Protos;

namespace ValbeLia.Services.LinkTest;

public static class LinkTestRunner
{
    /// <summary>
    /// Any role other than Source is named "destination".
    /// </summary>
    public static string SideName(LinkTestRole role) =>
        role == LinkTestRole.Source ? "source" : "destination";

    public static async Task RunAsync(
        LinkTestSession session,
        ILinkTestSide source,
        ILinkTestSide destination,
        Func<BuildLinkTestReportRequest, CancellationToken, Task<BuildLinkTestReportResponse>> buildReport,
        TimeSpan timeout
    )
    {
        var token = session.Cancellation.Token;
        // Linked so that either the session's cancellation or the timeout stops the run; the catch
        // filters below tell the two apart by checking the session token.
        using var timeoutCts = CancellationTokenSource.CreateLinkedTokenSource(token);
        timeoutCts.CancelAfter(timeout);
        var run = timeoutCts.Token;

        var sides = new Dictionary<LinkTestRole, ILinkTestSide>
        {
            [LinkTestRole.Source] = source,
            [LinkTestRole.Destination] = destination,
        };
        var plan = session.Plan;
        string? failure = null;

        List<LinkTestStepResult> sourceResults;
        List<LinkTestStepResult> destinationResults;
        try
        {
            foreach (var (role, side) in sides)
            {
                // The clone keeps session.Plan free of a role, since the unchanged plan is what
                // goes into the report request.
                var perSide = plan.Clone();
                perSide.Role = role;
                await side.SendAsync(new LinkTestCommand { Plan = perSide }, run);
            }

            // Unbounded, so pumps never wait on the single reader loop.
            var updates = Channel.CreateUnbounded<(LinkTestRole Role, LinkTestUpdate? Update, string? Error)>();
            var pumps = sides.Select(kv => Pump(kv.Key, kv.Value, updates.Writer, run)).ToList();

            var accepted = new HashSet<LinkTestRole>();
            var finished = new HashSet<LinkTestRole>();
            var ready = new Dictionary<uint, HashSet<LinkTestRole>>();
            var ended = 0;
            // Stops once both sides finish, both streams end, or a failure is recorded. One stream
            // ending early sets a failure, so the loop never waits for the second end marker.
            while (finished.Count < 2 && ended < 2 && failure is null)
            {
                var (role, update, error) = await updates.Reader.ReadAsync(run);
                if (update is null)
                {
                    ended++;
                    // An end marker after Finished is normal; one before it means the side quit
                    // mid-test.
                    if (!finished.Contains(role))
                    {
                        failure = error is null
                            ? $"The {SideName(role)} core ended the test before it finished."
                            : $"The {SideName(role)} core's test stream broke off: {error}";
                    }
                    continue;
                }

                switch (update.UpdateCase)
                {
                    case LinkTestUpdate.UpdateOneofCase.Accepted:
                        accepted.Add(role);
                        // The source's step list wins; the destination's list is used only while
                        // no steps are set yet.
                        if (role == LinkTestRole.Source || session.Read(s => s.Steps.Count) == 0)
                        {
                            session.SetSteps(update.Accepted.Steps);
                        }
                        if (accepted.Count == 2)
                        {
                            session.SetState(LinkTestState.Running);
                        }
                        break;

                    case LinkTestUpdate.UpdateOneofCase.Ready:
                        var step = update.Ready.Step;
                        // Readiness is tracked per step number. For example, the source is ready
                        // for step 3, and then the destination becomes ready for step 3. At that
                        // point the count reaches 2, and Go for step 3 is sent to both sides.
                        if (!ready.TryGetValue(step, out var who))
                        {
                            ready[step] = who = [];
                        }
                        who.Add(role);
                        if (who.Count == 2)
                        {
                            session.SetCurrentStep(step);
                            foreach (var side in sides.Values)
                            {
                                await side.SendAsync(new LinkTestCommand { Go = new LinkTestGo { Step = step } }, run);
                            }
                        }
                        break;

                    case LinkTestUpdate.UpdateOneofCase.Progress:
                        session.SetProgress(role, update.Progress);
                        break;

                    case LinkTestUpdate.UpdateOneofCase.Result:
                        session.AddResult(role, update.Result);
                        break;

                    case LinkTestUpdate.UpdateOneofCase.Finished:
                        finished.Add(role);
                        break;

                    case LinkTestUpdate.UpdateOneofCase.Error:
                        failure = $"The {SideName(role)} core stopped the test: {update.Error.Message}";
                        break;
                }
            }
        }
        catch (OperationCanceledException) when (token.IsCancellationRequested)
        {
            // Reached only when the session token itself was cancelled; no report is built.
            await CancelBoth(sides.Values, "Cancelled in Admin");
            session.End(LinkTestState.Cancelled);
            return;
        }
        catch (OperationCanceledException)
        {
            // The session token was not cancelled, so the timeout fired.
            failure = "The test took too long and was stopped.";
        }
        catch (RpcException e)
        {
            failure = $"A core refused the test ({e.StatusCode}: {e.Status.Detail}).";
        }

        if (failure is not null)
        {
            // Both cores are told to stop; results gathered before the failure are kept and
            // reported below.
            await CancelBoth(sides.Values, failure);
        }

        (sourceResults, destinationResults) = session.Read(s => (s.SourceResults.ToList(), s.DestinationResults.ToList()));
        // Only a run with no results at all from either side fails outright.
        if (sourceResults.Count == 0 && destinationResults.Count == 0)
        {
            session.End(LinkTestState.Failed, failure ?? "Neither core reported a result.");
            return;
        }

        session.SetState(LinkTestState.Reporting);
        try
        {
            var request = new BuildLinkTestReportRequest { Plan = plan, Save = true };
            request.SourceResults.AddRange(sourceResults);
            request.DestinationResults.AddRange(destinationResults);
            // CancellationToken.None lets the report be built even after the run token has timed
            // out.
            var response = await buildReport(request, CancellationToken.None);
            if (!string.IsNullOrWhiteSpace(response.Error))
            {
                session.End(LinkTestState.Failed, failure ?? $"The report couldn't be made: {response.Error}");
            }
            else
            {
                // With a failure but some results, the session ends Partial and keeps the report
                // together with the message.
                session.End(
                    failure is null ? LinkTestState.Completed : LinkTestState.Partial,
                    failure,
                    response.Report
                );
            }
        }
        catch (Exception e) when (e is RpcException or OperationCanceledException)
        {
            // An earlier run failure message takes precedence over the report error.
            session.End(LinkTestState.Failed, failure ?? $"The report couldn't be made ({e.Message}).");
        }
    }

    private static async Task Pump(
        LinkTestRole role,
        ILinkTestSide side,
        ChannelWriter<(LinkTestRole, LinkTestUpdate?, string?)> writer,
        CancellationToken cancellationToken
    )
    {
        string? error = null;
        try
        {
            await foreach (var update in side.Updates(cancellationToken))
            {
                await writer.WriteAsync((role, update, null), cancellationToken);
            }
        }
        catch (OperationCanceledException)
        {
            // No end marker is written here; the reader shares this token, so it is cancelled too
            // and waits for nothing.
            return;
        }
        catch (RpcException e) when (e.StatusCode == StatusCode.Cancelled && cancellationToken.IsCancellationRequested)
        {
            return;
        }
        catch (Exception e)
        {
            error = e is RpcException rpc ? $"{rpc.StatusCode}: {rpc.Status.Detail}" : e.Message;
        }

        // The end marker carries either no error or a formatted one. On this unbounded channel
        // TryWrite does not wait.
        writer.TryWrite((role, null, error));
    }

    private static async Task CancelBoth(IEnumerable<ILinkTestSide> sides, string reason)
    {
        foreach (var side in sides)
        {
            try
            {
                // Each side gets its own three-second limit, separate from the run token, which
                // may already be cancelled; errors are swallowed so the other side is still told.
                using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(3));
                await side.SendAsync(new LinkTestCommand { Cancel = new LinkTestCancel { Reason = reason } }, cts.Token);
            }
            catch
            {
                // best effort
            }
        }
    }
}
