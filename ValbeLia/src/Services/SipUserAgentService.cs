using Grpc.Core;
using Grpc.Net.Client;
using ValbeLia.Protos;

namespace ValbeLia.Services
{
    /// <summary>
    /// Service class for interacting with the SIP User Agent service through gRPC.
    /// </summary>
    public class SipUserAgentService : BaseGrpcService
    {
        private readonly Protos.SipUserAgentService.SipUserAgentServiceClient _client;

        /// <summary>
        /// Constructor for the SipUserAgentService class.
        /// </summary>
        /// <param name="channel">The gRPC channel.</param>
        public SipUserAgentService(GrpcChannel channel) : base(channel) {
            // Protos is named in full because this class has the same name as the generated
            // service, and without it the name would point back to this class.
            _client = new Protos.SipUserAgentService.SipUserAgentServiceClient(_channel);
        }

        /// <summary>
        /// Adds multiple SIP accounts.
        /// </summary>
        /// <param name="accounts">List of SIP accounts to add.</param>
        public async Task<List<AudioActionStatus>> AddSipAccounts(List<SipAccount> accounts, int userData)
        {
            var request = new AddSipAccountsRequest { UserData = userData }; // Setting user data.
            // Every account goes into one request, so one call returns a status list for the whole
            // batch. An empty list still sends a request with no accounts.
            request.Accounts.AddRange(accounts); // Adding accounts to the request.
            try
            {
                var response = await _client.AddSipAccountsAsync(request);
                // The statuses come back as the core sends them, and each failure is a status in
                // the list, not an exception. Only transport or server errors reach the catch.
                return response.Status.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        /// <summary>
        /// Remove multiple SIP accounts.
        /// </summary>
        /// <param name="sessionIds">List of session IDs to remove.</param>
        public async Task<List<AudioActionStatus>> RemoveSipAccounts(List<uint> sessionIds, int userData)
        {
            var request = new RemoveSipAccountsRequest { UserData = userData }; // Setting user data.
            // The session ids are the ones the core returned for the accounts. The method called
            // is the singular RemoveSipAccount, and it still takes the whole list.
            request.SessionIds.AddRange(sessionIds); // Setting session IDs for removal.
            try
            {
                var response = await _client.RemoveSipAccountAsync(request);
                return response.Status.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        /// <summary>
        /// Get a list of SIP accounts.
        /// </summary>
        /// <returns>A list of SIP accounts.</returns>
        public async Task<List<SipAccount>> GetSipAccounts(int userData)
        {
            var request = new GetSipAccountsRequest { UserData = userData }; // Setting user data.
            try
            {
                var response = await _client.GetSipAccountsAsync(request);
                return response.Accounts.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        /// <summary>
        /// Function to initiate a call.
        /// </summary>
        /// <param name="sessionId">The session ID associated with the call.</param>
        /// <param name="destinationUri">The URI of the destination host to call.</param>
        public async Task<AudioActionStatus> MakeCall(uint sessionId, string destinationUri, int userData)
        {
            // The userData value is passed through unchanged on every request in this class, and
            // this wrapper never reads it.
            var request = new MakeCallRequest { UserData = userData, SessionId = sessionId, DestinationUri = destinationUri };
            try
            {
                var response = await _client.MakeCallAsync(request);
                return response.Status;
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        /// <summary>
        /// Function to end an ongoing call.
        /// </summary>
        /// <param name="sessionId">The session ID of the call.</param>
        public async Task<AudioActionStatus> EndCall(uint sessionId, int userData)
        {
            var request = new EndCallRequest { UserData = userData, SessionId = sessionId };
            try
            {
                var response = await _client.EndCallAsync(request);
                return response.Status;
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        /// <summary>
        /// Function to send a DTMF (Dual-Tone Multi-Frequency) key during an ongoing call.
        /// </summary>
        /// <param name="sessionId">The session ID of the call.</param>
        /// <param name="dtmfKey">The DTMF key to send.</param>
        public async Task<AudioActionStatus> SendDTMF(uint sessionId, string dtmfKey, int userData)
        {
            // The key is passed as a string and is not checked here, so any check on the key is up
            // to the core.
            var request = new SendDTMFRequest { UserData = userData, SessionId = sessionId, DtmfKey = dtmfKey };
            try
            {
                var response = await _client.SendDTMFAsync(request);
                return response.Status;
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        /// <summary>
        /// Function to add channels to an ongoing SIP call.
        /// </summary>
        /// <param name="associations">List of SIP call channel associations.</param>
        public async Task<List<AudioActionStatus>> AddChannelsToSipCall(List<SipCallChannelAssociation> associations, int userData)
        {
            var request = new AddChannelsToSipCallRequest { UserData = userData }; // Setting user data.
            // The add, remove and adjust-level methods all take the same association type, and
            // each sends the whole list in one request.
            request.Associations.AddRange(associations); // Setting SIP call channel associations.
            try
            {
                var response = await _client.AddChannelsToSipCallAsync(request);
                return response.Status.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        /// <summary>
        /// Function to remove channels from an ongoing SIP call.
        /// </summary>
        /// <param name="associations">List of SIP call channel associations.</param>
        public async Task<List<AudioActionStatus>> RemoveChannelsFromSipCall(List<SipCallChannelAssociation> associations, int userData)
        {
            var request = new RemoveChannelsFromSipCallRequest { UserData = userData }; // Setting user data.
            request.Associations.AddRange(associations); // Setting SIP call channel associations.
            try
            {
                var response = await _client.RemoveChannelsFromSipCallAsync(request);
                return response.Status.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        /// <summary>
        /// Function to adjust the level of channels to an ongoing SIP call.
        /// </summary>
        /// <param name="associations">List of SIP call channel associations.</param>
        public async Task<List<AudioActionStatus>> AdjustLevelOfChannelsToSipCall(List<SipCallChannelAssociation> associations, int userData)
        {
            var request = new AdjustLevelOfChannelsToSipCallRequest { UserData = userData }; // Setting user data.
            request.Associations.AddRange(associations); // Setting SIP call channel associations.
            try
            {
                var response = await _client.AdjustLevelOfChannelsToSipCallAsync(request);
                return response.Status.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        /// <summary>
        /// Function to answer an incoming call.
        /// </summary>
        /// <param name="sessionId">The session ID associated with the incoming call.</param>
        /// <param name="callId">The ID of the incoming call.</param>
        public async Task<AudioActionStatus> AnswerCall(uint sessionId, string callId, int userData)
        {
            var request = new AnswerCallRequest { UserData = userData, SessionId = sessionId, CallId = callId };
            try
            {
                var response = await _client.AnswerCallAsync(request);
                return response.Status;
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        /// <summary>
        /// Function to listen for incoming calls.
        /// </summary>
        /// <returns>An asynchronous server streaming call containing incoming call notifications.</returns>
        public AsyncServerStreamingCall<IncomingCallNotification> ListenForIncomingCalls(int userData, CallOptions? options = null)
        {
            // When options is null, the default CallOptions is used, which has no deadline and no
            // cancellation token. The caller owns the returned call and must dispose it or cancel
            // it to stop listening.
            return _client.ListenForIncomingCalls(new ListenForIncomingCallsRequest { UserData = userData }, options ?? default);
        }

        /// <summary>
        /// Function to listen for SIP status updates.
        /// </summary>
        /// <returns>An asynchronous server streaming call containing SIP status updates.</returns>
        public AsyncServerStreamingCall<SipStatusUpdate> ListenForSipStatus(int userData, CallOptions? options = null)
        {
            // Nothing is caught here, so errors show up only when the caller reads from the
            // stream.
            return _client.ListenForSipStatus(new ListenForSipStatusRequest { UserData = userData }, options ?? default);
        }

        /// <summary>
        /// Function to listen for DTMF events.
        /// </summary>
        /// <returns>An asynchronous server streaming call containing DTMF events.</returns>
        public AsyncServerStreamingCall<DtmfEvent> ListenForDtmf(int userData, CallOptions? options = null)
        {
            // This works the same way as the other listeners, and the stream stays open until it
            // is cancelled, disposed, or closed by the core.
            return _client.ListenForDtmf(new ListenForDtmfRequest { UserData = userData }, options ?? default);
        }
    }
}
