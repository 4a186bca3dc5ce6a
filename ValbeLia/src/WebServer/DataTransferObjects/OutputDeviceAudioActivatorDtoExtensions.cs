/*
 * Turns protobuf output-device activators into DTOs, keeping list order; each activator's channel
 * activators go through their own list ToDto overload.
 */
namespace ValbeLia.WebServer.DataTransferObjects
{
    public static class OutputDeviceAudioActivatorDtoExtensions
    {
        public static List<OutputDeviceAudioActivatorDto> ToDto(this List<Protos.OutputDeviceAudioActivator> activators)
        {
            // A null list throws from Select, while an empty list yields an empty list.
            return activators.Select(a => a.ToDto()).ToList();
        }

        public static OutputDeviceAudioActivatorDto ToDto(this Protos.OutputDeviceAudioActivator activator)
        {
            return new OutputDeviceAudioActivatorDto
            {
                DeviceId = activator.DeviceId,
                ChannelActivators = activator.ChannelActivators.ToDto()
            };
        }
    }
}
