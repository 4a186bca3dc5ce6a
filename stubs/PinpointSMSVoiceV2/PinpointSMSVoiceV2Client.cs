// Stand-in for the AWS End User Messaging SMS client (AWSSDK.PinpointSMSVoiceV2, not served here).
// Only what the server's AwsEndUserMessagingSender calls: the two constructors, SendTextMessageAsync
// and Dispose. The request goes out as the service's own: an AWS JSON 1.0 POST with the
// X-Amz-Target "PinpointSMSVoiceV2.SendTextMessage", signed with Signature V4 for "sms-voice".
// The endpoint is the one the AWS SDKs read from the environment (AWS_ENDPOINT_URL_PINPOINT_SMS_VOICE_V2,
// else AWS_ENDPOINT_URL), else the region's https://sms-voice.<region>.amazonaws.com, so a run points
// it at a listener on this machine.
using System.Net;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Amazon.PinpointSMSVoiceV2.Model;
using Amazon.Runtime;

namespace Amazon.PinpointSMSVoiceV2
{
    public sealed class AmazonPinpointSMSVoiceV2Client : IDisposable
    {
        private const string SigningName = "sms-voice";
        private const string Target = "PinpointSMSVoiceV2.SendTextMessage";

        private readonly AWSCredentials _credentials;
        private readonly RegionEndpoint _region;
        private readonly HttpClient _http = new();

        public AmazonPinpointSMSVoiceV2Client(RegionEndpoint region)
            : this(FallbackCredentialsFactory.GetCredentials(), region)
        {
        }

        public AmazonPinpointSMSVoiceV2Client(AWSCredentials credentials, RegionEndpoint region)
        {
            _credentials = credentials;
            _region = region;
        }

        public Uri Endpoint
        {
            get
            {
                var configured = Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_PINPOINT_SMS_VOICE_V2")
                                 ?? Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL");
                return new Uri(string.IsNullOrWhiteSpace(configured)
                    ? $"https://{SigningName}.{_region.SystemName}.amazonaws.com/"
                    : configured.TrimEnd('/') + "/");
            }
        }

        /// <summary>
        /// This sends once with no retry, unlike the AWS SDK, which by default retries throttling
        /// and server errors.
        /// </summary>
        public async Task<SendTextMessageResponse> SendTextMessageAsync(SendTextMessageRequest request, CancellationToken cancellationToken = default)
        {
            var body = new JsonObject { ["DestinationPhoneNumber"] = request.DestinationPhoneNumber };
            if (request.MessageBody != null) body["MessageBody"] = request.MessageBody;
            if (request.MessageType != null) body["MessageType"] = request.MessageType.Value;
            if (request.OriginationIdentity != null) body["OriginationIdentity"] = request.OriginationIdentity;
            if (request.ConfigurationSetName != null) body["ConfigurationSetName"] = request.ConfigurationSetName;
            var payload = body.ToJsonString();

            var endpoint = Endpoint;
            using var message = new HttpRequestMessage(HttpMethod.Post, endpoint);
            message.Content = new ByteArrayContent(Encoding.UTF8.GetBytes(payload));
            message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/x-amz-json-1.0");
            message.Headers.TryAddWithoutValidation("X-Amz-Target", Target);
            Sign(message, endpoint, payload, await _credentials.GetCredentialsAsync());

            HttpResponseMessage response;
            try
            {
                response = await _http.SendAsync(message, cancellationToken);
            }
            catch (HttpRequestException ex)
            {
                throw new AmazonClientException(ex.Message, ex);
            }

            using (response)
            {
                var text = await response.Content.ReadAsStringAsync(cancellationToken);
                var requestId = response.Headers.TryGetValues("x-amzn-RequestId", out var ids) ? ids.FirstOrDefault() : null;
                JsonNode? json = null;
                try { json = string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text); } catch (JsonException) { }

                if (!response.IsSuccessStatusCode)
                {
                    // AWS JSON errors: {"__type": "…#ValidationException", "message": "…"}.
                    var type = json?["__type"]?.GetValue<string>() ?? response.StatusCode.ToString();
                    var code = type.Contains('#') ? type[(type.LastIndexOf('#') + 1)..] : type;
                    var error = json?["message"]?.GetValue<string>() ?? json?["Message"]?.GetValue<string>() ?? text;
                    // This always throws the base AmazonServiceException. The AWS SDK throws the
                    // modelled type for the error code, such as ValidationException.
                    throw new AmazonServiceException(error, null,
                        (int)response.StatusCode >= 500 ? ErrorType.Receiver : ErrorType.Sender, code, requestId, response.StatusCode);
                }

                return new SendTextMessageResponse
                {
                    MessageId = json?["MessageId"]?.GetValue<string>(),
                    HttpStatusCode = response.StatusCode,
                };
            }
        }

        /// <summary>Signature Version 4 over the headers this request carries.</summary>
        private void Sign(HttpRequestMessage message, Uri endpoint, string payload, ImmutableCredentials credentials)
        {
            var now = DateTime.UtcNow;
            var amzDate = now.ToString("yyyyMMddTHHmmssZ");
            var date = now.ToString("yyyyMMdd");
            var host = endpoint.IsDefaultPort ? endpoint.Host : endpoint.Host + ":" + endpoint.Port;
            var payloadHash = Hex(SHA256.HashData(Encoding.UTF8.GetBytes(payload)));

            var headers = new SortedDictionary<string, string>(StringComparer.Ordinal)
            {
                ["content-type"] = "application/x-amz-json-1.0",
                ["host"] = host,
                ["x-amz-date"] = amzDate,
                ["x-amz-target"] = Target,
            };
            if (credentials.UseToken) headers["x-amz-security-token"] = credentials.Token;

            var signedHeaders = string.Join(";", headers.Keys);
            var canonical = "POST\n" + endpoint.AbsolutePath + "\n\n"
                            + string.Concat(headers.Select(h => h.Key + ":" + h.Value + "\n")) + "\n"
                            + signedHeaders + "\n" + payloadHash;
            var scope = $"{date}/{_region.SystemName}/{SigningName}/aws4_request";
            var toSign = "AWS4-HMAC-SHA256\n" + amzDate + "\n" + scope + "\n" + Hex(SHA256.HashData(Encoding.UTF8.GetBytes(canonical)));

            var key = Hmac(Encoding.UTF8.GetBytes("AWS4" + credentials.SecretKey), date);
            key = Hmac(key, _region.SystemName);
            key = Hmac(key, SigningName);
            key = Hmac(key, "aws4_request");
            var signature = Hex(Hmac(key, toSign));

            message.Headers.TryAddWithoutValidation("X-Amz-Date", amzDate);
            if (credentials.UseToken) message.Headers.TryAddWithoutValidation("X-Amz-Security-Token", credentials.Token);
            message.Headers.TryAddWithoutValidation("Authorization",
                $"AWS4-HMAC-SHA256 Credential={credentials.AccessKey}/{scope}, SignedHeaders={signedHeaders}, Signature={signature}");
        }

        private static byte[] Hmac(byte[] key, string data) => HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(data));

        private static string Hex(byte[] bytes) => Convert.ToHexString(bytes).ToLowerInvariant();

        public void Dispose() => _http.Dispose();
    }

    /// <summary>The message types the service takes.</summary>
    public sealed class MessageType : ConstantClass
    {
        public static readonly MessageType TRANSACTIONAL = new("TRANSACTIONAL");
        public static readonly MessageType PROMOTIONAL = new("PROMOTIONAL");

        public MessageType(string value) : base(value)
        {
        }
    }
}

namespace Amazon.PinpointSMSVoiceV2.Model
{
    public class SendTextMessageRequest : AmazonWebServiceRequest
    {
        public string? DestinationPhoneNumber { get; set; }
        public string? MessageBody { get; set; }
        public MessageType? MessageType { get; set; }
        public string? OriginationIdentity { get; set; }
        public string? ConfigurationSetName { get; set; }
    }

    public class SendTextMessageResponse : AmazonWebServiceResponse
    {
        public string? MessageId { get; set; }
    }
}
