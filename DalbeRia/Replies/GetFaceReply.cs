/*
 * Reply returning the face as a single string under tag 1.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class GetFaceReply : Reply
    {
        [ProtoMember(1)]
        public string face;
    }
}
