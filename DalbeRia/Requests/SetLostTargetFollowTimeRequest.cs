/*
 * Request carrying one follow_time double under tag 1.
 */
namespace DalbeRia.Requests
{
    using ProtoBuf;

    [ProtoContract]
    public class SetLostTargetFollowTimeRequest : DeviceRequest
    {
        [ProtoMember(1)]
        public double follow_time;
    }
}
