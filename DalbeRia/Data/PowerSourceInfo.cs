/*
 * Protobuf contract for the power source details nested in GetPowerSourceReply; the tag numbers,
 * not declaration order, identify each field, so keep them fixed.
 */
namespace DalbeRia.Data
{
    using ProtoBuf;

    [ProtoContract]
    public class PowerSourceInfo
    {
        [ProtoMember(4)]
        public string battery_state;
        [ProtoMember(3)]
        public int level;
        [ProtoMember(2)]
        public string name;
        [ProtoMember(1)]
        public string type;
        [ProtoMember(5)]
        public string charging_state;
    }
}
