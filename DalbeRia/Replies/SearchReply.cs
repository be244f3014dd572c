/*
 * Status-only reply with no fields of its own.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class SearchReply : Reply
    {
    }
}
