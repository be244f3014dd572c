/*
 * Request with target_type_int (tag 1), prism_channel_id (tag 2) and working_mode (tag 3), all
 * ints.
 */
namespace DalbeRia.Requests
{
    using ProtoBuf;

    [ProtoContract]
    public class SetTargetTypeRequest : DeviceRequest
    {
        [ProtoMember(2)]
        public int prism_channel_id;
        [ProtoMember(1)]
        public int target_type_int;
        [ProtoMember(3)]
        public int working_mode;
    }
}
