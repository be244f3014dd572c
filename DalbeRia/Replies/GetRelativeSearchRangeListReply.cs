/*
 * Reply with four doubles, tags 1 to 4: horizontal minimum, horizontal maximum, vertical minimum,
 * vertical maximum, in that order.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class GetRelativeSearchRangeListReply : Reply
    {
        [ProtoMember(1)]
        public double horizontal_angle_minimum;
        [ProtoMember(2)]
        public double horizontal_angle_maximum;
        [ProtoMember(3)]
        public double vertical_angle_minimum;
        [ProtoMember(4)]
        public double vertical_angle_maximum;
    }
}
