/*
 * Status-only reply; callers read only Ok and ErrorMessage.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class SetTargetTypeReply : Reply
    {
    }
}
