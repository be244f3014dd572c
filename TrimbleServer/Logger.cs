/*
 * Writes log lines to the console through the shared Instance; the lock keeps an error tag and its
 * message together when several threads log at once.
 */
using System;

namespace TrimbleServer
{
    public class Logger
    {
        private static Logger _instance = new Logger();

        private object _lock_obj = new object();

        protected Logger()
        {
        }

        public static Logger Instance
        {
            get { return _instance; }
        }

        public void Log(string message, bool is_error)
        {
            lock (_lock_obj)
            {
                if (is_error)
                {
                    Console.Write("[ERROR] ");
                }
                Console.WriteLine(message);
            }
        }
    }
}
