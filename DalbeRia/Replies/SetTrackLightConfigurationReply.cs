/*
 * Status-only reply adding nothing to the inherited members.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class SetTrackLightConfigurationReply : Reply
    {
    }
}
