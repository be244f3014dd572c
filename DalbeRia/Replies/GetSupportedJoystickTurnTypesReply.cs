/*
 * Reply returning the supported joystick turn types as one string, tag 1.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class GetSupportedJoystickTurnTypesReply : Reply
    {
        [ProtoMember(1)]
        public string turntypes;
    }
}
