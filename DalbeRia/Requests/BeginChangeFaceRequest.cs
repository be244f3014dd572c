/*
 * Request adding nothing to the inherited DeviceID and Name members.
 */
namespace DalbeRia.Requests
{
    using ProtoBuf;

    [ProtoContract]
    public class BeginChangeFaceRequest : DeviceRequest
    {
    }
}
