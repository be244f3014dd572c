/*
 * Request carrying one turn_on boolean under tag 1.
 */
namespace DalbeRia.Requests
{
    using ProtoBuf;

    [ProtoContract]
    public class SetTiltCompensatorRequest : DeviceRequest
    {
        [ProtoMember(1)]
        public bool turn_on;
    }
}
