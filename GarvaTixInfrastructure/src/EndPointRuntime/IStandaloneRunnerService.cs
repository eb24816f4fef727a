using System.ServiceModel;

namespace GaltaNorEndPointRuntime.Infrastructure.Runtime.Host
{
    /// <summary>
    /// The control endpoint of a standalone runner, reached over a local named pipe.
    /// </summary>
    [ServiceContract]
    public interface IStandaloneRunnerService
    {
        /// <summary>
        /// Asks the runner to stop.
        /// </summary>
        [OperationContract]
        void Stop();
    }
}
