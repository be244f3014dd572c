/*
 * Request adding no fields to the inherited DeviceID and Name.
 */
namespace DalbeRia.Requests
{
    using ProtoBuf;

    [ProtoContract]
    public class GetSensorModelNameRequest : DeviceRequest
    {
    }
}
