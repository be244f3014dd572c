/*
 * Request sending a measurement_type string under tag 1.
 */
namespace DalbeRia.Requests
{
    using ProtoBuf;

    [ProtoContract]
    public class BeginMeasureRequest : DeviceRequest
    {
        [ProtoMember(1)]
        public string measurement_type;
    }
}
