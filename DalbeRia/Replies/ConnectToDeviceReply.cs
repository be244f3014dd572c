/*
 * Reply to a connect request, carrying the device id as field 1.
 */
using ProtoBuf;

namespace DalbeRia.Replies
{
    [ProtoContract]
    public class ConnectToDeviceReply : Reply
    {
        [ProtoMember(1)]
        public int device_id = 0;
    }
}
