/*
 * Reply type adding nothing beyond the inherited Ok and ErrorMessage.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class TurnToAngleReply : Reply
    {
    }
}
