/*
 * Wraps the automation gRPC client on one shared channel. Each method builds a request, passes the
 * optional caller tag through UserData, awaits the unary call and copies the repeated response
 * fields into Lists. RpcExceptions go to the base class handler, which logs the status and detail
 * before the exception propagates, so callers see every failure as an exception.
 * DescribeGrpcServer sets its own deadline from the request's connection timeout.
 * StreamAutomationEvents returns the open server stream instead of awaiting a result.
 */
namespace ValbeLia.Services;

using ValbeLia.Protos;
using Grpc.Core;
using Grpc.Net.Client;
using Google.Protobuf.WellKnownTypes;

public class AutomationRulesGrpcService : BaseGrpcService
{
    private readonly ValbeLia.Protos.AutomationService.AutomationServiceClient _client;

    public AutomationRulesGrpcService(GrpcChannel channel) : base(channel)
    {
        _client = new ValbeLia.Protos.AutomationService.AutomationServiceClient(_channel);
    }

    public async Task<(List<AutomationActionStatus>, List<uint>)> AddAutomationRules(List<AutomationRule> rules, int userData = 0)
    {
        var request = new AddAutomationRulesRequest
        {
            UserData = userData
        };

        // AddRange appends the caller's rules to the repeated field, so an empty list sends a
        // request that carries no rules.
        request.Rules.AddRange(rules);

        try
        {
            var response = await _client.AddAutomationRulesAsync(request);
            // The per-rule statuses and the server-assigned rule ids come back as two separate
            // Lists, each built from its own repeated field of the response.
            return (response.Status.ToList(), response.AssignedRuleIds.ToList());
        }
        catch (Grpc.Core.RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    public async Task<List<AutomationActionStatus>> RemoveAutomationRules(List<uint> ruleIds, int userData = 0)
    {
        var request = new RemoveAutomationRulesRequest
        {
            UserData = userData
        };

        request.RuleIds.AddRange(ruleIds);

        try
        {
            var response = await _client.RemoveAutomationRulesAsync(request);
            return response.Status.ToList();
        }
        catch (Grpc.Core.RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    public async Task<List<AutomationActionStatus>> UpdateAutomationRules(List<AutomationRule> rules, int userData = 0)
    {
        var request = new UpdateAutomationRulesRequest
        {
            UserData = userData
        };

        request.Rules.AddRange(rules);

        try
        {
            var response = await _client.UpdateAutomationRulesAsync(request);
            return response.Status.ToList();
        }
        catch (Grpc.Core.RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    public async Task<List<AutomationRule>> GetAutomationRules()
    {
        try
        {
            // The request is the well-known Empty message, so unlike the other calls this one
            // carries no UserData tag.
            var response = await _client.GetAutomationRulesAsync(new Empty());
            return response.Rules.ToList();
        }
        catch (Grpc.Core.RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    public async Task<AutomationRule> GetAutomationRule(uint ruleId, int userData = 0)
    {
        var request = new GetAutomationRuleRequest
        {
            UserData = userData,
            RuleId = ruleId
        };

        try
        {
            var response = await _client.GetAutomationRuleAsync(request);
            // Rule is returned as is; in protobuf C# a message-typed property is null when the
            // server leaves it unset.
            return response.Rule;
        }
        catch (Grpc.Core.RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    public async Task<AutomationActionStatus> SetAutomationRuleEnabled(uint ruleId, bool enabled, int userData = 0)
    {
        var request = new SetAutomationRuleEnabledRequest
        {
            UserData = userData,
            RuleId = ruleId,
            Enabled = enabled
        };

        try
        {
            var response = await _client.SetAutomationRuleEnabledAsync(request);
            // Only the single status of the toggle is returned; the updated rule itself is not
            // fetched.
            return response.Status;
        }
        catch (Grpc.Core.RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    public async Task<AutomationActionStatus> TriggerAutomationRule(uint ruleId, int userData = 0)
    {
        var request = new TriggerAutomationRuleRequest
        {
            UserData = userData,
            RuleId = ruleId
        };

        try
        {
            var response = await _client.TriggerAutomationRuleAsync(request);
            return response.Status;
        }
        catch (Grpc.Core.RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    public async Task<DescribeGrpcServerResponse> DescribeGrpcServer(DescribeGrpcServerRequest request)
    {
        try
        {
            // The lifted comparison is false when Connection is null, so a missing connection and
            // a non-positive TimeoutMs both fall back to 5000 ms.
            var timeoutMs = request.Connection?.TimeoutMs > 0 ? request.Connection.TimeoutMs : 5000;
            // The deadline allows three timeouts plus 5 seconds. For example, TimeoutMs 2000 gives
            // 11000 ms, and the 5000 default gives 20000 ms.
            return await _client.DescribeGrpcServerAsync(
                request,
                deadline: DateTime.UtcNow.AddMilliseconds(timeoutMs * 3 + 5000));
        }
        catch (Grpc.Core.RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    public AsyncServerStreamingCall<StreamAutomationEventsResponse> StreamAutomationEvents()
    {
        try
        {
            // Returns the started call without reading it. The caller owns the
            // AsyncServerStreamingCall and must dispose it, and errors raised while reading
            // ResponseStream surface there, outside this catch.
            return _client.StreamAutomationEvents(new Empty());
        }
        catch (Grpc.Core.RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }
}
