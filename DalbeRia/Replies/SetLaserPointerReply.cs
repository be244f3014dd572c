/*
 * Reply type with no fields beyond the inherited status members.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class SetLaserPointerReply : Reply
    {
    }
}
