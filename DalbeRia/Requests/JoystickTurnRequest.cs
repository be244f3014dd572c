/*
 * Request with a turn_type string under tag 1 and an int speed under tag 2.
 */
namespace DalbeRia.Requests
{
    using ProtoBuf;

    [ProtoContract]
    public class JoystickTurnRequest : DeviceRequest
    {
        [ProtoMember(2)]
        public int speed;
        [ProtoMember(1)]
        public string turn_type;
    }
}
