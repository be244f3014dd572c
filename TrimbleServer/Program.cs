using System.Diagnostics;

using Trimble12d;
using DalbeRia.Replies;

using ZeroMQ;

using ProtoBuf;

namespace TrimbleServer
{
    class Program
    {
        static void Main(string[] args)
        {
            // Ensure that our requests are all registered.
            DalbeRia.RequestRegistration.Register();

            // Get the port
            int data_port;
            // Both ports are required: with fewer than two arguments, or a first one that is not
            // an integer, the process exits at once with no message.
            if (args.Length < 2 || !int.TryParse(args[0], out data_port)) 
            {
                return;
            }

            // Get the streaming port
            int streaming_port;
            if (!int.TryParse(args[1], out streaming_port))
            {
                return;
            }

            // Start the streaming manager
            StreamingManager.Instance.Start(streaming_port);

            // Check if we should attach a debugger...
            if (args.Length > 2 && args[2] == "DEBUG")
            {
                // Reached only by an exact, case-sensitive third argument "DEBUG".
                Debugger.Launch();
            }

            DataServer srv = new DataServer();

            srv.Run(data_port);
        }
    }
}
