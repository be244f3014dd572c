/*
 * Reply with ha and va doubles, which default to 0; sd is nullable, so it can be null.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class MeasureReply : Reply
    {
        [ProtoMember(2)]
        public double ha;
        [ProtoMember(3)]
        public double va;
        [ProtoMember(4)]
        public double? sd;
    }
}
