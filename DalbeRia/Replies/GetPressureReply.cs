/*
 * Reply pairing a supported flag (tag 1) with a pressure double (tag 2).
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class GetPressureReply : Reply
    {
        [ProtoMember(1)]
        public bool supported;
        [ProtoMember(2)]
        public double pressure;
    }
}
