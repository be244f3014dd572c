/*
 * Hosts the server inside the test process and gives tests a client for it. The constructor starts
 * the streaming publisher and a DataServer thread on two free ports, connects a request socket and
 * a subscriber to them, and connects the simulated station. A request is one frame holding a
 * protobuf-net message behind a four-byte length prefix, answered by one reply frame. A stream
 * message has two frames: a type name, then the length-prefixed body. NetMQ sockets are not thread
 * safe, so Send, Next and Drain must not run at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DalbeRia;
using DalbeRia.Replies;
using DalbeRia.Requests;
using DalbeRia.StreamMessages;
using NetMQ;
using NetMQ.Sockets;
using ProtoBuf;
using Xunit;

namespace TrimbleServer.Tests
{
    // The server started as Program.Main starts it, a client's REQ and SUB sockets, and the simulated station connected once.
    public sealed class ServerFixture : IDisposable
    {
        public const string DriverName = "SimulatedStationDriver";
        /// <summary>
        /// Every connect request names this driver assembly beside the test binaries.
        /// </summary>
        public static readonly string DriverPath = Path.Combine(AppContext.BaseDirectory, "Trimble.Ssi.dll");

        private readonly RequestSocket _requests = new RequestSocket();
        private readonly SubscriberSocket _stream = new SubscriberSocket();

        public ServerFixture()
        {
            int data_port = FreePort(), streaming_port = FreePort();
            RequestRegistration.Register();
            StreamingManager.Instance.Start(streaming_port);
            // Run gets a background thread, which does not keep the test process alive.
            new Thread(() => new DataServer().Run(data_port)) { IsBackground = true }.Start();

            _requests.Connect("tcp://127.0.0.1:" + data_port);
            _stream.Connect("tcp://127.0.0.1:" + streaming_port);
            // With no topic filter, every message arrives, whatever type name its first frame
            // carries.
            _stream.SubscribeToAnyTopic();
            // The REQ socket queues this request until its connection is made, and the call blocks
            // until the server answers, so this also waits for the data server.
            DeviceId = Send<ConnectToDeviceReply>(Connection(ConnectionType.USB)).device_id;
            // The pause gives the subscription time to reach the publisher, which drops messages
            // for subscribers it does not yet know.
            Thread.Sleep(300);
        }

        public int DeviceId { get; }

        public static int FreePort()
        {
            // Port 0 lets the system choose a free loopback port, which is read back and released
            // for the server to bind.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static DalbeRia.Requests.ConnectToDeviceRequest Connection(ConnectionType type, string driver_name = DriverName)
        {
            // Port, channel and network id are the same fixed values for every connection type.
            return new DalbeRia.Requests.ConnectToDeviceRequest { DriverPath = DriverPath, DriverName = driver_name, ConnectionType = type, port = 3, channel = 5, network_id = 7 };
        }

        public Reply Send(DeviceRequest request)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serializer.SerializeWithLengthPrefix(ms, request, PrefixStyle.Fixed32);
                return Send(ms.ToArray());
            }
        }

        public Reply Send(byte[] frame)
        {
            // Raw bytes go out as a single frame, so malformed frames can be sent too. The call
            // then waits, with no timeout, for the one reply frame.
            _requests.SendFrame(frame);
            using (MemoryStream ms = new MemoryStream(_requests.ReceiveFrameBytes()))
            {
                return Serializer.DeserializeWithLengthPrefix<Reply>(ms, PrefixStyle.Fixed32);
            }
        }

        // Sends a request to the connected station and checks the reply's type.
        public T Send<T>(DeviceRequest request) where T : Reply
        {
            // A DeviceID of 0 counts as unset and is filled with the fixture's device; connect
            // requests keep theirs.
            if (request.DeviceID == 0 && !(request is DalbeRia.Requests.ConnectToDeviceRequest)) request.DeviceID = DeviceId;
            // Assert.IsType accepts only the exact type T, not a subclass, and returns the reply
            // cast to it.
            return Assert.IsType<T>(Send(request));
        }

        // The next stream message within the time, once its first frame is seen to name its type; null when none comes.
        private StreamMessage Receive(int milliseconds)
        {
            NetMQMessage msg = null;
            if (!_stream.TryReceiveMultipartMessage(TimeSpan.FromMilliseconds(milliseconds), ref msg)) return null;
            // Frame 0 names the message type and frame 1 holds the body. Deserializing as
            // StreamMessage yields the concrete type, whose name must equal frame 0.
            using (MemoryStream ms = new MemoryStream(msg[1].ToByteArray()))
            {
                StreamMessage message = Serializer.DeserializeWithLengthPrefix<StreamMessage>(ms, PrefixStyle.Fixed32);
                Assert.Equal(msg[0].ConvertToString(), message.GetType().Name);
                return message;
            }
        }

        // The next stream message of that type that matches, within five seconds.
        public T Next<T>(Func<T, bool> match = null) where T : StreamMessage
        {
            DateTime deadline = DateTime.UtcNow.AddSeconds(5);
            while (DateTime.UtcNow < deadline)
            {
                // The exact type check makes Next<StreamMessage> skip MeasureMessage and other
                // derived messages. Every message that fails the checks is read and lost.
                if (Receive(100) is T message && message.GetType() == typeof(T) && (match == null || match(message))) return message;
            }
            throw new Xunit.Sdk.XunitException("No " + typeof(T).Name + " came on the stream");
        }

        // The stream messages that come within the time.
        public List<StreamMessage> Drain(int milliseconds)
        {
            List<StreamMessage> messages = new List<StreamMessage>();
            DateTime deadline = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (DateTime.UtcNow < deadline)
            {
                // Each Receive waits at most 50 ms, so Drain(300) returns within roughly 350 ms.
                StreamMessage message = Receive(50);
                if (message != null) messages.Add(message);
            }
            return messages;
        }

        public void Dispose()
        {
            _requests.Dispose();
            _stream.Dispose();
        }
    }
}
