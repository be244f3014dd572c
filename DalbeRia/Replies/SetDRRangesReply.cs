/*
 * Reply type carrying only the inherited Ok and ErrorMessage.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class SetDRRangesReply : Reply
    {
    }
}
