/*
 * Reply type adding no fields to the inherited Ok and ErrorMessage.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class SetNetworkIdReply : Reply
    {
    }
}
