/*
 * Request type with no own fields, only DeviceID and Name.
 */
namespace DalbeRia.Requests
{
    using ProtoBuf;

    [ProtoContract]
    public class ChangeFaceRequest : DeviceRequest
    {
    }
}
