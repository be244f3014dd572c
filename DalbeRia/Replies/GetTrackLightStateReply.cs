/*
 * Reply returning the track light state as a single string, tag 1.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class GetTrackLightStateReply : Reply
    {
        [ProtoMember(1)]
        public string light_state;
    }
}
