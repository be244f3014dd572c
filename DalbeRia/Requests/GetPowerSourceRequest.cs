/*
 * Request with no own fields, only the inherited DeviceID and Name.
 */
namespace DalbeRia.Requests
{
    using ProtoBuf;

    [ProtoContract]
    public class GetPowerSourceRequest : DeviceRequest
    {
    }
}
