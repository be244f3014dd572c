/*
 * Reply with target_type_int under tag 1 and prism_channel_id under tag 2.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class GetTargetTypeReply : Reply
    {
        [ProtoMember(2)]
        public int prism_channel_id;
        [ProtoMember(1)]
        public int target_type_int;
    }
}
