/*
 * Stream message subclass adding one double, ha, as field 1.
 */
using ProtoBuf;

namespace DalbeRia.StreamMessages
{
    [ProtoContract]
    public class ChangeFaceMessage : StreamMessage
    {
        [ProtoMember(1)]
        public double ha = 0;
    }
}
