using System;

namespace SyveTia.Common.Logging
{
    /// <summary>
    /// A log; Log.User is the one that the user reads, written to the console's error stream.
    /// </summary>
    public class Log
    {
        public static readonly Log User = new Log();

        private Log()
        {
        }

        public void Info(string message)
        {
            Write("Info", message);
        }

        public void Warn(string message)
        {
            Write("Warning", message);
        }

        public void Error(string message)
        {
            Write("Error", message);
        }

        private static void Write(string level, string message)
        {
            Console.Error.WriteLine("[{0}] {1}", level, message);
        }
    }
}
