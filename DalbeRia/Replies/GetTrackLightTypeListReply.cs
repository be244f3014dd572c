/*
 * Reply returning the track light type list as one string, tag 1.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class GetTrackLightTypeListReply : Reply
    {
        [ProtoMember(1)]
        public string track_light_type_list;
    }
}
