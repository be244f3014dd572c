/*
 * Request carrying only the inherited DeviceID and Name.
 */
namespace DalbeRia.Requests
{
    using ProtoBuf;

    [ProtoContract]
    public class GetTiltObservationsRequest : DeviceRequest
    {
    }
}
