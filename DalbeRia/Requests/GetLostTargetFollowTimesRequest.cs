/*
 * Request type carrying just the inherited DeviceID and Name.
 */
namespace DalbeRia.Requests
{
    using ProtoBuf;

    [ProtoContract]
    public class GetLostTargetFollowTimesRequest : DeviceRequest
    {
    }
}
