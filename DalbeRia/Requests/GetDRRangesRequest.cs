/*
 * Request type with no fields beyond DeviceID and Name.
 */
namespace DalbeRia.Requests
{
    using ProtoBuf;

    [ProtoContract]
    public class GetDRRangesRequest : DeviceRequest
    {
    }
}
