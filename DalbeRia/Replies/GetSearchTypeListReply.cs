/*
 * Reply returning the search type list as one string, tag 1.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class GetSearchTypeListReply : Reply
    {
        [ProtoMember(1)]
        public string search_type_list;
    }
}
