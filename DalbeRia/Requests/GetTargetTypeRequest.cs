/*
 * Request with no own fields beyond DeviceID and Name.
 */
namespace DalbeRia.Requests
{
    using ProtoBuf;

    [ProtoContract]
    public class GetTargetTypeRequest : DeviceRequest
    {
    }
}
