/*
 * Request carrying one channel integer under tag 1.
 */
namespace DalbeRia.Requests
{
    using ProtoBuf;

    [ProtoContract]
    public class SetRadioChannelRequest : DeviceRequest
    {
        [ProtoMember(1)]
        public int channel;
    }
}
