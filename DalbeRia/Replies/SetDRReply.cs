/*
 * Status-only reply; it adds nothing to the base Reply.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class SetDRReply : Reply
    {
    }
}
