/*
 * Publishes device stream messages on a ZeroMQ PUB socket. Start binds the socket, and
 * HandleDevice subscribes once to a device's StreamMessageReady event. Each raised message goes
 * out as two frames: its type name, then its length-prefixed protobuf body. Start has to run
 * before any device raises a message, because the handler sends through the socket Start creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Trimble12d;
using DalbeRia.StreamMessages;

using ProtoBuf;
using ZeroMQ;
using System.IO;

namespace TrimbleServer
{
    public class StreamingManager
    {
        ZContext _context = null;
        ZSocket _socket = null;

        private static StreamingManager _instance = null;
        public static StreamingManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new StreamingManager();

                return _instance;
            }
        }

        private static HashSet<TrimbleDevice> _devices = new HashSet<TrimbleDevice>();

        public void HandleDevice(TrimbleDevice device)
        {
            if (_devices.Contains(device))
                return;

            device.StreamMessageReady += device_StreamMessageReady;

            _devices.Add(device);
        }

        private void device_StreamMessageReady(StreamMessage message)
        {
            using (ZFrame protobufdata = BuildStreamingFrame(message))
            using (ZMessage msg = new ZMessage())
            {
                // Putting the type name first lets subscribers filter by message type, since PUB
                // matches subscriptions against the start of the first frame.
                msg.Add(new ZFrame(message.GetType().Name));
                msg.Add(protobufdata);

                _socket.Send(msg);
            }
        }

        private ZFrame BuildStreamingFrame(StreamMessage m)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serializer.SerializeWithLengthPrefix<StreamMessage>(ms, m, PrefixStyle.Fixed32);
                return new ZFrame(ms.ToArray());
            }
        }

        // The start will allocate the context and socket for
        // data streams.
        public void Start(int port)
        {
            _context = new ZContext();
            _socket = new ZSocket(_context, ZSocketType.PUB);
            _socket.Bind("tcp://*:" + port);
        }
    }
}
