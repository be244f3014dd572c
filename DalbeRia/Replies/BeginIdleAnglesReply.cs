/*
 * Status-only reply with no fields of its own beyond the base.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class BeginIdleAnglesReply : Reply
    {
    }
}
