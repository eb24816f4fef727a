/*
 * Starts a task worker server, passing it the first command-line argument.
 */
using GarvaTix.Infrastructure.Logger;

namespace GarvaTix.Infrastructure
{
    public class Program
    {

        public static void Main(string[] args)
        {
            // With no arguments, args[0] throws IndexOutOfRangeException before the server starts.
            new GarvaTix.ApplicationServices.TaskWorkerServer().Run(args[0]);
        }

    }
}
