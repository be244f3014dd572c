/*
 * Reply type carrying only the inherited status, with no own fields.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class SetSDevForSingleMeasurementReply : Reply
    {
    }
}
