/*
 * Base request holding DeviceID (tag 1) and Name (tag 2), which every request type here inherits.
 */
namespace DalbeRia.Requests
{
    using ProtoBuf;

    [ProtoContract]
    public class DeviceRequest
    {
        public DeviceRequest()
        {
        }

        /// <summary>
        /// Name has a private setter, so code outside this class can give it a value only through
        /// this constructor.
        /// </summary>
        public DeviceRequest(string name)
        {
            this.Name = name;
        }

        [ProtoMember(1)]
        public int DeviceID { get; set; }

        [ProtoMember(2)]
        public string Name { get; private set; }
    }
}
