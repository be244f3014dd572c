/*
 * Status-only reply: it adds nothing to the inherited Ok and ErrorMessage.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class BeginCancelSearchReply : Reply
    {
    }
}
