/*
 * Reply wrapping one nested PowerSourceInfo message under tag 1.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;
    using DalbeRia.Data;

    [ProtoContract]
    public class GetPowerSourceReply : Reply
    {
        [ProtoMember(1)]
        public PowerSourceInfo power_source;
    }
}
