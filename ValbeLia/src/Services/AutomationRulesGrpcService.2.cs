/*
 * Wraps the core's automation gRPC service. Unary calls add, update, remove, read, enable or
 * disable, and trigger rules, and automation events arrive through a server stream. Each request
 * copies the caller's userData, which defaults to zero, into its UserData field, except the two
 * calls that send Empty. List results are copied out of the response's repeated fields into new
 * Lists. An RpcException raised when a call starts is logged and rethrown through the base class.
 */
using ValbeLia.Protos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ValbeLia.Services
{
    public class AutomationRulesGrpcService : BaseGrpcService
    {
        private readonly AutomationService.AutomationServiceClient _client;

        public AutomationRulesGrpcService(Grpc.Net.Client.GrpcChannel channel) : base(channel)
        {
            _client = new AutomationService.AutomationServiceClient(_channel);
        }

        public async Task<(List<Protos.AutomationActionStatus> Status, List<uint> AssignedRuleIds)> AddAutomationRules(List<Protos.AutomationRule> rules, int userData = 0)
        {
            var request = new AddAutomationRulesRequest { UserData = userData };
            // AddRange copies the rules into the request's repeated field. An empty list sends a
            // request with no rules.
            request.Rules.AddRange(rules);

            try
            {
                var response = await _client.AddAutomationRulesAsync(request);
                // Both lists are copied out as the server sent them, and this code does not check
                // them against the input for length or order.
                return (response.Status.ToList(), response.AssignedRuleIds.ToList());
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<List<Protos.AutomationActionStatus>> RemoveAutomationRules(List<uint> ruleIds, int userData = 0)
        {
            var request = new RemoveAutomationRulesRequest { UserData = userData };
            // Rules are identified only by their numeric ids.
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

        public async Task<List<Protos.AutomationActionStatus>> UpdateAutomationRules(List<Protos.AutomationRule> rules, int userData = 0)
        {
            var request = new UpdateAutomationRulesRequest { UserData = userData };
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

        public async Task<List<Protos.AutomationRule>> GetAutomationRules()
        {
            try
            {
                var response = await _client.GetAutomationRulesAsync(new Google.Protobuf.WellKnownTypes.Empty());
                return response.Rules.ToList();
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<Protos.AutomationRule> GetAutomationRule(uint ruleId, int userData = 0)
        {
            var request = new GetAutomationRuleRequest { UserData = userData, RuleId = ruleId };
            try
            {
                var response = await _client.GetAutomationRuleAsync(request);
                // In the C# protobuf classes, a message field that the server leaves unset reads
                // as null, so callers may get null here rather than an exception.
                return response.Rule;
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<Protos.AutomationActionStatus> SetAutomationRuleEnabled(uint ruleId, bool enabled, int userData = 0)
        {
            var request = new SetAutomationRuleEnabledRequest { UserData = userData, RuleId = ruleId, Enabled = enabled };
            try
            {
                var response = await _client.SetAutomationRuleEnabledAsync(request);
                // Returns the single status taken from the response rather than the response
                // message.
                return response.Status;
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<Protos.AutomationActionStatus> TriggerAutomationRule(uint ruleId, int userData = 0)
        {
            var request = new TriggerAutomationRuleRequest { UserData = userData, RuleId = ruleId };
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

        public Grpc.Core.AsyncServerStreamingCall<Protos.StreamAutomationEventsResponse> StreamAutomationEvents()
        {
            try
            {
                // Starting a server-streaming call returns at once, and errors from the server
                // surface later while the caller reads ResponseStream, outside this try block. The
                // caller owns the returned call and disposes it to end the stream.
                return _client.StreamAutomationEvents(new Google.Protobuf.WellKnownTypes.Empty());
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }
    }
}
