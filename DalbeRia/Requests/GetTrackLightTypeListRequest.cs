/*
 * Request adding nothing to the inherited DeviceID and Name.
 */
namespace DalbeRia.Requests
{
    using ProtoBuf;

    [ProtoContract]
    public class GetTrackLightTypeListRequest : DeviceRequest
    {
    }
}
