/*
 * Request type with no fields beyond the inherited DeviceID and Name.
 */
namespace DalbeRia.Requests
{
    using ProtoBuf;

    [ProtoContract]
    public class BeginCancelSearchRequest : DeviceRequest
    {
    }
}
