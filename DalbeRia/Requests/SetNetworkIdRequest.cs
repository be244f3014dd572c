/*
 * Request carrying one networkid integer under tag 1.
 */
namespace DalbeRia.Requests
{
    using ProtoBuf;

    [ProtoContract]
    public class SetNetworkIdRequest : DeviceRequest
    {
        [ProtoMember(1)]
        public int networkid;
    }
}
