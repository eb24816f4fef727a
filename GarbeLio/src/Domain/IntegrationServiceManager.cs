/*
 * Declares a service manager whose only method, MakeSureCreated, has an empty body.
 */
using GarbeLio.Resources;
using GarbeLio.WinApi;

namespace GarbeLio.Domain
{
    class IntegrationServiceManager
    {

        public void MakeSureCreated()
        {
        }
    }
}
