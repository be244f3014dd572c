/*
 * Reply type with no fields beyond the inherited Ok and ErrorMessage.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class BeginCancelMeasureReply : Reply
    {
    }
}
