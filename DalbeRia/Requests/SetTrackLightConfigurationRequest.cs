/*
 * Request carrying the light_state string under tag 1.
 */
namespace DalbeRia.Requests
{
    using ProtoBuf;

    [ProtoContract]
    public class SetTrackLightConfigurationRequest : DeviceRequest
    {
        [ProtoMember(1)]
        public string light_state;
    }
}
