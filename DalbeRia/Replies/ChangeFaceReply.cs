/*
 * Reply type adding nothing to the inherited Ok and ErrorMessage.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class ChangeFaceReply : Reply
    {
    }
}
