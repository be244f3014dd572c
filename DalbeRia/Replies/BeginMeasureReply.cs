/*
 * Reply type with no own fields; callers read only Ok and ErrorMessage.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class BeginMeasureReply : Reply
    {
    }
}
