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

        public static Replies.Reply Error(string message)
        {
            DalbeRia.Replies.Reply reply = new DalbeRia.Replies.Reply();
            reply.Ok = false;
            reply.ErrorMessage = message;
            return reply;
        }

        public static Replies.Reply OK()
        {
            DalbeRia.Replies.Reply reply = new DalbeRia.Replies.Reply();
            reply.Ok = true;
            return reply;
        }
    }
}
