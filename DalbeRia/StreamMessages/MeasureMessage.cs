/*
 * Stream message with doubles ha and va plus a nullable sd that stays null when not sent.
 */
using ProtoBuf;

namespace DalbeRia.StreamMessages
{
    [ProtoContract]
    public class MeasureMessage : StreamMessage
    {
        [ProtoMember(1)]
        public double ha = 0;
        [ProtoMember(2)]
        public double va = 0;
        [ProtoMember(3)]
        public double? sd = null;
    }
}
