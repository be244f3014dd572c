/*
 * Request with horz (tag 1) and vert (tag 2) doubles, the same layout as SearchRequest.
 */
namespace DalbeRia.Requests
{
    using ProtoBuf;

    [ProtoContract]
    public class BeginSearchRequest : DeviceRequest
    {
        [ProtoMember(1)]
        public double horz;
        [ProtoMember(2)]
        public double vert;
    }
}
