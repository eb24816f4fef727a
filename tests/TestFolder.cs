using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One temporary folder with a Config folder, the current directory of every test (the
    /// programs read and write Config\*.xml under the current directory).
    /// </summary>
    internal static class TestFolder
    {
        public static readonly string Path = CreateCurrentDirectory();

        private static string CreateCurrentDirectory()
        {
            var folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
            Directory.CreateDirectory(System.IO.Path.Combine(folder, "Config"));
            Environment.CurrentDirectory = folder;
            return folder;
        }

        /// <summary>
        /// Writes Config\EndPointConfig.xml with the given inner XML of its root.
        /// </summary>
        public static void WriteEndPointConfig(string content)
        {
            File.WriteAllText(System.IO.Path.Combine(Path, "Config", "EndPointConfig.xml"), "<EndPointConfig>" + content + "</EndPointConfig>");
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static void WaitUntil(Func<bool> condition)
        {
            for (var i = 0; i < 300 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(condition());
        }
    }
}
