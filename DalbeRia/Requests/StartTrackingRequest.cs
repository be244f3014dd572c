/*
 * Request carrying one tracking_mode integer under tag 1.
 */
namespace DalbeRia.Requests
{
    using ProtoBuf;

    [ProtoContract]
    public class StartTrackingRequest : DeviceRequest
    {
        [ProtoMember(1)]
        public int tracking_mode;
    }
}
