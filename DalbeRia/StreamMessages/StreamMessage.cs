/*
 * Base for every streamed message: timestamp, success flag, error text and four optional state
 * strings, all inherited by subclasses.
 */
using System;
using ProtoBuf;

namespace DalbeRia.StreamMessages
{
    [ProtoContract]
    public class StreamMessage
    {
        [ProtoMember(1)]
        public long TimeStamp { get; set; }
        /// <summary>
        /// IsRequired makes protobuf-net write Ok even when false, so a failure is never dropped as
        /// a default.
        /// </summary>
        [ProtoMember(2, IsRequired = true)]
        public bool Ok { get; set; }
        [ProtoMember(3)]
        public string ErrorMessage { get; set; }
        [ProtoMember(4)]
        public string tracking_state = null;
        [ProtoMember(5)]
        public string target_state = null;
        [ProtoMember(6)]
        public string working_mode = null;
        [ProtoMember(7)]
        public string active = null;

        public StreamMessage()
        {
            // Whole seconds since the Unix epoch; the cast truncates, so 12.9 s becomes 12.
            TimeStamp = (long) (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            Ok = true;
            ErrorMessage = "";
        }
    }
}
