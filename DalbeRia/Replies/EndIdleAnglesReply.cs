/*
 * Status-only reply with no fields beyond those inherited from Reply.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class EndIdleAnglesReply : Reply
    {
    }
}
