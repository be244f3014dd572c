/*
 * Base reply holding Ok (tag 1) and ErrorMessage (tag 2), which every reply type here inherits;
 * the factories build plain Reply objects, not subclasses.
 */
namespace DalbeRia.Replies
{
    using ProtoBuf;

    [ProtoContract]
    public class Reply
    {
        [ProtoMember(2)]
        public string ErrorMessage { get; set; }
        [ProtoMember(1)]
        public bool Ok { get; set; }

        public static Reply Error(string message)
        {
            Reply reply = new Reply();
            reply.Ok = false;
            reply.ErrorMessage = message;
            return reply;
        }

        /// <summary>
        /// ErrorMessage stays null on success.
        /// </summary>
        public static Reply OK()
        {
            Reply reply = new Reply();
            reply.Ok = true;
            return reply;
        }
    }
}
