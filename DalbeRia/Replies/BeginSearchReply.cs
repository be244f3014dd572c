/*
 * Status-only reply; all its content comes from the inherited base members.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class BeginSearchReply : Reply
    {
    }
}
