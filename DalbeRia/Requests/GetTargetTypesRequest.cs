/*
 * Request type adding nothing to the inherited DeviceID and Name.
 */
namespace DalbeRia.Requests
{
    using ProtoBuf;

    [ProtoContract]
    public class GetTargetTypesRequest : DeviceRequest
    {
    }
}
