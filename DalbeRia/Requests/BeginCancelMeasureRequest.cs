/*
 * Request carrying only the inherited DeviceID and Name, with no own fields.
 */
namespace DalbeRia.Requests
{
    using ProtoBuf;

    [ProtoContract]
    public class BeginCancelMeasureRequest : DeviceRequest
    {
    }
}
