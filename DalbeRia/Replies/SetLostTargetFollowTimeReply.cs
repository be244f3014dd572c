/*
 * Status-only reply carrying just Ok and ErrorMessage from the base.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class SetLostTargetFollowTimeReply : Reply
    {
    }
}
