/*
 * Starts the assembly that contains TaskWorkerServer under mono, with TestHost as its argument, in
 * a fresh temporary folder. The test then reads the first line of output and kills the process
 * whether or not the check passes.
 */
using System.Diagnostics;
using System.IO;
using GaltaNorEndPointRuntime.Infrastructure;
using Xunit;

namespace Tests
{
    public class TaskWorkerServerTests
    {
        [Fact]
        public void ProgramListensAtThePipeOfItsFolderAndHost()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            var exe = typeof(GarvaTix.ApplicationServices.TaskWorkerServer).Assembly.Location;
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" TestHost")
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (var process = Process.Start(start))
            {
                try
                {
                    var line = process.StandardOutput.ReadLine();
                    // The expected pipe address is built from the MD5 hash of the working folder
                    // followed by the host argument, so two folders on one machine get different
                    // pipes.
                    Assert.Equal("Listening at net.pipe://localhost/" + MD5HashCreator.CalculateHash(folder) + "/TestHost", line);
                }
                finally
                {
                    process.Kill();
                }
            }
        }
    }
}
