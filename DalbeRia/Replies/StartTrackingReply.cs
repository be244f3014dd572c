/*
 * Reply type carrying only the inherited Ok flag and ErrorMessage.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class StartTrackingReply : Reply
    {
    }
}
