// A small replacement for clrzmq4 (namespace ZeroMQ), which is not served here.
// It holds only the members that TrimbleServer calls, and hands each of them on to NetMQ.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;
using NetMQ;
using NetMQ.Sockets;

namespace ZeroMQ
{
    public enum ZSocketType
    {
        PAIR,
        REP,
        PUB,
    }

    // NetMQ needs no context: this one only marks the scope of its sockets.
    public class ZContext : IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class ZSocket : IDisposable
    {
        private readonly NetMQSocket _socket;

        /// <summary>
        /// The context argument is ignored here. In clrzmq4 the socket is created within that
        /// context.
        /// </summary>
        public ZSocket(ZContext context, ZSocketType type)
        {
            switch (type)
            {
                case ZSocketType.PAIR: _socket = new PairSocket(); break;
                case ZSocketType.REP: _socket = new ResponseSocket(); break;
                default: _socket = new PublisherSocket(); break;
            }
        }

        public void Bind(string endpoint)
        {
            _socket.Bind(endpoint);
        }

        public void Connect(string endpoint)
        {
            _socket.Connect(endpoint);
        }

        public ZFrame ReceiveFrame()
        {
            return new ZFrame(_socket.ReceiveFrameBytes());
        }

        public ZMessage ReceiveMessage()
        {
            ZMessage message = new ZMessage();
            foreach (byte[] frame in _socket.ReceiveMultipartBytes())
            {
                message.Add(new ZFrame(frame));
            }
            return message;
        }

        public void SendFrame(ZFrame frame)
        {
            _socket.SendFrame(frame.ToArray());
        }

        // Frames go out as one multi-part message, in the order they were added.
        // Sockets are not thread safe, and streams are sent from several threads.
        public void Send(ZMessage message)
        {
            NetMQMessage msg = new NetMQMessage();
            foreach (ZFrame frame in message.Frames)
            {
                msg.Append(frame.ToArray());
            }
            lock (_socket)
            {
                _socket.SendMultipartMessage(msg);
            }
        }

        public void Dispose()
        {
            _socket.Dispose();
        }
    }

    public class ZFrame : IDisposable
    {
        private readonly MemoryStream _data;

        public ZFrame(byte[] data)
        {
            _data = new MemoryStream(data, false);
        }

        public ZFrame(string text) : this(Encoding.UTF8.GetBytes(text))
        {
        }

        internal byte[] ToArray()
        {
            return _data.ToArray();
        }

        public long Length
        {
            get { return _data.Length; }
        }

        public long Position
        {
            get { return _data.Position; }
        }

        // Reads the little-endian length that protobuf-net's PrefixStyle.Fixed32 writes.
        public int ReadInt32()
        {
            byte[] bytes = new byte[4];
            _data.ReadExactly(bytes, 0, 4);
            return BinaryPrimitives.ReadInt32LittleEndian(bytes);
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            return _data.Read(buffer, offset, count);
        }

        public void Dispose()
        {
            _data.Dispose();
        }
    }

    public class ZMessage : IDisposable
    {
        internal readonly List<ZFrame> Frames = new List<ZFrame>();

        public void Add(ZFrame frame)
        {
            Frames.Add(frame);
        }

        public void Dispose()
        {
            foreach (ZFrame frame in Frames)
            {
                frame.Dispose();
            }
        }
    }
}
