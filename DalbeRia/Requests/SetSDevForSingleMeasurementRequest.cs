/*
 * Request carrying one sd double under tag 1.
 */
namespace DalbeRia.Requests
{
    using ProtoBuf;

    [ProtoContract]
    public class SetSDevForSingleMeasurementRequest : DeviceRequest
    {
        [ProtoMember(1)]
        public double sd;
    }
}
