/*
 * Serves device requests on a ZeroMQ REP socket bound to a TCP port. Each received frame holds a
 * 32-bit length followed by that many bytes of a protobuf-serialized DeviceRequest. The request is
 * deserialized and handed to a dedicated handler from RequestFactory, or else to the reflective
 * GenericRequestHandler. The result goes back as a length-prefixed protobuf Reply. Run starts the
 * serving loop on its own thread and blocks by joining it. Failures while reading or handling a
 * request become an error reply, because a REP socket must send before it can receive the next
 * request.
 */
using System;
using System.Linq;
using System.IO;
using System.Threading;

using DalbeRia.Replies;
using DalbeRia.Requests;

using TrimbleServer.Requests;
using ZeroMQ;

using Trimble12d;

using ProtoBuf;

namespace TrimbleServer
{
    public class DataServer
    {
        /// <summary>
        /// Blocks on a PAIR socket connected to the in-process monitor endpoint and returns when
        /// the first message arrives, without reading its contents.
        /// </summary>
        public void RunMonitoringThread()
        {
            using (ZContext ctx = new ZContext())
            using (ZSocket socket = new ZSocket(ctx, ZSocketType.PAIR))
            {
                socket.Connect("inproc://monitor.req");

                while(true)
                {
                    using (ZMessage msg = socket.ReceiveMessage())
                    {
                        return; 
                    }
                }
            }
        }

        /// <summary>
        /// The port travels in ThreadParameters because a thread start takes a single object;
        /// joining makes this call last as long as the serving loop runs.
        /// </summary>
        public void Run(int data_port)
        {
            Thread t = new Thread(RunDataThread);

            ThreadParameters param = new ThreadParameters();
            param.port = data_port;

            t.Start(param);
            t.Join();
        }

        /// <summary>
        /// When RequestFactory finds no dedicated handler, the request is mapped onto a device
        /// method by reflection; exceptions from either path reach the catch in RunDataThread.
        /// </summary>
        private Reply HandleRequest(DeviceRequest req)
        {
            IRequest request = RequestFactory.CreateRequest(req);

            if (request == null)
            {
                return GenericRequestHandler.HandleRequest(req);
            }
            else
            {
                Reply r = request.Run();
                return r;
            }
        }

        /// <summary>
        /// Uses the same fixed 32-bit length prefix that incoming requests carry, so clients can
        /// frame replies the way they frame requests.
        /// </summary>
        private ZFrame BuildReplyFrame(Reply reply)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serializer.SerializeWithLengthPrefix<Reply>(ms, reply, PrefixStyle.Fixed32);
                return new ZFrame(ms.ToArray()); 
            }
        }

        private static object _lock_log = new object();

        private void LogMessage(string message)
        {
            Logger.Instance.Log(message, false);
        }

        private class ThreadParameters
        {
            public int port;
        }
        private void RunDataThread(object obj)
        {
            ThreadParameters param = (ThreadParameters)obj;
            
            LogMessage("Beginning server");

            using (var ctx = new ZContext())
            {
                using (var socket = new ZSocket(ctx, ZSocketType.REP))
                {
                    var addr = String.Format("tcp://*:{0}", param.port);

                    LogMessage("Binding to address " + addr);
                    socket.Bind(addr);

                    while (true)
                    {
                        using (ZFrame f = socket.ReceiveFrame())
                        {
                            Reply reply = null;
                            try
                            {
                                // Read the length of the serialized protobuf message that's being sent
                                int length = f.ReadInt32();
                                // Example: a 10-byte frame with prefix 20 has 6 bytes left after
                                // the 4-byte prefix, so it is rejected here.
                                if (length < 0 || length > f.Length - f.Position)
                                {
                                    throw new Exception("Invalid request length!");
                                }

                                // And read that many bytes.
                                byte[] buffer = new byte[length];

                                f.Read(buffer, 0, length);

                                // Convert that buffer into a stream and deserialize it.
                                using (MemoryStream ms = new MemoryStream(buffer))
                                {
                                    DeviceRequest d = Serializer.Deserialize<DeviceRequest>(ms);
                                    LogMessage("Successfully received request " + d.GetType().Name);
                                    reply = HandleRequest(d);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Deserialization errors and handler errors both become error
                                // replies here, which keeps the receive-then-send order of the REP
                                // socket.
                                reply = Reply.Error(ex.Message);
                            }

                            using (ZFrame frame = BuildReplyFrame(reply))
                            {
                                socket.SendFrame(frame); 
                            }
                        }
                    }
                }
            }
        }
    }
}
