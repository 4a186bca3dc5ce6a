using Google.Protobuf;
using Grpc.Core;
using Grpc.Net.Client;
using ValbeLia.Protos;

namespace ValbeLia.Services.Updates
{
    /// <summary>
    /// Client for the core's update service, built on a channel supplied by the caller and kept in
    /// the base class. A core without the service answers Unimplemented, which the caller handles.
    /// </summary>
    public class UpdateGrpcService : BaseGrpcService
    {
        private readonly UpdateService.UpdateServiceClient _client;

        public UpdateGrpcService(GrpcChannel channel) : base(channel)
        {
            _client = new UpdateService.UpdateServiceClient(_channel);
        }

        /// <summary>
        /// Whether the core can update itself, how it runs and which package it takes.
        /// </summary>
        public async Task<GetUpdateCapabilityResponse> GetCapability(CancellationToken cancellationToken)
        {
            return await _client.GetUpdateCapabilityAsync(new GetUpdateCapabilityRequest { UserData = 0 },
                cancellationToken: cancellationToken);
        }

        /// <summary>
        /// Streams the package as messages of up to 256 KiB. The signed manifest, the version, the
        /// file name and the downgrade flag ride only on the first message, so the core can check
        /// the package against the manifest. Progress reports the bytes sent so far.
        /// </summary>
        public async Task<UploadUpdatePackageResponse> Upload(SignedManifest manifest, string version, string fileName,
            bool allowDowngrade, Stream content, IProgress<long>? progress, CancellationToken cancellationToken)
        {
            using var call = _client.UploadUpdatePackage(cancellationToken: cancellationToken);

            var buffer = new byte[256 * 1024];
            var first = true;
            long sent = 0;

            while (true)
            {
                var read = await content.ReadAsync(buffer, cancellationToken);
                // The first message always goes out, so the core gets the manifest even for an
                // empty package.
                if (read <= 0 && !first)
                    break;

                var message = new UploadUpdatePackageRequest { Data = ByteString.CopyFrom(buffer, 0, read) };
                if (first)
                {
                    message.Manifest = ByteString.CopyFrom(manifest.Bytes);
                    message.ManifestSignature = manifest.Signature;
                    message.Version = version;
                    message.FileName = fileName;
                    message.AllowDowngrade = allowDowngrade;
                }

                await call.RequestStream.WriteAsync(message, cancellationToken);
                first = false;
                sent += read;
                progress?.Report(sent);

                if (read == 0)
                    break;
            }

            await call.RequestStream.CompleteAsync();
            return await call.ResponseAsync;
        }

        /// <summary>
        /// Starts the installer for a package that Upload staged.
        /// </summary>
        public async Task<ApplyUpdateResponse> Apply(string packageId, CancellationToken cancellationToken)
        {
            return await _client.ApplyUpdateAsync(new ApplyUpdateRequest { UserData = 0, PackageId = packageId },
                cancellationToken: cancellationToken);
        }

        public async Task<GetUpdateStatusResponse> GetStatus(CancellationToken cancellationToken)
        {
            return await _client.GetUpdateStatusAsync(new GetUpdateStatusRequest { UserData = 0 },
                cancellationToken: cancellationToken);
        }
    }
}
