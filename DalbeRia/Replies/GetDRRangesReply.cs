/*
 * Reply carrying minimum_range and maximum_range doubles as tags 1 and 2, beside the inherited
 * status.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class GetDRRangesReply : Reply
    {
        [ProtoMember(1)]
        public double minimum_range;
        [ProtoMember(2)]
        public double maximum_range;
    }
}
