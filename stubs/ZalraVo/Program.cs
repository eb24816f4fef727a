// Stand-in for the integrator program ZalraVo.exe, not the integrator: it only runs the task worker
// server as ZalraVoHost, the host GarbeLio's StopApplicationCommand addresses, until it is stopped.
// Its arguments (/RunAsService) are ignored.
using GarvaTix.ApplicationServices;

namespace Stubs.ZalraVo
{
    public class Program
    {
        public static void Main(string[] args)
        {
            new TaskWorkerServer().Run("ZalraVoHost");
        }
    }
}
