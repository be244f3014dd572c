/*
 * Request with minimum_range and maximum_range doubles (tags 1 and 2) and an int use_weak_signal
 * (tag 3).
 */
namespace DalbeRia.Requests
{
    using ProtoBuf;

    [ProtoContract]
    public class SetDRRangesRequest : DeviceRequest
    {
        [ProtoMember(1)]
        public double minimum_range;
        [ProtoMember(2)]
        public double maximum_range;
        [ProtoMember(3)]
        public int use_weak_signal;
    }
}
