/*
 * Reply carrying minimum_time and maximum_time doubles under tags 1 and 2, plus the inherited
 * status.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class GetLostTargetFollowTimesReply : Reply
    {
        [ProtoMember(1)]
        public double minimum_time;
        [ProtoMember(2)]
        public double maximum_time;
    }
}
