/*
 * Request carrying only DeviceID and Name from the base.
 */
namespace DalbeRia.Requests
{
    using ProtoBuf;

    [ProtoContract]
    public class GetRelativeSearchRangeListRequest : DeviceRequest
    {
    }
}
