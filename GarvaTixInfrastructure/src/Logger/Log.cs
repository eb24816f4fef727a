using System;
using System.Diagnostics;

namespace GarvaTix.Infrastructure.Logger
{
    /// <summary>
    /// Writes the server's messages to the console and to Trace.
    /// </summary>
    public static class Log
    {
        public static void Info(string message)
        {
            Console.WriteLine(message);
            Trace.TraceInformation(message);
        }
    }
}
