/*
 * Status-only reply with no members of its own.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class SetRadioChannelReply : Reply
    {
    }
}
