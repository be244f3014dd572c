/*
 * Reply returning the target type list as one string, tag 1.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class GetTargetTypesReply : Reply
    {
        [ProtoMember(1)]
        public string target_type_list;
    }
}
