/*
 * Connection request: driver name and path, a ConnectionType sent as field 3, and optional port,
 * channel and network id.
 */
using ProtoBuf;

namespace DalbeRia.Requests
{
    public enum ConnectionType
    {
        USB,
        Bluetooth,
        BluetoothRadio,
        SingleRadio,
    }

    [ProtoContract]
    public class ConnectToDeviceRequest : DeviceRequest
    {
        [ProtoMember(1)]
        public string DriverName { get; set; }
        [ProtoMember(2)]
        public string DriverPath { get; set; }
        [ProtoMember(3)]
        public ConnectionType ConnectionType;
        /// <summary>
        /// protobuf-net does not write a zero here, and a reader then keeps the zero from the
        /// initializer.
        /// </summary>
        [ProtoMember(4, IsRequired = false)]
        public int port = 0;
        [ProtoMember(5, IsRequired = false)]
        public int channel = 0;
        [ProtoMember(6, IsRequired = false)]
        public int network_id = 0;

        public ConnectToDeviceRequest() : base("Connect to device") { }
    }
}
