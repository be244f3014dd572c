/*
 * Reply type adding nothing to the inherited status members.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class JoystickTurnReply : Reply
    {
    }
}
