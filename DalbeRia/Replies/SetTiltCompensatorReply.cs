/*
 * Reply type with no fields beyond those inherited from Reply.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class SetTiltCompensatorReply : Reply
    {
    }
}
