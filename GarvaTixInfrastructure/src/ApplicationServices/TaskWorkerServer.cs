/*
 * Run opens a named-pipe WCF endpoint served by this very instance and blocks its caller until
 * Stop sets the shared event, whether Stop is called in-process or by a client through the pipe;
 * then it closes the host and returns.
 */
using System.IO;
using System.ServiceModel;
using System.Threading;
using GaltaNorEndPointRuntime.Infrastructure;
using GaltaNorEndPointRuntime.Infrastructure.Runtime.Host;
using GarvaTix.Infrastructure.Logger;

namespace GarvaTix.ApplicationServices
{
    /// <summary>
    /// Runs until it is told to stop, either by Stop() or over its named pipe at
    /// net.pipe://localhost/{MD5 of the current directory}/{host name}.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class TaskWorkerServer : IStandaloneRunnerService
    {
        private const string baseAddress = @"net.pipe://localhost/";
        /// <summary>
        /// Never reset, so after one Stop a later Run on this instance closes its host as soon as
        /// it has opened it.
        /// </summary>
        private readonly ManualResetEvent _stopped = new ManualResetEvent(false);

        public void Run(string hostName)
        {
            string address = baseAddress + MD5HashCreator.CalculateHash(Directory.GetCurrentDirectory()) + "/" + hostName;
            using (var host = new ServiceHost(this))
            {
                host.AddServiceEndpoint(typeof(IStandaloneRunnerService), new NetNamedPipeBinding(), address);
                host.Open();
                Log.Info("Listening at " + address);
                _stopped.WaitOne();
                host.Close();
            }
            Log.Info("Stopped " + address);
        }

        public void Stop()
        {
            _stopped.Set();
        }
    }
}
