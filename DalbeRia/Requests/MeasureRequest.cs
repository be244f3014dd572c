/*
 * Request sending a measurement_type string under tag 1.
 */
namespace DalbeRia.Requests
{
    using ProtoBuf;

    [ProtoContract]
    public class MeasureRequest : DeviceRequest
    {
        [ProtoMember(1)]
        public string measurement_type;
    }
}
