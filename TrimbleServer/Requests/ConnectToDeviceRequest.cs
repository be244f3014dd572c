/*
 * Handles a connect request by creating a device from the driver path and name in the request. It
 * forwards the device's log messages to the console logger and connects over the requested
 * transport. It then passes the device to the streaming manager so that the device's stream
 * messages get published. A successful reply carries the device's ID.
 */
using System;

using DalbeRia.Requests;
using Trimble12d;
using DalbeRia.Replies;

namespace TrimbleServer.Requests
{
    public class ConnectToDeviceRequest : Request<DalbeRia.Requests.ConnectToDeviceRequest>
    {
        public ConnectToDeviceRequest(DalbeRia.Requests.ConnectToDeviceRequest req) : base(req)
        {
            
        }

        public override Reply Run()
        {
            TrimbleDevice dev = null;

            try
            {
                dev = TrimbleDevice.CreateDevice(_data.DriverPath, _data.DriverName);

                // A null device yields a failure reply with no error message, unlike the exception
                // path below.
                if (null == dev)
                {
                    return new ConnectToDeviceReply { Ok = false };
                }

                // Tell the log manager to listen for messages.
                dev.MessageLogged += (msg, error) =>
                {
                    Logger.Instance.Log(msg, error);
                };

                // Actually connect, depending on what the request type is.
                if(_data.ConnectionType == ConnectionType.USB)
                {
                    dev.ConnectUSB();
                }
                else if(_data.ConnectionType == ConnectionType.Bluetooth)
                {
                    dev.ConnectBluetooth(_data.port);
                }
                else if(_data.ConnectionType == ConnectionType.BluetoothRadio)
                {
                    dev.ConnectBluetoothRadio(_data.port, _data.channel, _data.network_id);
                }
                else if(_data.ConnectionType == ConnectionType.SingleRadio)
                {
                    dev.ConnectRadio(_data.port, _data.channel, _data.network_id);
                }
                
                // HandleDevice ignores a device object it already holds, so the stream event is
                // subscribed once per device.
                StreamingManager.Instance.HandleDevice(dev);

                return new ConnectToDeviceReply { Ok = true, device_id = dev.ID };
            }
            catch (Exception ex)
            {
                return Reply.Error(ex.Message);
            }
        }
    }
}
