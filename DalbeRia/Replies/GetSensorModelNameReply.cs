/*
 * Reply with model, name, serial_number and firmware strings; the tags run 1 to 4 in that order,
 * not in declaration order.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class GetSensorModelNameReply : Reply
    {
        [ProtoMember(4)]
        public string firmware;
        [ProtoMember(1)]
        public string model;
        [ProtoMember(2)]
        public string name;
        [ProtoMember(3)]
        public string serial_number;
    }
}
