/*
 * Stream message subclass with no fields; its registered number 5004 alone marks it.
 */
using ProtoBuf;
 
namespace DalbeRia.StreamMessages
{
    [ProtoContract]
    public class TargetChangedMessage : StreamMessage
    {
      
    }
}
