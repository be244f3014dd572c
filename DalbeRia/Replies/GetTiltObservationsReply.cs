/*
 * Reply with two doubles, sighting_axis (tag 1) and trunion_axis (tag 2), beside the status.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class GetTiltObservationsReply : Reply
    {
        [ProtoMember(1)]
        public double sighting_axis;
        [ProtoMember(2)]
        public double trunion_axis;
    }
}
